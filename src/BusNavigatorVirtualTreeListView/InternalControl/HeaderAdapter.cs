using System;
using System.Collections.Generic;
using System.Linq;
using torneTec.BusNavigator.BusNavigatorVirtualTreeListView.Header;
using Item = torneTec.BusNavigator.BusNavigatorVirtualTreeListView.Internal.ConfigureColumnsDialog.Item;
using System.Windows.Forms;
using torneTec.BusNavigator.BusNavigatorVirtualTreeListView.Exp;
using torneTec.BusNavigator.BusNavigatorVirtualTreeListView.TableModel;
using torneTec.BusNavigator.BusNavigatorVirtualTreeListView.DataModel;
using SortOrder = torneTec.BusNavigator.BusNavigatorVirtualTreeListView.DataModel.SortOrder;
using VirtualTreeListViewInterfaces;
using torneTec.BusNavigator.BusNavigatorVirtualTreeListView.Internal;

namespace torneTec.BusNavigator.BusNavigatorVirtualTreeListView.InternalControl
{
    /// <summary>
    /// Provides a view on a ColumnModel
    /// </summary>
    class HeaderAdapter :HeaderControl
    {     

        /// <summary>
        /// Constructor for a HeaderAdapter
        /// </summary>
        /// <param name="host"></param>
        /// <param name="columnModel">Underlying ColumnModel</param>
        /// <param name="columnSource">Column Source to ask for available properties</param>
        /// <param name="horizontalOffset">Property that returns or set the horizontal offset to the header control.</param>
        public HeaderAdapter(IControlHost host, IColumnModel columnModel, Property<IColumnSource> columnSource, Property<int> horizontalOffset)
            :base(host, horizontalOffset)
        {
            this.columnModel = columnModel;
            this.columnSource = columnSource;
            RegisterEvents();
        }

        #region Menu Handling
        /// <summary>
        /// Fires if the user requests the ContextMenu
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        public override ContextMenuStrip OnContextMenu(MouseEventArgs e)
        {
            ContextMenuStrip contextMenu = new ContextMenuStrip();
            contextMenu.SuspendLayout();
            contextMenu.Name = "Header ContextMenu";
            contextMenu.AutoSize = true;

            #region Configure columns
            var configureColumnsMenuItem = new ToolStripMenuItem();
            contextMenu.Items.Add(configureColumnsMenuItem);

            configureColumnsMenuItem.Name = "configureColumnsMenuItem";
            configureColumnsMenuItem.Text = "Customize Columns...";
            configureColumnsMenuItem.Click += new EventHandler(configureColumnsMenuItem_Click);

            #endregion
            
            #region Set as default item

            var setAsDefaultItem = new ToolStripMenuItem();
            contextMenu.Items.Add(setAsDefaultItem);

            setAsDefaultItem.Name = "setAsDefaultItem";
            setAsDefaultItem.Text = "Set as Default...";
            setAsDefaultItem.Click += new EventHandler(SetAsDefault_Click);
            
            #endregion

            CellInfo info;
            // Delete Column is only offered when the click lands on a header cell. The lambda
            // captures info, so the index is the one clicked when the menu was built.
            if (FindContainingCell(e.Location, out info))
            {
                var deleteColumnMenuItem = new ToolStripMenuItem();
                contextMenu.Items.Add(deleteColumnMenuItem);

                deleteColumnMenuItem.Name = "deleteColumnMenuItem";
                deleteColumnMenuItem.Text = "Delete Column";
                deleteColumnMenuItem.Click += new EventHandler((sender, ea)=>
                {
                    // Position.X is treated as the column index in the model. If the model changed
                    // while the menu was open, this may delete another column or go out of range.
                    columnModel.Remove(columnModel[info.Position.X]);
                });                
            }

            contextMenu.ResumeLayout(false);
            return contextMenu;
        }

        /// <summary>
        /// Fires if the "Set as Default..." MenuItem is selected.
        /// </summary>
        public event EventHandler SetAsDefault;
                     
        /// <summary>
        /// Sends the "Set as Default" Event
        /// </summary>
        /// <param name="e"></param>
        public void OnSetAsDefault(EventArgs e)
        {            
            // Copying the delegate to a local keeps a handler that unsubscribes between the null
            // check and the call from causing a null reference.
            EventHandler handler = SetAsDefault;
            if(handler!=null)
                handler(this, e);            
        }

        /// <summary>
        /// Fires if the "Set as default Menu" item was clicked.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void SetAsDefault_Click(object sender, EventArgs e)
        {
            OnSetAsDefault(EventArgs.Empty);
        }

        /// <summary>
        /// Transform a list of IDs into a list of ConfigureColumnsDialog.Item.
        /// </summary>
        /// <param name="ids">IDS to transform</param>
        /// <returns>List of Items</returns>
        private IList<Item> TransformIDs(IEnumerable<int> ids)
        {
            IColumnSource source = columnSource.Value;
            IList<Item> result = new List<Item>();

            foreach (var id in ids)
            {
                result.Add(new Item(id, source.GetDisplayStringForProperty(id)));
            }

            return result;
        }
        
