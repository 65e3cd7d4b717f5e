/*
 * A mutable value pair with public fields a and b.
 */
namespace torneTec.BusNavigator.DataStructures.Common
{
    public struct Pair<A,B>
    {
        public A a;
        public B b;

        public Pair(A a, B b)
        {
            this.a = a;
            this.b = b;
        }
    }
}
