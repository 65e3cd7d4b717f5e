// Stands in for the host's observable property values (torneTec.BusNavigator.BusNavigatorCommonTypes): a plain INotifyPropertyValueChanged<T>.
using System;
using System.Collections.Generic;

namespace torneTec.BusNavigator.BusNavigatorCommonTypes
{
    /// <summary>
    /// Holds a value and raises PropertyValueChanged when a different value is set.
    /// </summary>
    public class PropertyValue<T> : INotifyPropertyValueChanged<T>
    {
        private T value;

        public PropertyValue(T value)
        {
            this.value = value;
        }

        public T Value
        {
            get { return value; }
            set
            {
                if (EqualityComparer<T>.Default.Equals(this.value, value))
                    return;
                this.value = value;
                var handler = PropertyValueChanged;
                if (handler != null)
                    handler(this, new PropertyValueChangedEventArgs<T>(value));
            }
        }

        public event EventHandler<PropertyValueChangedEventArgs<T>> PropertyValueChanged;
    }
}