        /// <summary>
        /// Called when the "Customize Columns" Menu item is selected.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void configureColumnsMenuItem_Click(object sender, EventArgs e)
        {            
            // Builds four lists for the dialog: unused and configured columns, and unused and
            // default columns. Every list is mapped through TransformIDs, so each ID gets the
            // display string the column source reports for it.
            IColumnSource source = columnSource.Value;
            IEnumerable<int> available = source.AvailableProperties;
            IEnumerable<int> configured = from c in columnModel select c.ID;
            // configured is a deferred LINQ query over columnModel, so Contains re-enumerates the
            // model for each available ID. It has to be enumerated before columnModel.Clear runs
            // below.
            IEnumerable<int> notUsedIDs = from i in available where !configured.Contains(i) select i;

            IEnumerable<int> defaultColumnIDs = source.DefaultProperties;
            IEnumerable<int> notUsedDefaultIDs = from i in available where !defaultColumnIDs.Contains(i) select i;

            ConfigureColumnsDialog dialog = new ConfigureColumnsDialog(TransformIDs(notUsedIDs), TransformIDs(configured), TransformIDs(notUsedDefaultIDs), TransformIDs(defaultColumnIDs));

            // Widths and sort orders are captured by ID before the model is cleared, so columns
            // kept through the dialog get their old values back. Columns added in the dialog keep
            // the width CreateColumn gives them.
            IDictionary<int, int> oldWidths = new Dictionary<int, int>();
            IDictionary<int, SortOrder> oldSortOrders = new Dictionary<int, SortOrder>();

            foreach (var c in columnModel)
            {
                oldWidths[c.ID] = c.Width;
                oldSortOrders[c.ID] = c.SortOrder;
            }

            DialogResult result = dialog.ShowDialog();
            if (result == DialogResult.OK)
            {
                var configuredIDs = dialog.ConfiguredIDs;
                // Events are suspended while the model is rebuilt, so the header is not changed
                // column by column against a half-built model.
                columnModel.SuspendEvents();
                columnModel.Clear();
                foreach (var id in configuredIDs)
                {
                    var column = columnModel.CreateColumn(id, source.GetDisplayStringForProperty(id));
                    if (oldWidths.ContainsKey(id))
                        column.Width = oldWidths[id];
                    columnModel.Add(column);
                    // The sort order is restored after Add, and through a cast to DefaultColumn. A
                    // column of another type would throw InvalidCastException here.
                    if (oldSortOrders.ContainsKey(id))
                        ((DefaultColumn)column).SortOrder = oldSortOrders[id];
                }
                columnModel.ResumeEvents();
            }
            dialog.Dispose();
        }
        #endregion

        #region ColumnModel Reaction
        /// <summary>
        /// Reacts on SortingChanges
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void columnModel_ColumnSortingChanged(object sender, ColumnSortingEventArgs args)
        {
            // The mark comes from the column's current SortOrder, not from the event args. The
            // call goes to base so the overridden OnSortMark does not increment the sorting again
            // and loop.
            var column = columnModel[args.Index];
            base.OnSortMark(args.Index, ConvertSortOrder(column.SortOrder));            
        }

        /// <summary>
        /// Convert a torneTec.BusNavigator.BusNavigatorVirtualTreeListView.DataModel.SortOrder into a torneTec.BusNavigator.BusNavigatorVirtualTreeListView.Header.HeaderControl.SortMark
        /// </summary>
        /// <param name="order"></param>
        /// <returns></returns>
        private static HeaderControl.SortMark ConvertSortOrder(SortOrder order)
        {
            switch (order)
            {
                case SortOrder.Descending: return SortMark.Descending;
                case SortOrder.Ascending: return SortMark.Ascending;
                default: return SortMark.None;
            }
        }

        /// <summary>
        /// Registers all events
        /// </summary>
        private void RegisterEvents()
        {
            columnModel.ColumnAdded += new ColumnEventHandler(columnModel_ColumnAdded);
            columnModel.ColumnDeleted += new ColumnEventHandler(columnModel_ColumnDeleted);
            columnModel.ColumnWidthChanged += new ColumnEventHandler(columnModel_ColumnWidthChanged);            
            columnModel.ColumnInserted += new ColumnEventHandler(columnModel_ColumnInserted);
            columnModel.ColumnStructureChanged += new EventHandler(columnModel_ColumnStructureChanged);
            columnModel.ColumnSortingChanged += new ColumnSortingEventHandler(columnModel_ColumnSortingChanged);
            columnModel.ColumnMoved += new ExtendedColumnEventHandler(columnModel_ColumnMoved);
        }
        
        private void columnModel_ColumnMoved(object sender, ExtendedColumnEventArgs args)
        {
            // Calls base rather than the override, so a move reported by the model is not sent
            // back into columnModel.Move.
            base.OnColumnDropped(args.FirstIndex, args.SecondIndex);
        }  
        
