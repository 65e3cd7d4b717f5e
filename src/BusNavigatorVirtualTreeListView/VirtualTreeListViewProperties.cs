/*
 * Holds five display options for the tree list view (selection, border style, lines, plus/minus
 * signs, sorting) as a value type set through one constructor or through properties.
 */
using System.Windows.Forms;

namespace torneTec.BusNavigator.BusNavigatorVirtualTreeListView
{

    /// <summary>
    /// As a struct it is copied on assignment, so setting a property on a copy leaves the original
    /// unchanged.
    /// </summary>
    internal struct VirtualTreeListViewProperties
    {
        private bool allowSelection;
        private BorderStyle borderStyle;
        private bool showLines;
        private bool showPlusMinus;
        private bool allowSorting;


        
        public VirtualTreeListViewProperties(bool allowSelection, BorderStyle borderStyle, bool showLines, bool showPlusMinus, bool allowSorting)
        {
            this.allowSelection = allowSelection;
            this.borderStyle = borderStyle;
            this.showLines = showLines;
            this.showPlusMinus = showPlusMinus;
            this.allowSorting = allowSorting;

        }

        public bool AllowSorting
        {
          get { return this.allowSorting; }
          set { this.allowSorting = value; }
        }
        
        /// <summary>
        /// ShowLines1 and ShowLines read and write the same showLines field, so setting either one
        /// changes both.
        /// </summary>
        public bool ShowLines1
        {
          get { return this.showLines; }
          set { this.showLines = value; }
        }
        
        
        public bool AllowSelection
        {
          get { return this.allowSelection; }
          set { this.allowSelection = value; }
        }
        
        
        public BorderStyle BorderStyle
        {
          get { return this.borderStyle; }
          set { this.borderStyle = value; }
        }
        
        
        public bool ShowLines
        {
          get { return this.showLines; }
          set { this.showLines = value; }
        }
        
        
        public bool ShowPlusMinus
        {
          get { return this.showPlusMinus; }
          set { this.showPlusMinus = value; }
        }
  }
  
}
