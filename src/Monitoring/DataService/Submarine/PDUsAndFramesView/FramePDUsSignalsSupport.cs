/*
 * Builds and serves a tree of the PDUs carried by one FlexRay frame datagram, each with its
 * signals as child nodes. The tree is assembled only on the first call to GetValueInformation or
 * GetNestedValueSupport, and those calls are then forwarded to it. Count is answered from the
 * bridge alone and does not build the tree. The top level holds plain PDUs first and multiplexed
 * PDUs after them. A multiplexed PDU node can also hold a static and a dynamic sub-PDU node, each
 * with its own signals.
 */
using System.Collections.Generic;
using torneTec.BusNavigator.Monitoring.DataService;
using torneTec.BusNavigator.MonitoringControl.SubSystem;
using torneTec.BusNavigator.Monitoring.DataService.Generated;
using torneTec.BusNavigator.Monitoring.DataService.Data;

namespace torneTec.BusNavigator.Monitoring.DataService.Submarine.PDUsAndFramesView
{
    public class FramePDUsSignalsSupport : IValueSupport
    {
        private FLXDatagram datagram;
        private IValueSupport compositum;
        private readonly IFLX_PDUBridge bridge;
        private readonly IFLX_PDUDatagramDecoder decoder;
        public FramePDUsSignalsSupport(ref FLXDatagram d, IFLX_PDUBridge bridge, IFLX_PDUDatagramDecoder decoder)
        {
           this.datagram = d;
           this.bridge = bridge;
           this.decoder = decoder;
        }
        /// <summary>
        /// Built on first access and cached. The datagram, bridge and decoder given to the
        /// constructor are used once to build it; later calls reuse that tree.
        /// </summary>
        private IValueSupport Compositum
        {
            get { return compositum ?? (compositum = GetCompositum(ref datagram, bridge, decoder)); }
        }
        /// <summary>
        /// The sum matches the top-level node count of the tree without building it. For example, 3
        /// plain PDUs and 2 multiplexed PDUs give 5, and index 3 is then the first multiplexed PDU.
        /// </summary>
        public int Count
        {
            get { return bridge.GetPDUCount(ref datagram) + bridge.GetMuxPDUCount(ref datagram); }
        }
        
        public IHorizontalPropertyGetter GetValueInformation(int index)
        {
            return Compositum.GetValueInformation(index);
        }

        public IValueSupport GetNestedValueSupport(int index)
        {
            return Compositum.GetNestedValueSupport(index);
        }
        private static IValueSupport GetCompositum(ref FLXDatagram d, IFLX_PDUBridge bridge, IFLX_PDUDatagramDecoder decoder)
        {
            var nodes = new List<IComposite>();
            // The datagram reaches the bridge in two forms: wrapped in a Reference for the calls
            // that return PDU datagrams, and by ref for the signal and count queries.
            var datagram = new Reference<FLXDatagram>(d);
            var pdus = bridge.GetPDUs(datagram);
            // The byte loop index is the PDU position handed to GetSignalsForPDU. Plain PDUs are
            // added before multiplexed ones, which keeps indexes in line with Count.
            for (byte i = 0; i < pdus.Length; i++)
            {
                FLX_PDUDatagram dgram = pdus[i];
                var pdu = new Composite(FilterHelper.CreatePropertyFilter(new FLX_PDUHorizontalPropertyGetter(ref dgram, decoder), ref dgram, FilterHelper.FLXPDUSubRule));
                foreach(var signal in bridge.GetSignalsForPDU(ref d,i))
                {
                    pdu.AddChild(new Composite(new SignalValueSupport(signal)));
                }
                nodes.Add(pdu);
            }

            var muxpdus = bridge.GetMuxPDUs(datagram);
            for (byte i = 0; i < muxpdus.Length; i++)
            {
                FLX_PDUDatagram dgram = muxpdus[i];
                var pdu = new Composite(FilterHelper.CreatePropertyFilter(new FLX_PDUHorizontalPropertyGetter(ref dgram, decoder), ref dgram, FilterHelper.FLXPDUSubRule));
                foreach (var signal in bridge.GetSignalsForMuxPDU(ref d, i))
                {
                    pdu.AddChild(new Composite(new SignalValueSupport(signal)));
                }
                // A static sub-PDU node goes under the multiplexed node after the node's own
                // signals, and its signals are attached to it.
                if (bridge.HasStaticPDUForMuxPDU(ref d, i))
                {
                   var staticdgram = bridge.GetStaticPDUForMuxPDU(datagram, i);
                   var vstaticpdu = new Composite(FilterHelper.CreatePropertyFilter(new FLX_PDUHorizontalPropertyGetter(ref staticdgram, decoder), ref staticdgram, FilterHelper.FLXPDUSubRule));
                   pdu.AddChild(vstaticpdu);
                   foreach (var signal in bridge.GetSignalsForStaticPDU(ref d, i))
                   {
                        vstaticpdu.AddChild(new Composite(new SignalValueSupport(signal)));
                   }
                }
                if (bridge.GetDynamicPDUCountForMuxPDU(ref d, i) > 0)
                {
                   // The bridge selects which dynamic PDU this frame carries. A negative result
                   // adds no dynamic node, even though the multiplexed PDU defines dynamic PDUs.
                   var dynamicindex = bridge.GetDynamicPDUIndexFromFrame(ref d, i);
                   if (dynamicindex >= 0)
                   {
                        var dynamicdgram = bridge.GetDynamicPDUForMuxPDU(datagram,i, (byte)dynamicindex);
                        var vdynamicpdu = new Composite(FilterHelper.CreatePropertyFilter(new FLX_PDUHorizontalPropertyGetter(ref dynamicdgram, decoder), ref dynamicdgram, FilterHelper.FLXPDUSubRule));
                        pdu.AddChild(vdynamicpdu);
                        foreach (var signal in bridge.GetSignalsForDynamicPDU(ref d, i, (byte)dynamicindex))
                        {
                            vdynamicpdu.AddChild(new Composite(new SignalValueSupport(signal)));
                        }
                   }
                }
                nodes.Add(pdu);
            }


            return new CompositumValueSupportWrapper(nodes);
        }
    }
}
