/*
 * Builds the display kernels for a CAN monitor and manages the frame buffer behind them. The
 * constructor wraps the buffer's item array in one CANDataServiceSub that shares a
 * CANDatagramDecoder. Every kernel created afterwards reads through that same service, so buffer
 * switches, loads and cache clears made here reach all of them. Log files are saved from and
 * loaded into the service's current source, and log errors come back as integer codes instead of
 * exceptions.
 */
using System;
using System.Linq;
using System.Text;
using torneTec.BusNavigator.BusMonitoringControl;
using torneTec.BusNavigator.BusConfigurationDocument;
using torneTec.BusNavigator.BusNavigatorCommonTypes;
using torneTec.BusNavigator.Monitoring.DataService.Data;
using torneTec.BusNavigator.Monitoring.DataService;
using torneTec.BusNavigator.BusMonitoringControl.Data;
using torneTec.BusNavigator.Monitoring.DataService.Common;
using torneTec.BusNavigator.MonitoringControl.SubSystem;
using torneTec.BusNavigator.MonitoringControl.Decoder;
using torneTec.BusNavigator.MonitoringControl.Loader;
using torneTec.BusNavigator.BusMonitoringControl.Kernels.Generated;
using torneTec.BusNavigator.Monitoring.DataService.Kernels.Generated;
using torneTec.BusNavigator.Automation.Internal;

namespace torneTec.BusNavigator.MonitoringControl
{
    class CANKernelBuilder : IKernelBuilder
    {
        /// <summary>
        /// Shared with the service and exposed through Decoder; ClearCache empties it together with
        /// the service.
        /// </summary>
        private CANDatagramDecoder decoder;
        private StaticBuffer<CANDatagram> frameBuffer;
        private CANDataServiceSub service;

        internal CANDatagramDecoder Decoder
        {
            get
            {
                return decoder;
            }
        }

        internal CANKernelBuilder (
            StaticBuffer<CANDatagram> frameBuffer,
            IServiceProvider provider, object parentNode, bool j1939Decoding,
            ITimeInfo timeInfo)
        {
            decoder = new CANDatagramDecoder (parentNode, j1939Decoding, timeInfo);
            this.frameBuffer = frameBuffer;

            // Indexee starts null, so CurrentIndex reports no initial sort property until
            // SetInitialIndex assigns one.
            service = new CANDataServiceSub (
                this.frameBuffer.Items, this.frameBuffer,
                true, this.decoder, provider)
            {
                Indexee = null
            };
        }

        /// <summary>
        /// Picks the kernel class by view mode and gives each the same service, so they all read
        /// the current buffer. A mode outside the three listed yields a DummyKernel that only
        /// carries the comparer direction.
        /// </summary>
        public IKernel CreateKernel (KernelViewMode mode, bool inverseComparer)
        {
            switch (mode)
            {
                case KernelViewMode.StaticView:
                    return new CANStaticView<CANDatagramDecoder> (service, inverseComparer);

                case KernelViewMode.FreeView:
                    return new CANFreeView<CANDatagramDecoder> (service, inverseComparer);

                case KernelViewMode.HierarchicalByIdView:
                    return new CANHierarchicalByIDView<CANDatagramDecoder> (service, inverseComparer);

                default:
                    return new DummyKernel (inverseComparer);
            }
        }

        /// <summary>
        /// Same dispatch as the overload above, but it also hands the start and end of the initial
        /// value range to the chosen view. The DummyKernel fallback does not receive that range.
        /// </summary>
        public IKernel CreateKernel (
            KernelViewMode mode, int initialValuesStart, int initialValuesEnd,
            bool inverseComparer)
        {
            switch (mode)
            {
                case KernelViewMode.StaticView:
                    return new CANStaticView<CANDatagramDecoder> (service, initialValuesStart, initialValuesEnd, inverseComparer);

                case KernelViewMode.FreeView:
                    return new CANFreeView<CANDatagramDecoder> (service, initialValuesStart, initialValuesEnd, inverseComparer);

                case KernelViewMode.HierarchicalByIdView:
                    return new CANHierarchicalByIDView<CANDatagramDecoder> (service, initialValuesStart, initialValuesEnd, inverseComparer);

                default:
                    return new DummyKernel (inverseComparer);
            }
        }

        /// <summary>
        /// Read from the service, not from frameBuffer, so it follows the buffer last given to
        /// SwitchBuffer or SwapBuffer.
        /// </summary>
        public IBuffer CurrentBuffer
        {
            get
            {
                return service.Source;
            }
        }

        /// <summary>
        /// Returns 0 on success or the ErrorCode of a LogFileException; any other exception is
        /// rethrown to the caller.
        /// </summary>
        public int SaveBuffer (string fileName)
        {
            try
            {
                CommonKernelBuilder.SaveLogFile<torneTec.BusNavigator.Monitoring.DataService.Data.CANDatagram>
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

        public int LoadBuffer (string fileName, int sectionIndex)
        {
            try
            {
                // The cast requires the current buffer to implement ISessionInfo; otherwise the
                // InvalidCastException is rethrown by the general handler.
                CommonKernelBuilder.LoadLogFile<CANDatagram> (CurrentBuffer, (ISessionInfo)CurrentBuffer,
                    service.DirectAccess, fileName, sectionIndex);
                // The file was written straight into the array: the sort index is built anew.
                service.Clear ();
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
        /// The cast throws unless buffer is a StaticBuffer of CANDatagram. Unlike SwapBuffer, this
        /// passes the buffer's Count on to the service.
        /// </summary>
        public void SwitchBuffer (IBuffer buffer)
        {
            this.frameBuffer = (StaticBuffer<CANDatagram>)buffer;

            this.service.SwitchBuffer (
                this.frameBuffer.Items, this.frameBuffer,
                this.frameBuffer.Count);
        }

        /// <summary>
        /// Same cast as SwitchBuffer, but the service is handed only the items and the buffer,
        /// without a count.
        /// </summary>
        public void SwapBuffer (IBuffer buffer)
        {
            this.frameBuffer = (StaticBuffer<CANDatagram>)buffer;

            this.service.SwitchBuffer (
                this.frameBuffer.Items,
                this.frameBuffer);
        }

        /// <summary>
        /// Clears both the shared decoder and the service; the kernels built earlier keep working
        /// on that same service afterwards.
        /// </summary>
        public void ClearCache ()
        {
            decoder.Clear ();
            service.Clear ();
        }

        /// <summary>
        /// Stores the property on the service, and CurrentIndex reads back the same value.
        /// </summary>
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
