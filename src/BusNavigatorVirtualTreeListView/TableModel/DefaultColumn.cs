using System;
using torneTec.BusNavigator.Monitoring.DataService;
using torneTec.BusNavigator.BusNavigatorVirtualTreeListView.DataModel;

namespace torneTec.BusNavigator.BusNavigatorVirtualTreeListView.TableModel
{
    /// <summary>
    /// Represents the default implementation of the <see cref="torneTec.BusNavigator.BusNavigatorVirtualTreeListView.TableModel.IColumn"/> interface. 
    /// </summary>
    public class DefaultColumn : IColumn
    {
        /// <summary>
        /// The display string and ID are set once in the constructor and never change afterwards.
        /// </summary>
        string displayString;
        int id;
        int width;
        /// <summary>
        /// Needed by the Width setter to raise events; it must not be null and should contain this
        /// column.
        /// </summary>
        DefaultColumnModel columnModel;
        torneTec.BusNavigator.BusNavigatorVirtualTreeListView.DataModel.SortOrder sortOrder;

        /// <summary>
        /// Gets the display string of the column. 
        /// </summary>
        /// <value>The display string of the column. </value>
        public string DisplayString
        {
            get { return displayString; }
        }

        /// <summary>
        /// Gets the ID of the column. 
        /// </summary>
        /// <value>The ID of the column. </value>
        public int ID
        {
            get { return id; }
        }

        /// <summary>
        /// Gets or sets the width of the column. 
        /// </summary>
        /// <value>The width of the column. </value>
        public int Width
        {
            get
            {
                return width;
            }
            set
            {
                width = value;
                // The index is looked up on every change, so it follows any reordering of the
                // model; it is -1 if the column is not in the model.
                columnModel.InvokeColumnWidthChanged(new ColumnEventArgs(columnModel.IndexOf(this)));
                // The width-specific event is raised before the general columns-changed event, in
                // that order.
                columnModel.InvokeColumnsChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Gets or sets the sorting order displayed in the column header. 
        /// </summary>
        /// <value>The sorting order. </value>
        public torneTec.BusNavigator.BusNavigatorVirtualTreeListView.DataModel.SortOrder SortOrder
        {
            get
            {
                return this.sortOrder;
            }
            set
            {
                // Unlike Width, changing the sort order raises no event, so the header is not told
                // to redraw.
                this.sortOrder = value;
            }
        }

        /// <summary>
        /// Initializes a new instance of the DefaultColumn class.
        /// </summary>
        /// <param name="id">The ID of the new column.</param>
        /// <param name="displayString">The display string of the new column.</param>
        /// <param name="columnModel">The model where the new column is added.</param>
        /// <param name="width">The width of the new column.</param>
        public DefaultColumn(int id, string displayString, DefaultColumnModel columnModel, int width = MonitoringConstants.DEFAULT_COLUMN_WIDTH)
        {
            this.id = id;
            this.displayString = displayString;
            this.columnModel = columnModel;
            this.width = width;
            // A new column always starts unsorted, whatever the model's current sort state.
            this.sortOrder = SortOrder.None;
        }
    }
}
