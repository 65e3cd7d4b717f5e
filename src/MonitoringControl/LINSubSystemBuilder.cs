/*
 * Adapts one LIN data processor and its kernel builder to ISubSystemBuilder, with a single view
 * and no sub views. The processor's StaticBuffer serves as the live buffer. Freezing hands the
 * kernel builder a clone of its current buffer, and SwitchToLiveBuffers points it back at the live
 * one. SessionInfo is the kernel builder's current buffer, so it follows those swaps.
 */
using System;
using torneTec.BusNavigator.BusMonitoringControl.Data;
using torneTec.BusNavigator.Monitoring.DataService.Data;
using torneTec.BusNavigator.Monitoring.DataService.Common;

using torneTec.BusNavigator.MonitoringControl.SubSystem;

namespace torneTec.BusNavigator.MonitoringControl
{
    internal class LINSubSystemBuilder:ISubSystemBuilder,ISubViewModeInfo
    {
        private readonly IServiceProvider serviceProvider;
        private readonly DataProcessor<LINDatagram> processor;
        private readonly LINKernelBuilder kernelBuilder;

        internal LINSubSystemBuilder(int size, IServiceProvider serviceProvider, object parentNode)
        {
            this.serviceProvider = serviceProvider;
            // size becomes the processor's buffer size; the kernel builder receives the processor
            // as well.
            processor = new DataProcessor<LINDatagram>(size);


            // The kernel builder starts on the processor's live buffer, which CurrentLiveBuffer
            // also returns.
            kernelBuilder = new LINKernelBuilder(processor.StaticBuffer, serviceProvider, parentNode, processor);
        }
        public torneTec.BusNavigator.Monitoring.DataService.Common.IDataProcessor DataProcessor
        {
            get { return processor; }
        }

        public IKernelBuilder CurrentKernelBuilder
        {
            get { return kernelBuilder; }
        }

        public IBuffer CurrentLiveBuffer
        {
            get { return processor.StaticBuffer; }
        }

        /// <summary>
        /// Reports BusType.D2XX; MonitorController uses this value to pick its column source.
        /// </summary>
        public torneTec.BusNavigator.Monitoring.DataService.BusType BusType
        {
            get { return torneTec.BusNavigator.Monitoring.DataService.BusType.D2XX; }
        }

        /// <summary>
        /// Because of this, MonitorController.SwitchSubView and the two-argument
        /// SwitchKernelInternal throw for a LIN subsystem.
        /// </summary>
        public void SwitchSubViewMode(KernelSubViewMode mode)
        {
            throw new NotSupportedException();
        }

        public int SaveBuffer(string fileName)
        {
            return kernelBuilder.SaveBuffer(fileName);
        }

        public int LoadBuffer(string fileName,int sectionIndex)
        {
            return kernelBuilder.LoadBuffer(fileName,sectionIndex);
        }

        /// <summary>
        /// Both the live buffer and the kernel builder's state are cleared, so a restart begins
        /// with no datagrams.
        /// </summary>
        public void Clear()
        {
            CurrentLiveBuffer.Clear();
            kernelBuilder.Clear();
        }

        public torneTec.BusNavigator.Monitoring.DataService.Common.ISessionInfo SessionInfo
        {
            get { return kernelBuilder.CurrentBuffer ; }
        }

        public void CreateSnapshotAndSwapTo()
        {
            // The clone becomes the kernel builder's buffer, and the live buffer keeps filling.
            // SwapBuffer and SwitchBuffer are separate builder methods.
            kernelBuilder.SwapBuffer((IBuffer)kernelBuilder.CurrentBuffer.Clone());
           
        }

        public void SwitchToLiveBuffers()
        {
            kernelBuilder.SwitchBuffer(CurrentLiveBuffer);
        }

        /// <summary>
        /// Always FrameSignals, matching the single view this builder supports.
        /// </summary>
        public KernelSubViewMode SubViewMode
        {
            get { return KernelSubViewMode.FrameSignals; }
        }
    }
}
