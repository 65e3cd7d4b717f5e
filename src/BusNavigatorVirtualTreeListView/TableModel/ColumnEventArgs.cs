namespace torneTec.BusNavigator.BusNavigatorVirtualTreeListView.TableModel
{
    /// <summary>
    /// Provides data about a column.
    /// </summary>
    public struct ColumnEventArgs
    {
        /// <summary>
        /// The index is copied in at construction and never changes afterwards. Handlers cannot
        /// alter the column index they were given.
        /// </summary>
        private readonly int index;

        /// <summary>
        /// Gets the index of the column.
        /// </summary>
        /// <value>The index.</value>
        public int Index
        {
            get { return index; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ColumnEventArgs"/> struct.
        /// </summary>
        /// <param name="index">The index of the column.</param>
        public ColumnEventArgs(int index)
        {
            this.index = index;
        }
    }
}
