/*
 * Carries a scroll orientation and an integer value as event data; both are fixed by the
 * constructor and exposed only through read-only properties, so a handler cannot change what the
 * raiser passed.
 */
using System;
using System.Windows.Forms;

namespace torneTec.BusNavigator.BusNavigatorVirtualTreeListView.Helper
{
    public class ScrolledEventArgs : EventArgs
    {
        private ScrollOrientation orientation;
        private int value;

        public ScrolledEventArgs(ScrollOrientation orientation, int value)
        {
            this.orientation = orientation;
            this.value = value;
        }

        public ScrollOrientation Orientation
        {
            get
            {
                return this.orientation;
            }
        }

        public int Value
        {
            get
            {
                return this.value;
            }
        }
    }
}
