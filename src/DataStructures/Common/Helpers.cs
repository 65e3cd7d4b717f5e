using System;

namespace torneTec.BusNavigator.DataStructures.Common
{
    class Helpers
    {
        /// <summary>Returns value of processors-field.</summary>
        /// <returns>Returns processors.</returns>
        public static int ProcessorCount
        {
            get
            {
                return Environment.ProcessorCount;
            }
        }

        /// <summary>Returns floor of log_2(number).</summary>
        /// <param name="number">The number log_2 should be taken off.</param>
        /// <returns>Returns floor of log_2 statically parsed as int.</returns>
        public static int LogTwoOf(int number)
        {
            // 0 is mapped to 0, the same as 1; negative inputs also return 0 because the loop
            // never runs.
            if (number == 0)
            {
                return (0);
            }
            int log = 0;
            while (number > 1)
            {
                // Counts halvings until one is left. Example: 40 becomes 20, 10, 5, 2, 1, so the
                // result is 5.
                number >>= 1; // shift one place to right, same as dividing by 2
                ++log;
            }

            return log;
        }

        /// <summary>Returns 2^exponent.</summary>
        /// <param name="exponent">The exponent the result should be raised to.</param>
        /// <returns>Returns 2^exponent.</returns>
        public static int PowOfTwo(int exponent)
        {
            // Negative exponents are clamped to 1, since 2^-n is not an integer.
            if (exponent <= 0)
            {
                return 1;
            }
            // Shifts take precedence below subtraction, so this is 2 << (exponent-1). Example:
            // exponent 3 gives 2<<2 = 8.
            return 2 << exponent - 1;
        }


        /// <summary>
        /// Meant to return a randomized copy of <paramref name="values"/>.
        /// Always returns null.
        /// </summary>
        /// <param name="values">Array to randomize</param>
        /// <param name="seed">Seed to initialize the permuation</param>
        /// <returns>null</returns>
        public static int[] Permutate(int[] values, int seed)
        {
            return null;
        }
    }
}
