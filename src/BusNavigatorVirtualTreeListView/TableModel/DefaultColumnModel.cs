using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using torneTec.BusNavigator.Monitoring.DataService;
using torneTec.BusNavigator.BusNavigatorVirtualTreeListView.DataModel;
using SortOrder = torneTec.BusNavigator.BusNavigatorVirtualTreeListView.DataModel.SortOrder;

namespace torneTec.BusNavigator.BusNavigatorVirtualTreeListView.TableModel
{
    /// <summary>
    /// Holds a set of <see cref="IColumn"/> objects.
    /// </summary>
    public class DefaultColumnModel : IColumnModel
    {
        /// <summary>
        /// Column order here is display order; every index carried by a ColumnEventArgs refers to a
        /// position in this list at the moment the event is raised.
        /// </summary>
        private readonly IList<IColumn> internalList = new List<IColumn>();

        /// <summary>
        /// While false, the Invoke methods swallow every event except the forced sorting event and
        /// OnColumnsSortingChanged; ResumeEvents then raises one structure change instead of
        /// replaying the missed ones.
        /// </summary>
        private bool eventsActivated = true;

        /// <summary>
        /// Will be used if a user hides a column and adds it again later.
        /// It remembers the width the user used for the column before he hid it.
        /// </summary>
        IDictionary<int, int> widthsOfDeletedColumns =
            new Dictionary<int, int>();

        private ITableModel model;
        /// <summary>
        /// Stores the different columns of the view and controlls their sorting.
        /// </summary>
        public ITableModel Model
        {
            get { return model; }
            set { model = value; }
        }

        /// <summary>
        /// Holds the definition of the different columns of the view. Can be changed
        /// by the user.
        /// </summary>
        private VirtualTreeListViewInterfaces.IColumnSource columnSource;
        /// <summary>
        /// Holds the definition of the different columns of the view. Can be changed
        /// by the user.
        /// </summary>
        public VirtualTreeListViewInterfaces.IColumnSource ColumnSource
        {
            get { return columnSource; }
            set { columnSource = value; }
        }

        public void Add(IColumn c)
        {
            internalList.Add(c);
            // The column is appended, so its index is the last one, for example 3 after adding a
            // fourth column.
            InvokeColumnAdded(new ColumnEventArgs(internalList.Count - 1));
            InvokeColumnsChanged(System.EventArgs.Empty);
        }

        /// <summary>
        /// Removes the specified column from the <see cref="TViewControl"/>. <see cref="TViewControl"/>s
        /// will never remove the last column. Has to return true if the column has been removed.
        /// </summary>
        public bool Remove(IColumn c)
        {
            // The width is remembered before the visibility check, so a column that is not in the
            // list still has its width stored and a later CreateColumn or GetWidth picks it up.
            widthsOfDeletedColumns[c.ID] = c.Width;

            // We don't allow to delete columns in this veiew which aren't displayed
            int indexOfColumn = internalList.IndexOf(c);
            if (indexOfColumn >= 0)
            {
                if (internalList.Remove(c))
                {
                    // The index is taken before removal, because afterwards the column can no
                    // longer be found in the list.
                    InvokeColumnDeleted(new ColumnEventArgs(indexOfColumn));
                    InvokeColumnsChanged(System.EventArgs.Empty);
                    return true;
                }
                else return false;
            }
            else return false;
        }

        /// <summary>
        /// Index must be between 0 and Count, otherwise List.Insert throws before any event is
        /// raised.
        /// </summary>
        public void Insert(int index, IColumn c)
        {
            internalList.Insert(index, c);
            InvokeColumnInserted(new ColumnEventArgs(index));
            InvokeColumnsChanged(System.EventArgs.Empty);
        }

        /// <summary>
        /// Clears the list of column. There are never columns added. This is used to
        /// fully recreate the view.
        /// </summary>
        public void Clear()
        {
            // Remembered widths are kept, so columns created again after a full rebuild get back
            // their earlier widths.
            internalList.Clear();
            InvokeColumnStructureChanged(System.EventArgs.Empty);
            InvokeColumnsChanged(System.EventArgs.Empty);
        }

        /// <summary>
        /// Gets the number of columns the model contains.
        /// </summary>
        public int Count { get { return internalList.Count; } }

