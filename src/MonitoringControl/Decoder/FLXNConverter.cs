/*
 * Turns one FlexRay frame into the list of PDU datagrams it carries by querying the bridge. Plain
 * PDUs come first. Each mux PDU follows, along with its static PDU when the bridge reports one and
 * its current dynamic PDU when one is selected. Calls that build datagrams take a Reference
 * wrapping d, while the query calls take d by ref.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using torneTec.BusNavigator.Monitoring.DataService.Data;
using torneTec.BusNavigator.Monitoring.DataService.Submarine;
using torneTec.BusNavigator.Monitoring.DataService.Common;
namespace torneTec.BusNavigator.MonitoringControl.Decoder
{
    public struct FLXNConverter<Bridge> : INConverter<FLXDatagram, FLX_PDUDatagram> where Bridge:IFLX_PDUBridge
    {
        private readonly Bridge bridge;

        public FLXNConverter(Bridge bridge)
        {
            this.bridge = bridge;
        }
        public static void GetPDURawBytesFromFrame(string key, byte[] framePayload, PDUType type, int pduIndex, out byte[] pduRawBytes)
        {
            pduRawBytes = null;
        }

        public IEnumerable<FLX_PDUDatagram> Convert(ref FLXDatagram d)
        {
            var list = new List<FLX_PDUDatagram>();
            var framecopy = new Reference<FLXDatagram>(d);
            foreach (var pdu in bridge.GetPDUs(framecopy))
                list.Add(pdu);

            // Counts mux PDUs in the order the bridge yields them, so the first has index 0.
            byte muxPDUIndex = 0;
            foreach (var muxpdu in bridge.GetMuxPDUs(framecopy))
            {
                list.Add(muxpdu);

                if (bridge.HasStaticPDUForMuxPDU(ref d, muxPDUIndex))
                    list.Add(bridge.GetStaticPDUForMuxPDU(framecopy, muxPDUIndex));

                if (bridge.GetDynamicPDUCountForMuxPDU(ref d, muxPDUIndex) > 0)
                {
                    var ind = bridge.GetDynamicPDUIndexFromFrame(ref d, muxPDUIndex);
                    // A negative index means no dynamic PDU is selected for this mux PDU, so none
                    // is added.
                    if (ind >= 0)
                        list.Add(bridge.GetDynamicPDUForMuxPDU(framecopy, muxPDUIndex, (byte)ind));
                }

                muxPDUIndex++;
            }

            // The list is filled eagerly, so every bridge call has run before Convert returns.
            return list;
        }
    }
}
