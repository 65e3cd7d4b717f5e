using System.Collections.Generic;
using torneTec.BusNavigator.Monitoring.DataService.Data;

namespace torneTec.BusNavigator.Monitoring.DataService.Submarine.Flexray
{
    /// <summary>
    /// Exposes the decoded signals of one FlexRay PDU as flat values; the signal list is filled
    /// once, in the constructor, and not refreshed afterwards.
    /// </summary>
    public class PDUSignalsSupport : IValueSupport
    {
        private readonly List<IHorizontalPropertyGetter> signals;

        /// <summary>
        /// Initializes a new instance of the <see cref="PDUSignalsSupport"/> class.
        /// </summary>
        /// <param name="pdu">Datagram of wich signals should return.</param>
        /// <param name="bridge"></param>
        public PDUSignalsSupport(FLX_PDUDatagram pdu, IFLX_PDUBridge bridge)
        {
            signals = new List<IHorizontalPropertyGetter>();
            // Only Static, Mux, Dynamic and MuxStatic PDUs get signals; any other
            // type leaves the list empty, so Count is 0.
            if (pdu.type == PDUType.Static)
            {
                // The lambdas capture the pdu parameter, so the bridge reads the source by ref
                // from this instance and not from the caller's buffer slot.
                signals.AddRange(new SignalsValueSupport(() => bridge.GetSignalsForPDU(ref pdu.source.value, pdu.pduIndex),
                    () => bridge.GetSignalCountForPDU(ref pdu.source.value, pdu.pduIndex)));
            }
            else if (pdu.type == PDUType.Mux)
            {
                signals.AddRange(new SignalsValueSupport(() => bridge.GetSignalsForMuxPDU(ref pdu.source.value, pdu.pduIndex),
                    () => bridge.GetSignalCountForMuxPDU(ref pdu.source.value, pdu.pduIndex)));
            }
            else if (pdu.type == PDUType.Dynamic)
            {
                // Dynamic PDUs also need the sub-PDU index; the other types are addressed by the
                // PDU index alone.
                signals.AddRange(new SignalsValueSupport(() => bridge.GetSignalsForDynamicPDU(ref pdu.source.value, pdu.pduIndex, pdu.subPDUIndex),
                    () => bridge.GetSignalCountForDynamicPDU(ref pdu.source.value, pdu.pduIndex, pdu.subPDUIndex)));
            }
            else if (pdu.type == PDUType.MuxStatic)
            {
                signals.AddRange(new SignalsValueSupport(() => bridge.GetSignalsForStaticPDU(ref pdu.source.value, pdu.pduIndex),
                    () => bridge.GetSignalCountForStaticPDU(ref pdu.source.value, pdu.pduIndex)));
            }
        }

        /// <summary>
        /// Gets total amount of signals of this PDU.
        /// </summary>
        public int Count
        {
            get { return signals.Count; }
        }

        /// <summary>
        /// Gets the signal at the given index.
        /// </summary>
        /// <returns>Returns the property getter of the signal at the given index.</returns>
        public IHorizontalPropertyGetter GetValueInformation(int index)
        {
            // Index must be in 0..Count-1; List indexing throws otherwise.
            return signals[index];
        }

        /// <summary>
        /// Signals have no nested values.
        /// </summary>
        /// <returns>Always null.</returns>
        public IValueSupport GetNestedValueSupport(int index)
        {
            // Returns null for every index, so callers must treat null as "no children".
            return null;
        }
    }
}
