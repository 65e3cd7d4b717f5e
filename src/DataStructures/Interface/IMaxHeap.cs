/*
 * Heap keeping its largest element at the top: Insert adds, Max reads it, and ExtractMax removes
 * and returns it.
 */
namespace torneTec.BusNavigator.DataStructures.Interface
{
    public interface IMaxHeap<T>
    {
        void Insert(T t);
        T ExtractMax();
        T Max { get; }
    }
}
