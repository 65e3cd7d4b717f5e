using torneTec.BusNavigator.Monitoring.DataService.NodeData;
using torneTec.BusNavigator.Interfaces.Common.Monitoring.LIN;
using torneTec.BusNavigator.Monitoring.DataService.NodeImpl;
using torneTec.BusNavigator.BusNavigatorDataStructures.Common;
using torneTec.BusNavigator.Monitoring.DataService.Data;
using System;
using System.Linq;
using torneTec.BusNavigator.Monitoring.DataService.Formatter;
using torneTec.BusNavigator.Monitoring.DataService.Generated;
using torneTec.BusNavigator.DataStructures.Impl;
using torneTec.BusNavigator.Monitoring.DataService.LIN;
using System.Threading.Tasks;
// This is generated code. Do not modify directly

namespace torneTec.BusNavigator.Monitoring.DataService.Generated
{
    /// <summary>
    /// Derives the LIN type of each datagram from its Id through the decoder.
    /// </summary>
    public class LINTypeVirtualVerticalArrayGenerator<Decoder> : IArrayGenerator where Decoder : ILINDatagramDecoder
    {
        LINDatagram[] array;
        Decoder dataInfo;

        public LINTypeVirtualVerticalArrayGenerator(LINDatagram[] array, Decoder dataInfo)
        {
            this.array = array;
            this.dataInfo = dataInfo;
        }

        public object CreateIndex(int cap, int count)
        {
            var array = new torneTec.BusNavigator.Monitoring.DataService.Data.LINType[cap];
            int blockSize = 8192;
            int numTasks = count / blockSize + ((count % blockSize > 0) ? 1 : 0);
            // The decoder is called from several threads at once, so GetType must tolerate
            // concurrent calls.
            Parallel.For(0, numTasks, (i) => {
                int starti = i * blockSize;
                int endi = Math.Min(count, starti + blockSize);
                for (int j = starti; j < endi; j++)
                {
                    array[j] = dataInfo.GetType(this.array[j].Id);
                }
            });
            return array;
        }
    }
}
