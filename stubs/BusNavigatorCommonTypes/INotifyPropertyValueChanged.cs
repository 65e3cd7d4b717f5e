// Stands in for the host's INotifyPropertyValueChanged<T> (torneTec.BusNavigator.BusNavigatorCommonTypes): a value that reports its changes.
using System;

namespace torneTec.BusNavigator.BusNavigatorCommonTypes
{
    public interface INotifyPropertyValueChanged<T>
    {
        T Value { get; }

        event EventHandler<PropertyValueChangedEventArgs<T>> PropertyValueChanged;
    }
}
