/*
 * Forward iteration: HasNext tells whether reading Next gives another element.
 */
using System;

namespace torneTec.BusNavigator.DataStructures.Common
{
    public interface IIterator<T>
    {
        Boolean HasNext { get; }
        T Next { get; }
    }
}
