/*
 * Builds one flat list of signal getters for a single FlexRay frame datagram by asking the bridge
 * for every PDU it carries. Regular PDUs are added first, then, for each multiplexed PDU, its own
 * signals, its static part if present, and the dynamic part that the frame selects. Each group is
 * wrapped in a SignalsValueSupport whose getters are appended in that order, so positions in the
 * list follow the frame's PDU layout. Callers then read the list by position through Count and
 * GetValueInformation, and no entry has nested values.
 */
using System.Collections.Generic;
using torneTec.BusNavigator.Monitoring.DataService.Data;

namespace torneTec.BusNavigator.Monitoring.DataService.Submarine.FramesOnlyView
{
    public class FrameSignalsSupport : IValueSupport
    {
        private readonly List<IHorizontalPropertyGetter> signals;
        public FrameSignalsSupport(ref FLXDatagram d, IFLX_PDUBridge bridge)
        {
            // Lambdas cannot capture a ref parameter, so the closures below capture this local
            // variable instead of d.
            var datagram = d;
            signals = new List<IHorizontalPropertyGetter>();
            {
                int regularPDUCount = bridge.GetPDUCount(ref d);
                for (byte index = 0; index < regularPDUCount; ++index)
                {
                    signals.AddRange(new SignalsValueSupport(() => bridge.GetSignalsForPDU(ref datagram, index), () => bridge.GetSignalCountForPDU(ref datagram, index)));
                }
                // Multiplexed PDUs are appended after all regular PDUs, so their signals start at
                // index equal to the regular signal total.
                int muxPDUCount = bridge.GetMuxPDUCount(ref d);
                for (byte index = 0; index < muxPDUCount; ++index)
                {
                    signals.AddRange(new SignalsValueSupport(() => bridge.GetSignalsForMuxPDU(ref datagram, index), () => bridge.GetSignalCountForMuxPDU(ref datagram, index)));
                    if (bridge.HasStaticPDUForMuxPDU(ref d, index))
                        signals.AddRange(new SignalsValueSupport(() => bridge.GetSignalsForStaticPDU(ref datagram, index), () => bridge.GetSignalCountForStaticPDU(ref datagram, index)));
                    if (bridge.GetDynamicPDUCountForMuxPDU(ref d, index) > 0)
                    {
                        // The frame itself decides which dynamic PDU is active; a negative result
                        // means none is, and that mux PDU then contributes no dynamic signals.
                        var dynIndex = bridge.GetDynamicPDUIndexFromFrame(ref d, index);
                        if (dynIndex < 0)
                            continue;
                        signals.AddRange(new SignalsValueSupport(() => bridge.GetSignalsForDynamicPDU(ref datagram, index, (byte)dynIndex), () => bridge.GetSignalCountForDynamicPDU(ref datagram, index, (byte)dynIndex)));
                    }
                }
            }
        }

        public int Count
        {
            get
            {
                return signals.Count;
            }
        }
        /// <summary>
        /// Valid indices run from 0 to Count minus 1; anything else makes the list indexer throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public IHorizontalPropertyGetter GetValueInformation(int index)
        {
            return signals[index];
        }

        /// <summary>
        /// Always null, because every signal is already a flat entry in the list.
        /// </summary>
        public IValueSupport GetNestedValueSupport(int index)
        {
            return null;
        }
    }
}
