/*
 * Produces an array of keys of type T through GetKeys.
 */
namespace torneTec.BusNavigator.DataStructures.Common
{
    interface IKeyGenerator<T>
    {
        T[] GetKeys();
    }
}
