/*
 * Adds read-only positional access to a buffer; T is covariant, so an IIndexable of a derived type
 * can stand where one of a base type is expected.
 */
using torneTec.BusNavigator.Monitoring.DataService.Data;
using torneTec.BusNavigator.Monitoring.DataService.Generated;
using torneTec.BusNavigator.Monitoring.DataService.Submarine;

namespace torneTec.BusNavigator.Monitoring.DataService.Common
{
    /// <summary>
    /// must implement ICloneable via shallow copy
    /// </summary>
    public interface IIndexable<out T> 
        : IBuffer
    {
        T this[int index]
        {
            get;
        }

        new object SyncRoot
        {
            get;
        }
    }
}
