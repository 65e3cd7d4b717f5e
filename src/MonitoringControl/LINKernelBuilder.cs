using System;
using System.Linq;
using System.Text;
using torneTec.BusNavigator.BusMonitoringControl;
using torneTec.BusNavigator.BusConfigurationDocument;
using torneTec.BusNavigator.Log;
using torneTec.BusNavigator.BusRegistration;
using torneTec.BusNavigator.BusNavigatorCommonTypes;
using torneTec.BusNavigator.Monitoring.DataService.Data;
using torneTec.BusNavigator.Monitoring.DataService;
using torneTec.BusNavigator.BusMonitoringControl.Data;
using torneTec.BusNavigator.Monitoring.DataService.Common;
using torneTec.BusNavigator.MonitoringControl.SubSystem;
using torneTec.BusNavigator.BusMonitoringControl.Kernels.Generated;
using torneTec.BusNavigator.Monitoring.DataService.Kernels.Generated;
using torneTec.BusNavigator.MonitoringControl.Decoder;
using torneTec.BusNavigator.MonitoringControl.Loader;

namespace torneTec.BusNavigator.MonitoringControl
{
    /// <summary>
    /// Builds the history, free and by-ID view kernels over one LIN buffer, sharing a single
    /// decoder and data service between all kernels it creates.
    /// </summary>
    class LINKernelBuilder : IKernelBuilder
    {
        private LINDatagramDecoder decoder;
        private StaticBuffer<LINDatagram> dataBufferIndexedValue;
        private LINDataServiceSub service;

        internal LINDatagramDecoder Decoder
        {
            get
            {
                return decoder;
            }
        }

        internal LINKernelBuilder (StaticBuffer<LINDatagram> dataBufferIndexedValue, IServiceProvider provider, object parentNode, ITimeInfo timeInfo)
        {
            decoder = new LINDatagramDecoder (parentNode, timeInfo);

            this.dataBufferIndexedValue = dataBufferIndexedValue;

            // The service reads the same Items array that the buffer owns, and starts with no
            // index property; SetInitialIndex sets it later.
            service = new LINDataServiceSub (
                this.dataBufferIndexedValue.Items, this.dataBufferIndexedValue,
                true, this.decoder, provider)
            {
                Indexee = null
            };
        }

        /// <summary>
        /// Any mode other than the three LIN views gets a DummyKernel, so callers always receive a
        /// kernel and never null.
        /// </summary>
        public IKernel CreateKernel(KernelViewMode mode, bool inverseComparer)
        {
            switch (mode)
            {
                case KernelViewMode.SimpleHistoryView:
                    return new LINStaticView<LINDatagramDecoder>(service, inverseComparer);
                case KernelViewMode.FreeView:
                    return new LINFreeView<LINDatagramDecoder>(service, inverseComparer);
                case KernelViewMode.HierarchicalByIdView:
                    return new LINHierarchicalByIDView<LINDatagramDecoder>(service, inverseComparer);
                default:
                    return new DummyKernel(inverseComparer);
            }
        }

        /// <summary>
        /// Same mapping as the other overload; initialValuesStart and initialValuesEnd are passed
        /// through unchanged to limit the first range the view shows.
        /// </summary>
        public IKernel CreateKernel(KernelViewMode mode, int initialValuesStart, int initialValuesEnd, bool inverseComparer)
        {
            switch (mode)
            {
                case KernelViewMode.SimpleHistoryView:
                    return new LINStaticView<LINDatagramDecoder>(service, initialValuesStart, initialValuesEnd, inverseComparer);
                case KernelViewMode.FreeView:
                    return new LINFreeView<LINDatagramDecoder>(service, initialValuesStart, initialValuesEnd, inverseComparer);
                case KernelViewMode.HierarchicalByIdView:
                    return new LINHierarchicalByIDView<LINDatagramDecoder>(service, initialValuesStart, initialValuesEnd, inverseComparer);
                default:
                    return new DummyKernel(inverseComparer);
            }
        }

        public IBuffer CurrentBuffer
        {
            get
            {
                return service.Source;
            }
        }

        /// <summary>
        /// Returns 0 on success or the LogFileException error code; every other exception
        /// propagates to the caller.
        /// </summary>
        public int SafeBuffer(string fileName)
        {
            try
            {
                CommonKernelBuilder.SaveLogFile<torneTec.BusNavigator.Monitoring.DataService.Data.LINDatagram>
                    (CurrentBuffer, CurrentBuffer, service.DirectAccess, fileName);
            }
            catch (LogFileException ex)
            {
                return ex.ErrorCode;
            }
            catch (Exception)
            {
                throw;
            }

            return 0;
        }

        public int LoadBuffer(string fileName, int sectionIndex)
        {
            try
            {
                // The cast needs the current buffer to implement ISessionInfo, or an
                // InvalidCastException escapes the catch blocks.
                CommonKernelBuilder.LoadLogFile<torneTec.BusNavigator.Monitoring.DataService.Data.LINDatagram>
                    (CurrentBuffer, (ISessionInfo)CurrentBuffer, service.DirectAccess, fileName, sectionIndex);
            }
            catch (LogFileException ex)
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
        /// The buffer must be a StaticBuffer&lt;LINDatagram&gt;, or the cast throws before the
        /// service is touched. Passing Count lets the service take over an already filled buffer.
        /// </summary>
        public void SwitchBuffer(IBuffer buffer)
        {
            this.dataBufferIndexedValue = (StaticBuffer<LINDatagram>)buffer;

            this.service.SwitchBuffer(
                this.dataBufferIndexedValue.Items, this.dataBufferIndexedValue,
                this.dataBufferIndexedValue.Count);
        }

        /// <summary>
        /// Unlike SwitchBuffer, no item count is passed, so the service is rebound without being
        /// told how many items are already there.
        /// </summary>
        public void SwapBuffer(IBuffer buffer)
        {
            this.dataBufferIndexedValue = (StaticBuffer<LINDatagram>)buffer;

            this.service.SwitchBuffer(
                this.dataBufferIndexedValue.Items,
                this.dataBufferIndexedValue);
        }

        /// <summary>
        /// Clears the decoder caches together with the service, so names and signals are decoded
        /// again, for example after the configuration changes.
        /// </summary>
        public void ClearCache()
        {
            decoder.Clear();
            service.Clear();
        }

        public void SetInitialIndex(Monitoring.DataService.Generated.Property p)
        {
            service.Indexee = p;
        }

        public Monitoring.DataService.Generated.Property? CurrentIndex
        {
            get
            {
                return service.Indexee;
            }
        }
    }
}