        public IColumn this[int index] { get { return internalList[index]; } }


        /// <summary>
        /// We need this method is our template columns when we want to create new ones
        /// </summary>
        public IColumn CreateColumn(int id, string displayString)
        {
            // A remembered width is used only once: it is removed here, so a second CreateColumn
            // with the same id falls back to 75.
            if (widthsOfDeletedColumns.ContainsKey(id))
                {
                int width = widthsOfDeletedColumns[id];
                widthsOfDeletedColumns.Remove(id);
                    return new DefaultColumn(id, displayString, this, width);
                }
                else
                {
                    return new DefaultColumn(id, displayString, this, MonitoringConstants.DEFAULT_COLUMN_WIDTH);
                }
        }
        #region implementation of IEnumerable (by containment)
        public IEnumerator<IColumn> GetEnumerator()
        {
            return internalList.GetEnumerator();
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            return internalList.GetEnumerator();
        }
        #endregion

        #region Others

        public bool Contains(IColumn c)
        {
            return internalList.Contains(c);
        }
        #endregion

        #region Events


        public event ColumnEventHandler ColumnDeleted;

        public event ColumnEventHandler ColumnAdded;

        public event ColumnEventHandler ColumnInserted;

        public event System.EventHandler ColumnStructureChanged;

        public event System.EventHandler ColumnsSortingChanged;

        public void OnColumnsSortingChanged(System.EventArgs e)
        {
            if (ColumnsSortingChanged != null)
                ColumnsSortingChanged(this, e);
        }

        /// <summary>
        /// There is no nesting count, so a single ResumeEvents re-enables events even after several
        /// SuspendEvents calls.
        /// </summary>
        public void SuspendEvents()
        {
            eventsActivated = false;
        }

        public void ResumeEvents()
        {
            eventsActivated = true;
            // Listeners get no per-column events for changes made while suspended, so a full
            // structure change is raised to make them rebuild.
            InvokeColumnStructureChanged(System.EventArgs.Empty);
            InvokeColumnsChanged(System.EventArgs.Empty);
        }

        #endregion


        public event ColumnEventHandler ColumnWidthChanged;

        #region column model methods
        public int IndexOf(IColumn c)
        {
            return internalList.IndexOf(c);
        }

        public event System.EventHandler ColumnsChanged;

        public event ColumnSortingEventHandler ColumnSortingChanged;

        /// <summary>
        /// If <see cref="eventsActivated"/> is set to false nothing will happen.
        /// </summary>
        public void InvokeColumnSortingChanged(ColumnSortingEventArgs args)
        {
            if (eventsActivated && ColumnSortingChanged != null)
                ColumnSortingChanged(this, args);
        }

        /// <summary>
        /// Raises the sorting event even if <see cref="eventsActivated"/> is set to false.
        /// </summary>
        public void ForceInvokeColumnSortingChanged(ColumnSortingEventArgs args)
        {
            // Unlike the other invokers, this ignores eventsActivated.
            if (ColumnSortingChanged != null)
                ColumnSortingChanged(this, args);
        }

        /// <summary>
        /// If <see cref="eventsActivated"/> is set to false nothing will happen.
        /// </summary>
        protected void InvokeColumnDeleted(ColumnEventArgs args)
        {
            if (eventsActivated && ColumnDeleted != null)
                ColumnDeleted(this, args);
        }

        /// <summary>
        /// If <see cref="eventsActivated"/> is set to false nothing will happen.
        /// </summary>
        protected void InvokeColumnAdded(ColumnEventArgs args)
        {
            if (eventsActivated && ColumnAdded != null)
                ColumnAdded(this, args);
        }

        /// <summary>
        /// If <see cref="eventsActivated"/> is set to false nothing will happen.
        /// </summary>
        protected void InvokeColumnInserted(ColumnEventArgs args)
        {
            if (eventsActivated && ColumnInserted != null)
                ColumnInserted(this, args);
        }

        /// <summary>
        /// If <see cref="eventsActivated"/> is set to false nothing will happen.
        /// </summary>
        protected void InvokeColumnStructureChanged(System.EventArgs e)
        {
            if (eventsActivated && ColumnStructureChanged != null)
                ColumnStructureChanged(this, e);
        }

