/*
 * Builds the FLX PDU view kernels over one shared data service. The constructor wraps the given
 * static PDU buffer and decoder in an FLX_PDUDataServiceSub and clears its sort property, so PDUs
 * start unsorted. Every kernel from CreateKernel receives that same service, so sort-property,
 * buffer and clear operations done through the builder reach all kernels built from it.
 */
using System;
using torneTec.BusNavigator.Monitoring.DataService;
using torneTec.BusNavigator.Monitoring.DataService.Common;
using torneTec.BusNavigator.Monitoring.DataService.Data;
using torneTec.BusNavigator.Monitoring.DataService.Generated;
using torneTec.BusNavigator.MonitoringControl.Decoder;
using torneTec.BusNavigator.MonitoringControl.SubSystem;
using torneTec.BusNavigator.BusMonitoringControl.Data;
using torneTec.BusNavigator.Monitoring.DataService.Kernels.Generated;
using torneTec.BusNavigator.BusMonitoringControl.Kernels.Generated;

namespace torneTec.BusNavigator.MonitoringControl
{
  internal class FLX_PDUKernelBuilder : IKernelBuilder
  {
    private FLX_PDUDatagramDecoder<FLXDatagramDecoder> decoder;

    private StaticBuffer<FLX_PDUDatagram> pduBuffer;

    private FLX_PDUDataServiceSub service;

    internal FLX_PDUKernelBuilder(StaticBuffer<FLX_PDUDatagram> pduBuffer, FLX_PDUDatagramDecoder<FLXDatagramDecoder> decoder, IServiceProvider provider)
    {
        this.decoder = decoder;
        this.pduBuffer = pduBuffer;

        // The service reads the buffer's item array directly and uses the buffer itself as its
        // event source.
        service = new FLX_PDUDataServiceSub(this.pduBuffer.Items, this.pduBuffer, true, this.decoder, provider);
        service.Indexee = null; // PDU's are unsorted by default
    }

    #region IKernelBuilder Members

    public IKernel CreateKernel(KernelViewMode mode, bool inverseComparer)
    {
      // Each view mode gets its own generic kernel type; any other mode falls through to a
      // DummyKernel instead of throwing.
      switch(mode)
      {
        case KernelViewMode.StaticView:
          return new FLX_PDUStaticView<FLX_PDUDatagramDecoder<FLXDatagramDecoder>>(Service, inverseComparer);
        case KernelViewMode.FreeView:
          return new FLX_PDUFreeView<FLX_PDUDatagramDecoder<FLXDatagramDecoder>>(Service, inverseComparer);
        case KernelViewMode.HierarchicalByIdView:
          return new FLX_PDUHierarchicalByIDView<FLX_PDUDatagramDecoder<FLXDatagramDecoder>>(Service, inverseComparer);
      }
      return new DummyKernel(false);
    }

    /// <summary>
    /// Same mode choice as the overload above, but also passes an initial value range to the kernel
    /// constructors.
    /// </summary>
    public IKernel CreateKernel(KernelViewMode mode, int initialValuesStart, int initialValuesEnd, bool inverseComparer)
    {
      switch (mode)
      {
        case KernelViewMode.StaticView:
          return new FLX_PDUStaticView<FLX_PDUDatagramDecoder<FLXDatagramDecoder>>(Service, initialValuesStart, initialValuesEnd, inverseComparer);
        case KernelViewMode.FreeView:
          return new FLX_PDUFreeView<FLX_PDUDatagramDecoder<FLXDatagramDecoder>>(Service, initialValuesStart, initialValuesEnd, inverseComparer);
        case KernelViewMode.HierarchicalByIdView:
          return new FLX_PDUHierarchicalByIDView<FLX_PDUDatagramDecoder<FLXDatagramDecoder>>(Service, initialValuesStart, initialValuesEnd, inverseComparer);
      }
      return new DummyKernel(false);
    }

    public void SwitchBuffer(IBuffer buffer)
    {
      // The cast throws InvalidCastException for anything other than a StaticBuffer of FLX PDU
      // datagrams, before the service is touched.
      pduBuffer = (StaticBuffer<FLX_PDUDatagram>)buffer;
      Service.SwitchBuffer(pduBuffer.Items, pduBuffer, pduBuffer.Count);
    }

    /// <summary>
    /// Unlike SwitchBuffer, no item count is passed to the service here.
    /// </summary>
    public void SwapBuffer(IBuffer buffer)
    {
      pduBuffer = (StaticBuffer<FLX_PDUDatagram>)buffer;
      Service.SwitchBuffer(pduBuffer.Items, pduBuffer);
    }

    public IBuffer CurrentBuffer
    {
      get { return Service.Source; }
    }

    protected internal FLX_PDUDataServiceSub Service
    {
      get { return service; }
    }

    /// <summary>
    /// Clears the decoder first, then the service.
    /// </summary>
    public void Clear()
    {
      decoder.Clear();
      service.Clear();
    }

    public void SetInitialIndex(Property p)
    {
      service.Indexee = p;
    }

    /// <summary>
    /// Null means no sort property is set, which is the state the constructor leaves.
    /// </summary>
    public Property? CurrentIndex
    {
      get { return service.Indexee; }
    }

    #endregion
  }
}
