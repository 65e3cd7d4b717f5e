/*
 * Picks a comparer object for a value type chosen by a generic type argument. Select<T> checks
 * typeof(T) against a fixed list of types and returns a new comparer built for the first type that
 * matches. Types not on the list fall through to a comparer typed on IComparable. ArraySelect and
 * EnumSelect skip the list and build their comparer from T directly, with T limited to
 * IComparable.
 */
using torneTec.BusNavigator.Monitoring.DataService.Comparers;
using torneTec.BusNavigator.Monitoring.DataService.Data;
using System;

namespace torneTec.BusNavigator.Monitoring.DataService.Comparers
{
    public static class IndirectComparerSelector
    {
        /// <summary>
        /// No type check runs here; each call returns a new instance.
        /// </summary>
        public static IIndirectComparer ArraySelect<T>()
            where T : IComparable
        {
            return new ArrayComparableIndirectComparer<T>();
        }

        public static IIndirectComparer Select<T>()
        {
            Type type = typeof(T);

            // Type.Equals matches the exact type only, so int? (Nullable<int>) fails this test,
            // fails every test below, and reaches the fallback.
            if (type.Equals(typeof(int)))
            {
                return new GenericComparableIndirectComparer<int>();
            }
            if (type.Equals(typeof(uint)))
            {
                return new GenericComparableIndirectComparer<uint>();
            }
            if (type.Equals(typeof(Int64)))
            {
                return new GenericComparableIndirectComparer<Int64>();
            }
            if (type.Equals(typeof(UInt64)))
            {
                return new GenericComparableIndirectComparer<UInt64>();
            }
            if (type.Equals(typeof(double)))
            {
                return new GenericComparableIndirectComparer<double>();
            }
            if (type.Equals(typeof(float)))
            {
                return new GenericComparableIndirectComparer<float>();
            }
            if (type.Equals(typeof(UInt16)))
            {
                return new GenericComparableIndirectComparer<UInt16>();
            }
            if (type.Equals(typeof(Int16)))
            {
                return new GenericComparableIndirectComparer<Int16>();
            }
            if (type.Equals(typeof(byte)))
            {
                return new GenericComparableIndirectComparer<byte>();
            }
            if (type.Equals(typeof(bool)))
            {
                return new GenericComparableIndirectComparer<bool>();
            }
            if (type.Equals(typeof(char)))
            {
                return new GenericComparableIndirectComparer<char>();
            }
            // String is the only listed type given its own comparer class rather than the generic
            // one.
            if (type.Equals(typeof(String)))
            {
                return new StringIndirectComparer();
            }
            // The bus identifier types are matched by exact type, the same way as the primitives
            // above.
            if (type.Equals(typeof(CAN_Identifier)))
            {
                return new GenericComparableIndirectComparer<CAN_Identifier>();
            }
            if (type.Equals(typeof(LIN_Identifier)))
            {
                return new GenericComparableIndirectComparer<LIN_Identifier>();
            }
            if (type.Equals(typeof(FLX_Identifier)))
            {
                return new GenericComparableIndirectComparer<FLX_Identifier>();
            }
            if (type.Equals(typeof(FLX_PDU_Identifier)))
            {
                return new GenericComparableIndirectComparer<FLX_PDU_Identifier>();
            }
            if (type.Equals(typeof(DateTime)))
            {
                return new GenericComparableIndirectComparer<DateTime>();
            }
            // Select<T> places no constraint on T, so any unlisted type ends here, whether or not
            // it implements IComparable.
            return new ComparableIndirectComparer<IComparable>();
        }

        /// <summary>
        /// For an enum, Select&lt;T&gt; would return the IComparable fallback; this builds the
        /// comparer on T itself.
        /// </summary>
        public static IIndirectComparer EnumSelect<T>()
            where T : IComparable
        {
            return new ComparableIndirectComparer<T>();
        }
    }
}
