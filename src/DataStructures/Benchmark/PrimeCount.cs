/*
 * Counts primes below a bound by trial division, once in a single loop and once over range chunks
 * run with Parallel.ForEach; Main times only the sequential count.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Diagnostics;
using System.Collections.Concurrent;

namespace torneTec.BusNavigator.DataStructures.Benchmark
{
    public class PrimeCount
    {
        public static bool IsPrime(int n)
        {
            if (n < 2)
            {
                return false;
            }
            if (n == 2)
            {
                return true;
            }

            if (n % 2 == 0)
            {
                return false;
            }

            // Only odd divisors from 3 up to the square root are tried, since even numbers were
            // ruled out above; for 25 the loop reaches i = 5 and finds the factor.
            for (int i = 3; i * i <= n; i += 2)
            {
                if (n % i == 0)
                {
                    return false;
                }
            }
            return true;
        }

        public static int CountPrimes(int n)
        {
            int count = 0;
            // The bound is exclusive: n = 10 counts 2, 3, 5 and 7, giving 4.
            for (int i = 1; i < n; i++)
            {
                if (IsPrime(i))
                {
                    count++;
                }
            }
            return count;
        }

        public static int CountPrimesParallel(int n)
        {
            int count = 0;

            // The ranges cover [0, n), so the result matches CountPrimes, because 0 and 1 are not
            // prime.
            OrderablePartitioner<Tuple<int, int>> rangePartitioner = Partitioner.Create(0, n);

            Parallel.ForEach(rangePartitioner, range =>
            {

                int primes = 0;
                for (int i = range.Item1; i < range.Item2; i++)
                {
                    if (IsPrime(i))
                    {
                        ++primes;
                    }
                }

                // Each chunk adds its local tally once, so the shared counter sees only one atomic
                // add per range.
                Interlocked.Add(ref count, primes);
            });

            return count;
        }

        public static void Main()
        {
            Stopwatch stopwatch = Stopwatch.StartNew();
            int cnt = PrimeCount.CountPrimes(8388608);
            stopwatch.Stop();

            Console.WriteLine(cnt + " primes were counted. It took " + stopwatch.ElapsedMilliseconds + " ms!");
        }

    }
}