        /// <summary>
        /// UnRegisters all events
        /// </summary>
        private void UnRegisterEvents()
        {
            // Removal with a new delegate works because delegate equality compares target and
            // method.
            columnModel.ColumnAdded -= new ColumnEventHandler(columnModel_ColumnAdded);
            columnModel.ColumnDeleted -= new ColumnEventHandler(columnModel_ColumnDeleted);
            columnModel.ColumnWidthChanged -= new ColumnEventHandler(columnModel_ColumnWidthChanged);           
            columnModel.ColumnInserted -= new ColumnEventHandler(columnModel_ColumnInserted);
            columnModel.ColumnStructureChanged -= new EventHandler(columnModel_ColumnStructureChanged);
            columnModel.ColumnSortingChanged -= new ColumnSortingEventHandler(columnModel_ColumnSortingChanged);
            columnModel.ColumnMoved -= new ExtendedColumnEventHandler(columnModel_ColumnMoved);
        }

        /// <summary>
        /// Reaction to the entire structure changes.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void columnModel_ColumnStructureChanged(object sender, EventArgs e)
        {
            // Rebuilds the whole header from the model in order, taking name, width and sort mark
            // from each column. index is counted but never read.
            Clear();
            var index = 0;
            foreach (var c in columnModel)
            {
                var column = AddColumn(c.DisplayString, c.Width);
                SetSortMark(column, ConvertSortOrder(c.SortOrder));
                index++;
            }
            FitSize();
        }

        private void FitSize()
        {
        }
        /// <summary>
        /// Fires if the ColumnModel inserts a column.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void columnModel_ColumnInserted(object sender, ColumnEventArgs args)
        {
            // The new header column takes its name and width from the model entry now at
            // args.Index, so the model must already hold the column when this event fires.
            InsertColumn(args.Index, columnModel[args.Index].DisplayString, columnModel[args.Index].Width);
            FitSize();
        }

        /// <summary>
        /// Fires if a Column get resized
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        void columnModel_ColumnWidthChanged(object sender, ColumnEventArgs args)
        {                       
            // Calls base so the header resizes without the override writing the width back into
            // the model.
            base.OnColumnResized(args.Index, columnModel[args.Index].Width);
            FitSize();
        }

        /// <summary>
        /// Fires if a Column is deleted.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void columnModel_ColumnDeleted(object sender, ColumnEventArgs args)
        {
            // Header columns are looked up by the same index as the model, which assumes both stay
            // in the same order.
            RemoveColumn(Columns.ElementAt(args.Index));
            FitSize();
        }

        /// <summary>
        /// Fires if a Column is added.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        void columnModel_ColumnAdded(object sender, ColumnEventArgs args)
        {
            // Appends to the end of the header. This matches the model only if the event's Index
            // is the last position.
            AddColumn(columnModel[args.Index].DisplayString, columnModel[args.Index].Width);
            FitSize();
        }      
        #endregion

        #region HeaderControl Reaction
        /// <summary>
        /// Called if a Columns get resized.
        /// </summary>
        /// <param name="columnIndex">Index of resized Column</param>
        /// <param name="size">New width</param>
        protected override void OnColumnResized(int columnIndex, int size)
        {
            // A user resize in the header is written into the model, which then raises
            // ColumnWidthChanged. The base call in that handler keeps this from recursing.
            columnModel[columnIndex].Width = size;
        }

        /// <summary>
        /// Called if the SortMark is changed.
        /// </summary>
        /// <param name="columnIndex">Index of column</param>
        /// <param name="m">New Mark</param>
        protected override void OnSortMark(int columnIndex, HeaderControl.SortMark m)
        {
            // The mark m passed in is ignored. The model cycles the column's sorting, and
            // ColumnSortingChanged then sets the mark that is drawn.
            columnModel.IncrementSorting(columnModel[columnIndex]);
        }

        /// <summary>
        /// Columns get dropped into header
        /// </summary>
        /// <param name="draggedIndex">Column that was dropped</param>
        /// <param name="columnIndex">New Position</param>
        protected override void OnColumnDropped(int draggedIndex, int columnIndex)
        {
            // draggedIndex is the column's current index and columnIndex its target. The model's
            // ColumnMoved event updates the header through base.OnColumnDropped.
            columnModel.Move(columnModel[draggedIndex], columnIndex);
        }
        # endregion

        #region Object Implementation
        /// <summary>
        /// Unregisters all events when disposing.
        /// </summary>
        /// <param name="disposing"></param>
        public void Dispose(bool disposing)
        {
            // Only unhooks from the column model. Without this, the model keeps the adapter alive
            // through its handlers.
            if (disposing)            
                UnRegisterEvents();
        }
        #endregion

        #region Attributes

        /// <summary>
        /// Gets the preferred width of header.
        /// </summary>
        public int PreferredWidth
        {
            // The sum of all model column widths, or 0 when there are no columns. It is recomputed
            // on each get.
            get
            {
                var width = 0;
                foreach (var c in columnModel)                               
                    width += c.Width;

                return width;
            }
        }

        private IColumnModel columnModel;
        private Property<IColumnSource> columnSource;
        
        #endregion
    }
}
