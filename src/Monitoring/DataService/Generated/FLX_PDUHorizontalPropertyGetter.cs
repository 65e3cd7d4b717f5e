/*
 * Gives row-wise access to one FlexRay PDU datagram by Property, returning each value boxed as an
 * object. Only Type and RawBytes are read straight from datagram fields. The other twenty-five
 * properties, including Id, Direction, DataLengthCode and all the timestamps, are computed by the
 * decoder from the datagram. The datagram and the decoder are fixed when the getter is
 * constructed.
 */
using System;

using torneTec.BusNavigator.Monitoring.DataService.Data;

namespace torneTec.BusNavigator.Monitoring.DataService.Generated
{
    public class FLX_PDUHorizontalPropertyGetter : IHorizontalPropertyGetter
    {
        /// <summary>
        /// Every GetValue call reads this field, as it was assigned in the constructor.
        /// </summary>
        private FLX_PDUDatagram data;
        private IFLX_PDUDatagramDecoder decoder;

        public FLX_PDUHorizontalPropertyGetter(ref FLX_PDUDatagram data, IFLX_PDUDatagramDecoder decoder)
        {
            this.decoder = decoder;
            this.data = data;
        }

        public object GetValue(Property p)
        {
            switch (p)
            {
                case Property.Type: return data.type;
                case Property.RawBytes: return data.rawBytes;
                // The datagram field is passed by reference to every decoder call.
                case Property.Identifier: return decoder.GetIdentifier(ref data);
                case Property.Name: return decoder.GetName(ref data);
                case Property.DataLengthCode: return decoder.GetDataLengthCode(ref data);
                case Property.Color: return decoder.GetColor(ref data);
                case Property.IconName: return decoder.GetIconName(ref data);
                case Property.Date: return decoder.GetDate(ref data);
                case Property.Time: return decoder.GetTime(ref data);
                case Property.Id: return decoder.GetId(ref data);
                case Property.ClusterID: return decoder.GetClusterID(ref data);
                // Direction comes from the decoder here, whereas the CAN and FlexRay getters read
                // it from a datagram field.
                case Property.Direction: return decoder.GetDirection(ref data);
                case Property.OnlineTimestamp: return decoder.GetOnlineTimestamp(ref data);
                case Property.ApplicationTimestamp: return decoder.GetApplicationTimestamp(ref data);
                case Property.Deltatime: return decoder.GetDeltatime(ref data);
                case Property.Channel: return decoder.GetChannel(ref data);
                case Property.PayloadPreambleBit: return decoder.GetPayloadPreambleBit(ref data);
                case Property.NullFrameBit: return decoder.GetNullFrameBit(ref data);
                case Property.SyncBit: return decoder.GetSyncBit(ref data);
                case Property.StartUpBit: return decoder.GetStartUpBit(ref data);
                case Property.CrcHeader: return decoder.GetCrcHeader(ref data);
                case Property.CycleCount: return decoder.GetCycleCount(ref data);
                case Property.MessageStatusSupported: return decoder.GetMessageStatusSupported(ref data);
                case Property.MessageStatus: return decoder.GetMessageStatus(ref data);
                case Property.ClusterName: return decoder.GetClusterName(ref data);
                case Property.MonitorTimestamp: return decoder.GetMonitorTimestamp(ref data);
                case Property.MeasurementTimestamp: return decoder.GetMeasurementTimestamp(ref data);
                // Any other property, such as CAN-only ones like BusStatus, returns null, the same
                // result a decoder call might give.
                default: return null;
            }
        }
    }
}
