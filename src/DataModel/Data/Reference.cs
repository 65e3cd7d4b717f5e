namespace torneTec.BusNavigator.Monitoring.DataService.Data
{
    /// <summary>
    /// Holds a value on the heap so several owners share it and can pass it on by ref.
    /// </summary>
    public class Reference<T>
    {
        public T value;

        public Reference(T value)
        {
            this.value = value;
        }
    }
}
