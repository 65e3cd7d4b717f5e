using System.Threading.Tasks;

namespace torneTec.BusNavigator.DataStructures.Common
{
    /// <summary>
    /// Class that provides constant members
    /// </summary>
    public static class Constants
    {
        /// <summary> Under this count the content of a sorting task will be sorted sequentially.</summary>
        public const int SEQUENTIAL_THRESHOLD = 131072; // 128k

        /// <summary>Constant of maximal useable size for Insertion sort</summary>
        public const int INSERTION_SORT_THRESHOLD = 32;

        //repeated hashing
        public const int HASHTABLE_INITIAL_CAPACITY = 256;
        /// <summary>
        /// At most half of the slots are used, which keeps the open-addressing probe chains short
        /// and always leaves a free slot.
        /// </summary>
        public const float HASHTABLE_MAX_LOAD_FACTOR = 0.5f;

        // Options for parallelTasks
        public static readonly ParallelOptions PARALLEL_OPTIONS = new ParallelOptions { MaxDegreeOfParallelism = Helpers.ProcessorCount };


    }
}
