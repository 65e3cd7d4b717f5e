namespace torneTec.BusNavigator.MonitoringControl
{
    using System;
    using torneTec.BusCodingLib.FlexRay;
    using torneTec.BusNavigator.BusMonitoringControl.Data;
    using torneTec.BusNavigator.Monitoring.DataService;
    using torneTec.BusNavigator.Monitoring.DataService.Common;
    using torneTec.BusNavigator.Monitoring.DataService.Data;
    using torneTec.BusNavigator.Monitoring.DataService.Submarine;
    using torneTec.BusNavigator.MonitoringControl.Decoder;
    using torneTec.BusNavigator.MonitoringControl.SubSystem;

    /// <summary>
    /// Builds the FlexRay frame and PDU decoding chain and owns a live frame buffer and a PDU
    /// buffer. The sub-view mode selects which of the two the view works on.
    /// </summary>
    internal class FLXSubSystemBuilder : ISubSystemBuilder, ISubViewModeInfo
    {
        /// <summary>
        /// Multiplier for the PDU buffer. For example, size 1000 gives 3000 PDU slots.
        /// </summary>
        private const int pduBufferFactor = 3;

        /// <summary>
        /// The service provider
        /// </summary>
        private readonly IServiceProvider serviceProvider;

        /// <summary>
        /// The processor
        /// </summary>
        private readonly DataProcessor<FLXDatagram> processor;

        /// <summary>
        /// The PDU buffer
        /// </summary>
        private readonly StaticBuffer<FLX_PDUDatagram> pduBuffer;

        /// <summary>
        /// The frame kernel builder
        /// </summary>
        private readonly FLXKernelBuilder frameKernelBuilder;

        /// <summary>
        /// The PDU kernel builder
        /// </summary>
        private readonly FLX_PDUKernelBuilder pduKernelBuilder;

        /// <summary>
        /// The current mode
        /// </summary>
        private KernelSubViewMode currentMode;

        /// <summary>
        /// The converter
        /// </summary>
        private FLXNConverter<IFLX_PDUBridge> converter;

        /// <summary>
        /// Initializes a new instance of the <see cref="FLXSubSystemBuilder" /> class.
        /// </summary>
        /// <param name="size">The size.</param>
        /// <param name="serviceProvider">The service provider.</param>
        /// <param name="parent">The parent.</param>
        internal FLXSubSystemBuilder(int size, IServiceProvider serviceProvider, object parent)
        {
            this.serviceProvider = serviceProvider;
            processor = new DataProcessor<FLXDatagram>(size);
            // The PDU buffer shares the frame buffer's SyncRoot, so a single lock guards both
            // buffers.
            pduBuffer = new StaticBuffer<FLX_PDUDatagram>(size * pduBufferFactor, processor.Buffer.SyncRoot);
            // parent is either the bus configuration itself or a node below it. In the second case
            // the FlexRay decoding comes from the nearest IBusConfigurationInternal ancestor.
            IFlxDecoding flxDecoding = parent is BusConfigurationDocument.IBusConfigurationInternal ? ((BusConfigurationDocument.IBusConfigurationInternal)parent).FlexRayDecoding : BusConfigurationDocument.ConfigurationHelper.GetParent<BusConfigurationDocument.IBusConfigurationInternal>(parent).FlexRayDecoding;

            FLXDatagramInternalDecoder flxDatagramInternalDecoder = new FLXDatagramInternalDecoder(flxDecoding);
            // Created after the frame decoder because it takes that decoder as input. The same
            // holds for the signal decoder, the bridge and the datagram decoders below.
            FLX_PDUDatagramInternalDecoder flxPduDatagramInternalDecoder = new FLX_PDUDatagramInternalDecoder(ref flxDatagramInternalDecoder, flxDecoding);

            FLX_PDUSignalDecoder signalDecoder = new FLX_PDUSignalDecoder(ref flxDatagramInternalDecoder, flxDecoding);
            FLX_PDUBridge pduBridge = new FLX_PDUBridge(ref signalDecoder, flxDecoding, ref flxDatagramInternalDecoder, ref flxPduDatagramInternalDecoder);

            // BusDataKernel part
            FLXDatagramDecoder datagramDecoder = new FLXDatagramDecoder(ref flxDatagramInternalDecoder, ref flxPduDatagramInternalDecoder, processor);

            // PDU part
            FLX_PDUDatagramDecoder<FLXDatagramDecoder> datagramPduDecoder = new FLX_PDUDatagramDecoder<FLXDatagramDecoder>(ref datagramDecoder, ref flxDatagramInternalDecoder, ref flxPduDatagramInternalDecoder, ref signalDecoder, processor);

            // These are registered before the kernel builders are created, and the kernel builders
            // receive this same service provider.
            this.serviceProvider.PutService(datagramPduDecoder);
            this.serviceProvider.PutService(pduBridge);
            this.serviceProvider.PutService<ISubViewModeInfo>(this);

            converter = new FLXNConverter<IFLX_PDUBridge>(pduBridge);

            // The bridge is created only for what its constructor connects between the frame
            // buffer and the PDU buffer. No reference to it is kept here.
            new StaticStaticBufferBridge<FLXDatagram, FLX_PDUDatagram, FLXNConverter<IFLX_PDUBridge>>(processor.StaticBuffer, converter, pduBuffer, processor.StaticBuffer.Items);
            frameKernelBuilder = new FLXKernelBuilder(processor.StaticBuffer, serviceProvider, ref datagramDecoder);
            pduKernelBuilder = new FLX_PDUKernelBuilder(pduBuffer, datagramPduDecoder, serviceProvider);
        }

        /// <summary>
        /// Gets the data processor.
        /// </summary>
        /// <value>
        /// The data processor.
        /// </value>
        public IDataProcessor DataProcessor
        {
            get
            {
                return processor;
            }
        }

        /// <summary>
        /// Gets the current kernel builder.
        /// </summary>
        /// <value>
        /// The current kernel builder.
        /// </value>
        public IKernelBuilder CurrentKernelBuilder
        {
            get
            {
                // Only SubFramesSignals shows PDUs. Every other mode falls back to the frame side.
                if (this.currentMode == KernelSubViewMode.SubFramesSignals)
                {
                    return this.pduKernelBuilder;
                }

                return this.frameKernelBuilder;
            }
        }

        /// <summary>
        /// Gets the current live buffer.
        /// </summary>
        /// <value>
        /// The current live buffer.
        /// </value>
        public IBuffer CurrentLiveBuffer
        {
            get
            {
                // Must pick the same side as CurrentKernelBuilder, so that the buffer and the
                // builder always belong together.
                if (this.currentMode == KernelSubViewMode.SubFramesSignals)
                {
                    return this.pduBuffer;
                }

                return this.processor.Buffer;
            }
        }

        /// <summary>
        /// Clears this instance.
        /// </summary>
        public void Clear()
        {
            // Both the frame side and the PDU side are cleared. Clearing only one would leave
            // entries from the previous session on the other.
            pduBuffer.Clear();
            processor.Buffer.Clear();

            pduKernelBuilder.Clear();
            frameKernelBuilder.Clear();
        }

        /// <summary>
        /// Gets the type of the bus.
        /// </summary>
        /// <value>
        /// The type of the bus.
        /// </value>
        public BusType BusType
        {
            get
            {
                return BusType.FlexRay;
            }
        }

        /// <summary>
        /// Sets the current mode.
        /// </summary>
        /// <param name="mode">The mode.</param>
        public void SwitchSubViewMode(KernelSubViewMode mode)
        {
            // Only the mode is stored and no buffer or builder is rebuilt. The getters read
            // currentMode on every access.
            if (this.currentMode != mode)
            {
                this.currentMode = mode;
            }
        }

        /// <summary>
        /// Gets the mode.
        /// </summary>
        /// <value>
        /// The mode.
        /// </value>
        public KernelSubViewMode SubViewMode
        {
            get
            {
                return this.currentMode;
            }
        }

        /// <summary>
        /// Saves the buffer.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <returns>error code (0 = okay)</returns>
        public int SaveBuffer(string fileName)
        {
            try
            {
                // Only frame data is written, with the frame buffer passed for both buffer
                // arguments. The PDU buffer is not passed.
                SubSystem.CommonKernelBuilder.SaveLogFile(this.frameKernelBuilder.CurrentBuffer, this.frameKernelBuilder.CurrentBuffer, this.frameKernelBuilder.Service.DirectAccess, fileName);
            }
            catch (torneTec.BusNavigator.MonitoringControl.Loader.LogFileException ex)
            {
                // A LogFileException becomes its error code, with 0 meaning success. Any other
                // exception propagates to the caller.
                return ex.ErrorCode;
            }
            catch (Exception)
            {
                throw;
            }

            return 0;
        }

        /// <summary>
        /// Loads the buffer.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="sectionIndex">Index of the section.</param>
        /// <returns>
        /// error code (0 = okay)
        /// </returns>
        public int LoadBuffer(string fileName, int sectionIndex)
        {
            try
            {
                // Loading fills both the frame and PDU buffers. It also receives the FlexRay
                // converter and the section index to read.
                SubSystem.CommonKernelBuilder.LoadLogFile(this.frameKernelBuilder.CurrentBuffer, this.pduKernelBuilder.CurrentBuffer, this.frameKernelBuilder.CurrentBuffer, this.frameKernelBuilder.Service.DirectAccess, this.pduKernelBuilder.Service.DirectAccess, fileName, converter, sectionIndex);
                // The files were written straight into the arrays: the sort indexes are built anew.
                this.frameKernelBuilder.Service.Clear();
                this.pduKernelBuilder.Service.Clear();
            }
            catch (torneTec.BusNavigator.MonitoringControl.Loader.LogFileException ex)
            {
                return ex.ErrorCode;
            }
            catch (Exception)
            {
                throw;
            }

            return 0;
        }

        /// <summary>
        /// Gets the session information.
        /// </summary>
        /// <value>
        /// The session information.
        /// </value>
        public ISessionInfo SessionInfo
        {
            get
            {
                return this.frameKernelBuilder.CurrentBuffer;
            }
        }

        /// <summary>
        /// Creates the snapshot and swap to.
        /// </summary>
        public void CreateSnapshotAndSwapTo()
        {
            // Both clones are taken before either builder is swapped, so neither clone is made
            // from a buffer that has already been swapped.
            object clonedBuffer = this.frameKernelBuilder.CurrentBuffer.Clone();
            object clonedpduBuffer = this.pduKernelBuilder.CurrentBuffer.Clone();
            this.frameKernelBuilder.SwapBuffer((IBuffer)clonedBuffer);
            this.pduKernelBuilder.SwapBuffer((IBuffer)clonedpduBuffer);
        }

        /// <summary>
        /// Switches to live buffers.
        /// </summary>
        public void SwitchToLiveBuffers()
        {
            // Returns to the processor's frame buffer and the shared PDU buffer. The snapshot
            // clones are simply no longer referenced here.
            this.frameKernelBuilder.SwitchBuffer(this.processor.Buffer);
            this.pduKernelBuilder.SwitchBuffer(this.pduBuffer);
        }
    }
}
