// Stands in for the host's PropertyValueChangedEventArgs<T> (torneTec.BusNavigator.BusNavigatorCommonTypes): the new value of a change.
using System;

namespace torneTec.BusNavigator.BusNavigatorCommonTypes
{
    public class PropertyValueChangedEventArgs<T> : EventArgs
    {
        private readonly T value;

        public PropertyValueChangedEventArgs(T value)
        {
            this.value = value;
        }

        public T Value
        {
            get { return value; }
        }
    }
}
