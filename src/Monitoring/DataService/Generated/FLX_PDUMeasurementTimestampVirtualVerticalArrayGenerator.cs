/*
 * Fills a double column with measurement timestamps that the decoder computes for each
 * FLX_PDUDatagram. CreateIndex handles the rows below count in parallel blocks, and UpdateValue
 * handles single rows. Both methods read the datagram array and the decoder stored by the
 * constructor.
 */
using System;
using System.Linq;
using System.Text;
using torneTec.BusNavigator.Monitoring.DataService.Data;
using System.Threading.Tasks;

namespace torneTec.BusNavigator.Monitoring.DataService.Generated
{
    public class FLX_PDUMeasurementTimestampVirtualVerticalArrayGenerator<Decoder> : IArrayGenerator
        where Decoder : IFLX_PDUDatagramDecoder
    {
        FLX_PDUDatagram[] array;
        Decoder dataInfo;

        public FLX_PDUMeasurementTimestampVirtualVerticalArrayGenerator(FLX_PDUDatagram[] array, Decoder dataInfo)
        {
            this.array = array;
            this.dataInfo = dataInfo;
        }

        public object CreateIndex(int cap, int count)
        {
            var array2 = new double[cap];
            int blockSize = MonitoringConstants.PARALLEL_BLOCK_SIZE;
            int numBlocks = count / blockSize + (count % blockSize > 0 ? 1 : 0);
            Parallel.For(0, numBlocks, (i) =>
            {
                int start = i * blockSize;
                for (int y = start, end = Math.Min(count, start + blockSize); y < end; ++y)
                {
                    // The datagram is passed by ref rather than as a copy. The decoder is called
                    // concurrently from the worker threads, each thread one row at a time.
                    array2[y] = dataInfo.GetMeasurementTimestamp(ref array[y]);
                }
            });
            return array2;
        }

        public void UpdateValue(int index, object array)
        {
            var array2 = (double[])array;
            array2[index] = dataInfo.GetMeasurementTimestamp(ref this.array[index]);
        }
    }
}
