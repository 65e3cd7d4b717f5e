/*
 * Describes a tree of displayable nodes and a bridge that splits FlexRay frames into PDUs.
 * IComposite gives each node a property getter and child nodes. IFLX_PDUBridge works at several
 * levels: plain PDUs, multiplexed PDUs, and the static and dynamic PDUs under a multiplexed one,
 * with a count getter and a signal getter at each level. Methods that return PDU datagrams take a
 * Data.Reference to the frame, while count and signal methods take the frame by ref. Indexes are
 * bytes, so they run from 0 to 255.
 */
using System.Collections.Generic;
using torneTec.BusNavigator.Monitoring.DataService.Comparers;
using torneTec.BusNavigator.Monitoring.DataService.Data;

namespace torneTec.BusNavigator.Monitoring.DataService.Submarine
{
    public interface IComposite
    {
        IHorizontalPropertyGetter PropertyGetter { get; }
        IList<IComposite> Children { get; }
        /// <summary>
        /// Lets a caller test for children without reading the Children list.
        /// </summary>
        bool HasChildren { get; }
    }

    public interface IFLX_PDUBridge
    {
        FLX_PDUDatagram[] GetPDUs(Data.Reference<FLXDatagram> d);
        int GetPDUCount(ref FLXDatagram d);
        FLX_PDUDatagram[] GetMuxPDUs(Data.Reference<Data.FLXDatagram> d);
        int GetMuxPDUCount(ref Data.FLXDatagram d);
        Data.Signal[] GetSignalsForPDU(ref FLXDatagram d, byte pduIndex);
        int GetSignalCountForPDU(ref FLXDatagram d, byte pduIndex);
        Data.Signal[] GetSignalsForMuxPDU(ref FLXDatagram d, byte pduIndex);
        int GetSignalCountForMuxPDU(ref FLXDatagram d, byte pduIndex);

        FLX_PDUDatagram GetStaticPDUForMuxPDU(Data.Reference<FLXDatagram> d, byte pduIndex);
        bool HasStaticPDUForMuxPDU(ref FLXDatagram d, byte pduIndex);
        /// <summary>
        /// Addresses a dynamic PDU by two indexes, the multiplexed PDU and then the sub PDU within
        /// it.
        /// </summary>
        FLX_PDUDatagram GetDynamicPDUForMuxPDU(Data.Reference<Data.FLXDatagram> d, byte muxPDUIndex, byte subPDUIndex);
        int GetDynamicPDUCountForMuxPDU(ref Data.FLXDatagram d, byte pduIndex);
        int GetDynamicPDUIndexFromFrame(ref Data.FLXDatagram d, byte pduIndex);

        Data.Signal[] GetSignalsForStaticPDU(ref  FLXDatagram d, byte muxPDUIndex);
        int GetSignalCountForStaticPDU(ref  FLXDatagram d, byte muxPDUIndex);

        Data.Signal[] GetSignalsForDynamicPDU(ref  FLXDatagram d, byte muxPDUIndex, byte dynamicPDUIndex);
        int GetSignalCountForDynamicPDU(ref  FLXDatagram d, byte muxPDUIndex, byte dynamicPDUIndex);
    }
}
