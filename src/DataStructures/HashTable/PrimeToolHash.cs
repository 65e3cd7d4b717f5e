using torneTec.BusNavigator.DataStructures.Benchmark;

namespace torneTec.BusNavigator.DataStructures.HashTable
{
    /// <summary>
    /// Table sizes for the double-hashing tables, whose probe steps reach every slot only when
    /// the size is prime.
    /// </summary>
    static class PrimeToolHash
    {
        /// <summary>
        /// The smallest prime not below n.
        /// </summary>
        public static int GetPrime(int n)
        {
            while (!PrimeCount.IsPrime(n))
            {
                n++;
            }
            return n;
        }
    }
}
