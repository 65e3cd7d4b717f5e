/*
 * Sets up the CAN monitoring subsystem: a data processor created with the given size, and a kernel
 * builder over that processor's static buffer, which acts as the live buffer. Loading, saving and
 * session info are forwarded to the kernel builder. A snapshot clones the builder's current buffer
 * and swaps to it, and SwitchToLiveBuffers returns the builder to the static buffer. The sub-view
 * mode is fixed at FrameSignals.
 */
using System;
using torneTec.BusNavigator.BusMonitoringControl.Data;
using torneTec.BusNavigator.Monitoring.DataService;
using torneTec.BusNavigator.Monitoring.DataService.Common;
using torneTec.BusNavigator.Monitoring.DataService.Data;
using torneTec.BusNavigator.MonitoringControl.SubSystem;

namespace torneTec.BusNavigator.MonitoringControl
{
    internal class CANSubSystemBuilder : ISubSystemBuilder, ISubViewModeInfo
    {
        private readonly IServiceProvider serviceProvider;
        private readonly DataProcessor<CANDatagram> processor;
        private readonly CANKernelBuilder kernelBuilder;

        /// <summary>
        /// parentNode and j1939Decoding go only to the kernel builder, which also receives the
        /// processor alongside its static buffer.
        /// </summary>
        internal CANSubSystemBuilder(int size, IServiceProvider serviceProvider, object parentNode, bool j1939Decoding)
        {
            this.serviceProvider = serviceProvider;
            processor = new DataProcessor<CANDatagram>(size);
            this.kernelBuilder = new CANKernelBuilder(processor.StaticBuffer, serviceProvider, parentNode, j1939Decoding, processor);
        }

        #region ISubSystemBuilder
        public IDataProcessor DataProcessor
        {
            get
            {
                return this.processor;
            }
        }

        public IKernelBuilder CurrentKernelBuilder
        {
            get
            {
                return this.kernelBuilder;
            }
        }

        public IBuffer CurrentLiveBuffer
        {
            get
            {
                return this.processor.StaticBuffer;
            }
        }

        public BusType BusType
        {
            get { return BusType.CAN; }
        }

        /// <summary>
        /// Only FrameSignals is offered, so any switch request throws NotSupportedException.
        /// </summary>
        public void SwitchSubViewMode(KernelSubViewMode mode)
        {
            throw new NotSupportedException();
        }
        #endregion

        #region ISubViewModeInfo
        public int LoadBuffer(string fileName, int sectionIndex)
        {
            return this.kernelBuilder.LoadBuffer(fileName, sectionIndex);
        }

        public int SaveBuffer(string fileName)
        {
            return this.kernelBuilder.SaveBuffer(fileName);
        }

        /// <summary>
        /// Clears the live buffer and the builder's cache even when a snapshot is the current
        /// buffer.
        /// </summary>
        public void Clear()
        {
            this.CurrentLiveBuffer.Clear();
            this.kernelBuilder.ClearCache();
        }

        /// <summary>
        /// Reports on whichever buffer the builder currently uses, live or snapshot.
        /// </summary>
        public ISessionInfo SessionInfo
        {
            get { return this.kernelBuilder.CurrentBuffer; }
        }

        public void CreateSnapshotAndSwapTo()
        {
            // Clones the current buffer, which may itself be an earlier snapshot, and switches the
            // builder to the copy.
            this.kernelBuilder.SwapBuffer((IBuffer)this.kernelBuilder.CurrentBuffer.Clone());
        }

        public void SwitchToLiveBuffers()
        {
            this.kernelBuilder.SwitchBuffer(this.CurrentLiveBuffer);
        }
        #endregion

        public KernelSubViewMode SubViewMode
        {
            get { return KernelSubViewMode.FrameSignals; }
        }
    }
}
