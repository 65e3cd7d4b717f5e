/*
 * Builds view kernels for FlexRay frames that all read one shared data service. The constructor
 * wraps the frame buffer in a single FLXDataServiceSub with no index property set. Each
 * CreateKernel call picks a static, free or by-ID hierarchical view for the requested mode and
 * hands it that same service. So the index property set with SetInitialIndex, and the buffer
 * chosen with SwitchBuffer or SwapBuffer, are what kernels created afterwards see. Clear resets
 * the decoder and the service together.
 */
using System;
using System.Linq;
using System.Text;

using torneTec.BusNavigator.Monitoring.DataService.Common;
using torneTec.BusNavigator.BusNavigatorVirtualTreeListView.DataModel;
using VirtualTreeListViewInterfaces;
using torneTec.BusNavigator.MonitoringControl.Decoder;
using torneTec.BusNavigator.Monitoring.DataService;
using torneTec.BusNavigator.BusMonitoringControl.Data;
using torneTec.BusNavigator.Monitoring.DataService.Data;
using torneTec.BusNavigator.Monitoring.DataService.Generated;
using torneTec.BusNavigator.Monitoring;
using torneTec.BusNavigator.Monitoring.DataService.Submarine;

namespace torneTec.BusNavigator.MonitoringControl
{
    /// <summary>
    /// Builds kernels for FlexRay frames based on the view mode
    /// </summary>
    internal class FLXKernelBuilder : IKernelBuilder
    {
        private torneTec.BusNavigator.MonitoringControl.Decoder.FLXDatagramDecoder decoder;
        private StaticBuffer<torneTec.BusNavigator.Monitoring.DataService.Data.FLXDatagram> frameBuffer;
        private StaticBuffer<FLX_PDUDatagram> pduBuffer;
        /// <summary>
        /// The one data service passed to every kernel this builder creates, so all of them share
        /// its buffer, decoder and index property.
        /// </summary>
        private FLXDataServiceSub service;


        internal FLXKernelBuilder(StaticBuffer<torneTec.BusNavigator.Monitoring.DataService.Data.FLXDatagram> frameBuffer, IServiceProvider p, ref FLXDatagramDecoder decoder)
        {
            this.frameBuffer = frameBuffer;
            this.decoder = decoder;
            // The frame buffer is passed twice: once as its raw Items array and once as the buffer
            // object itself. The third argument, true, is the service's dynamic flag.
            this.service = new FLXDataServiceSub(this.frameBuffer.Items, this.frameBuffer, true, this.decoder, p);
            // Without an index property, FLXStaticView.QuerySortOrder reports None for every
            // column until SetInitialIndex or IncrementSorting sets one.
            this.service.Indexee = null;
        }

