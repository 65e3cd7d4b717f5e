/*
 * Holds a pair of column indices, read back unchanged. HeaderAdapter's ColumnMoved handler passes
 * FirstIndex, then SecondIndex, to the header's column-drop handling.
 */
namespace torneTec.BusNavigator.BusNavigatorVirtualTreeListView.TableModel
{
    /// <summary>
    /// As a struct, a default instance has both indices zero.
    /// </summary>
    public struct ExtendedColumnEventArgs
    {
        public ExtendedColumnEventArgs(int firstIndex, int secondIndex)
        {
            this.firstIndex = firstIndex;
            this.secondIndex = secondIndex;
        }

        private int firstIndex;
        private int secondIndex;

        public int FirstIndex { get { return firstIndex; } }
        public int SecondIndex { get { return secondIndex; } }
    }
}