        /// <summary>
        /// If <see cref="eventsActivated"/> is set to false nothing will happen.
        /// </summary>
        internal void InvokeColumnWidthChanged(ColumnEventArgs args)
        {
            if (eventsActivated && ColumnWidthChanged != null)
                ColumnWidthChanged(this, args);
        }
        /// <summary>
        /// If <see cref="eventsActivated"/> is set to false nothing will happen.
        /// </summary>
        internal void InvokeColumnsChanged(System.EventArgs e)
        {
            if (eventsActivated && ColumnsChanged != null)
                ColumnsChanged(this, e);
        }

        /// <summary>
        /// to is an insertion slot (0 to Count), as a header drop gives it: a goes before the column
        /// now at to, so a move to the right ends at to - 1, as HeaderControl.OnColumnDropped also
        /// places it when the ColumnMoved event reaches the header.
        /// </summary>
        public void Move(IColumn a, int to)
        {
            // With no columns there is nothing to move.
            if (Count < 1)
                return;
            if (to < 0)
                return;

            //get columns
            int from = IndexOf(a);
            // If a is not in the list, from is -1 and the move still goes ahead, so a is added to
            // the list and the event reports from as -1.
            if (from == to)
                return;
            // The target is captured as a column rather than an index, because removing a shifts
            // every later index down by one.
            IColumn targetColumn = to < Count ? this[to] : null;

            //reorder columns
            internalList.Remove(a);
            // A target index at or beyond Count means a is moved to the end.
            if (targetColumn == null)
                internalList.Add(a);
            else
                internalList.Insert(IndexOf(targetColumn), a);

            //trigger event
            InvokeColumnMoved(new ExtendedColumnEventArgs(from, to));
            InvokeColumnsChanged(System.EventArgs.Empty);
        }
        #endregion
        #region ColumnMoved event
        public event ExtendedColumnEventHandler ColumnMoved;
        public void InvokeColumnMoved(ExtendedColumnEventArgs args)
        {
            if (eventsActivated && ColumnMoved != null)
                ColumnMoved(this, args);
        }
        #endregion


        /// <summary>
        /// Implements <see cref="IColumnModel.UpdateSorting"/> 
        /// </summary>
        public void UpdateSorting()
        {
            // Only visible columns are updated; a SortOrder setter that raises events or changes
            // this list during the loop would break the enumeration.
            foreach (IColumn column in internalList)
            {
                SortOrder order = model.QuerySortOrder(column.ID);

                if (column.SortOrder != order)
                {
                    column.SortOrder = order;
                    // One sorting event is raised per column whose order changed, then a single
                    // summary event follows, which ignores eventsActivated.
                    InvokeColumnSortingChanged(new ColumnSortingEventArgs(IndexOf(column)));
                }
            }

            OnColumnsSortingChanged(System.EventArgs.Empty);
        }

        /// <summary>
        /// Implements <see cref="IColumnModel.IncrementSorting(IColumn)"/> 
        /// </summary>
        public void IncrementSorting(IColumn column)
        {
            // Set the wait cursor
            Cursor.Current = Cursors.WaitCursor;

            model.IncrementSorting(column.ID);

            // The cursor is reset before UpdateSorting, and it is not restored if
            // model.IncrementSorting throws.
            Cursor.Current = Cursors.Default;

            UpdateSorting();
        }

        public IColumn CreateColumn(int id, string displayString, SortOrder o, int width)
        {
            // The constructor width of 75 is replaced right away by the width passed in;
            // remembered widths are neither read nor consumed here.
            return new DefaultColumn(id, displayString, this, MonitoringConstants.DEFAULT_COLUMN_WIDTH) {SortOrder = o, Width = width};
        }

        public int GetWidth(int id)
        {
            // A remembered width takes precedence over the width of a visible column with the same
            // id; 75 is the default when neither exists.
            if (widthsOfDeletedColumns.ContainsKey(id))
                return widthsOfDeletedColumns[id];
            foreach (IColumn c in this)
            {
                if (c.ID == id)
                    return c.Width;
            }
            return MonitoringConstants.DEFAULT_COLUMN_WIDTH;
        }

        public void SetWidth(int id, int width)
        {
            // This only stores the width for a later CreateColumn or GetWidth; it does not resize
            // a visible column.
            widthsOfDeletedColumns[id] = width;
        }
    }
}