        /// <summary>
        /// Creates a kernel with the current buffer
        /// </summary>
        /// <param name="mode"></param>
        /// <param name="inverseComparer"></param>
        /// <returns></returns>
        public IKernel CreateKernel(KernelViewMode mode, bool inverseComparer)
        {
            // Each mode maps to one generic view class closed over FLXDatagramDecoder. Every view
            // gets the shared service and the initial sort direction, where true means descending.
            if (mode == KernelViewMode.StaticView)
            {
                return new torneTec.BusNavigator.BusMonitoringControl.Kernels.Generated.FLXStaticView<torneTec.BusNavigator.MonitoringControl.Decoder.FLXDatagramDecoder>(this.Service, inverseComparer);
            }
            else if (mode == KernelViewMode.FreeView)
            {
                return new torneTec.BusNavigator.BusMonitoringControl.Kernels.Generated.FLXFreeView<torneTec.BusNavigator.MonitoringControl.Decoder.FLXDatagramDecoder>(this.Service, inverseComparer);
            }
            else if (mode == KernelViewMode.HierarchicalByIdView)
            {
                return new torneTec.BusNavigator.Monitoring.DataService.Kernels.Generated.FLXHierarchicalByIDView<torneTec.BusNavigator.MonitoringControl.Decoder.FLXDatagramDecoder>(this.Service, inverseComparer);
            }
            else
            {
                // Any other mode gets a placeholder kernel instead of an exception, so callers
                // always receive a non-null IKernel.
                return new DummyKernel(false);
            }


        }
        /// <summary>
        /// Creates a kernel with the current buffer
        /// </summary>
        /// <param name="mode"></param>
        /// <param name="initialValuesStart"></param>
        /// <param name="initialValuesEnd"></param>
        /// <param name="inverseComparer"></param>
        /// <returns></returns>
        public IKernel CreateKernel(KernelViewMode mode, int initialValuesStart, int initialValuesEnd, bool inverseComparer)
        {
            // Same mapping as the overload above, except that each view also receives the start
            // and end of the initial value range.
            if (mode == KernelViewMode.StaticView)
            {
                return new torneTec.BusNavigator.BusMonitoringControl.Kernels.Generated.FLXStaticView<torneTec.BusNavigator.MonitoringControl.Decoder.FLXDatagramDecoder>(this.Service, initialValuesStart, initialValuesEnd, inverseComparer);
            }
            else if (mode == KernelViewMode.FreeView)
            {
                return new torneTec.BusNavigator.BusMonitoringControl.Kernels.Generated.FLXFreeView<torneTec.BusNavigator.MonitoringControl.Decoder.FLXDatagramDecoder>(this.Service, initialValuesStart, initialValuesEnd, inverseComparer);
            }
            else if (mode == KernelViewMode.HierarchicalByIdView)
            {
                return new torneTec.BusNavigator.Monitoring.DataService.Kernels.Generated.FLXHierarchicalByIDView<torneTec.BusNavigator.MonitoringControl.Decoder.FLXDatagramDecoder>(this.Service, initialValuesStart, initialValuesEnd, inverseComparer);
            }
            else
            {
                return new DummyKernel(false);
            }
        }
        /// <summary>
        /// uses a new buffer as source. this one ignores the initial index and the additional properties
        /// </summary>
        /// <param name="buffer"></param>
        public void SwitchBuffer(IBuffer buffer)
        {
            // The cast throws InvalidCastException for a buffer that is not a StaticBuffer of
            // FlexRay datagrams, and the builder is then left unchanged.
            this.frameBuffer = (StaticBuffer<torneTec.BusNavigator.Monitoring.DataService.Data.FLXDatagram>)buffer;
            this.Service.SwitchBuffer(this.frameBuffer.Items, this.frameBuffer, this.frameBuffer.Count);
        }

        /// <summary>
        /// uses a new buffer as source. this one sorts new values based on the current
        /// sorting property/direction
        /// </summary>
        /// <param name="buffer"></param>
        public void SwapBuffer(IBuffer buffer)
        {
            this.frameBuffer = (StaticBuffer<torneTec.BusNavigator.Monitoring.DataService.Data.FLXDatagram>)buffer;
            this.Service.SwitchBuffer(this.frameBuffer.Items, this.frameBuffer);
        }

        /// <summary>
        ///  Gets the current datasource
        /// </summary>
        public IBuffer CurrentBuffer
        {
            get { return this.Service.Source; }
        }

        protected internal FLXDataServiceSub Service
        {
            get { return service; }
        }

        public void Clear()
        {
            // The decoder is the same instance the service was constructed with, so one call
            // resets both.
            this.decoder.Clear();
            this.service.Clear();
        }


        // sets the initial index (indexer)
        /// <summary>
        /// Sets the initial index without additional properties
        /// </summary>
        /// <param name="p"></param>
        public void SetInitialIndex(Property p)
        {
            // FLXStaticView takes its comparer from the service when it is constructed, so this
            // affects ordering only for kernels created afterwards. Existing kernels are not
            // resorted here.
            this.service.Indexee = p;
        }

        public Property? CurrentIndex
        {
            // Null means no index property has been set, which is the state the constructor
            // leaves.
            get { return (this.service.Indexee) ; }
        }
    }
}
