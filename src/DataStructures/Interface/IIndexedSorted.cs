using System;
using System.Collections.Generic;
using torneTec.BusNavigator.BusNavigatorDataStructures.Common;

namespace torneTec.BusNavigator.DataStructures.Interface
{
    /// <summary>
    /// A sorted set, which can identify certain elements by a gathered size
    /// </summary>
    public interface IIndexedSorted<T> : ISorted<T>
    {
        /// <summary>
        /// Index is a position in the total size; e.g. sizes 3 and 2 give index 4 the second
        /// element, with offset 1 into it.
        /// </summary>
        T Select(Int32 index, out Int32 offset);
        /// <summary>
        /// Index counts by size, as in Select.
        /// </summary>
        void DeleteSelected(Int32 index);
        /// <summary>
        /// The size adds to OverallSize and moves the index of every element that follows.
        /// </summary>
        void Add(T t, Int32 size);
        /// <summary>
        /// Sets the size of a selected element. The position of this element might change.
        /// </summary>
        void SetSizeSelected(Int32 index, Int32 size);
        /// <summary>
        /// Sets the size of an element identified by t<see langword="T"/>.
        /// </summary>
        /// <returns><c>false</c>, iff the element was not found. Otherwise, <c>true</c>.</returns>
        Boolean SetSize(T t, Int32 size);
        /// <summary>
        /// Gets the size of an element identified by t<see langword="T"/>.
        /// </summary>
        Int32 GetSize(T t);
        /// <summary>
        /// Gets the size of a selected element through <see cref="IIndexedSorted{T}.Select"/>.
        /// </summary>
        Int32 GetSizeSelected(Int32 index);
        /// <summary>
        /// Returns the overall size of all elements of the list
        /// </summary>
        Int32 OverallSize { get; }
        /// <summary>
        /// Returns a lazily evaluated enumeration of all succeeding values, iff any succeedes.
        /// </summary>
        IEnumerable<SizedValue<T>> SelectSucceedingElements(Int32 index, out Int32 offset);
        /// <summary>
        /// Returns a lazily evaluated enumeration of all succeeding values, iff any succeedes.
        /// </summary>
        IEnumerable<SizedValue<T>> GetSucceedingElements(T t);
        /// <summary>
        /// Returns an element
        /// </summary>
        SizedValue<T> GetElement(T t);
        /// <summary>
        /// Selects an element
        /// </summary>
        SizedValue<T> SelectElement(Int32 index, out Int32 offset);

    }
}
