/*
 * Gives double dispatch over the indirect comparer types: a comparer's Accept can call the
 * matching Visit overload, so a visitor acts per comparer type without casts. The first four
 * generic overloads require non-generic IComparable, and the two Generic ones require
 * IComparable<T>.
 */
using System;

namespace torneTec.BusNavigator.Monitoring.DataService.Comparers
{
    public interface IIndirectComparerVisitor
    {
        void Visit<T>(ArrayComparableIndirectComparer<T> arrayComparer)
            where T : IComparable;

        void Visit<T>(ComparableIndirectComparer<T> comparer)
            where T : IComparable;

        void Visit<T>(InverseArrayComparableIndirectComparer<T> comparer)
            where T : IComparable;

        void Visit<T>(InverseComparableIndirectComparer<T> comparer)
            where T : IComparable;

        void Visit<T>(GenericComparableIndirectComparer<T> comparer)
            where T : IComparable<T>;

        void Visit<T>(GenericInverseComparableIndirectComparer<T> comparer)
            where T : IComparable<T>;

        void Visit(InverseNaturalIndirectComparer comparer);

        void Visit(InverseStringIndirectComparer comparer);

        void Visit(NaturalIndirectComparer comparer);

        void Visit(StringIndirectComparer comparer);

    }
}
