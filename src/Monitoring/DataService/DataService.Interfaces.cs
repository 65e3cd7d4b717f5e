using torneTec.BusNavigator.Monitoring.DataService.Generated;
using torneTec.BusNavigator.Monitoring.DataService.Comparers;
using torneTec.BusNavigator.Monitoring.DataService.Submarine;
using torneTec.BusNavigator.Monitoring.DataService.Exceptions;

namespace torneTec.BusNavigator.Monitoring.DataService
{
    /// <summary>
    /// A value type that can be moduled as an ordered list(main buffer) indexed by another ordered list(datagram buffer).
    /// However not all operations are supported..
    /// </summary>
    public interface IArrayGenerator
    {
        /// <summary>
        /// Builds an index over a value buffer: capacity is the physical size and count the
        /// elements already in use.
        /// </summary>
        object CreateIndex(int capacity, int count);
        /// <summary>
        /// Writes one element at the given index from the array produced by CreateIndex.
        /// </summary>
        void UpdateValue(int index, object array);
    }

    /// <summary>
    /// Reads one property of a single datagram, one row across all columns.
    /// </summary>
    public interface IHorizontalPropertyGetter
    {
        object GetValue(Property p);
    }

    /// <summary>
    /// Reads one property across many datagrams by index, one column down all rows.
    /// </summary>
    public interface IVerticalPropertyGetter<T>
    {
        T this[int index] { get; }
    }

    /// <summary>
    /// The interface to state that we can provide a index used by the main buffer.
    /// This index is used to provide the correct comparer for the unifed list.
    /// </summary>
    public interface IValueSupport
    {
        int Count { get; }
        /// <summary>
        /// Index runs from 0 to Count - 1.
        /// </summary>
        IHorizontalPropertyGetter GetValueInformation(int index);
        /// <summary>
        /// this should be only used when a particular datagram should be expanded into view.
        /// </summary>
        IValueSupport GetNestedValueSupport(int index);
    }
}
