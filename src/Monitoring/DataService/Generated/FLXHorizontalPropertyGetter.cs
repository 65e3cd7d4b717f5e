/*
 * Exposes a single FLXDatagram's values by Property key as objects. The switch splits them into
 * two groups: stored fields such as id, cluster, timestamps and flag bits are returned directly
 * from the held datagram, while name, type, identifier, colour, cluster name, icon, monitor and
 * measurement timestamps, date and time are computed on each call by the decoder, which receives
 * the held datagram by ref. Value-typed results come back boxed.
 */
namespace torneTec.BusNavigator.Monitoring.DataService.Generated
{
    using torneTec.BusNavigator.Monitoring.DataService.Data;
    using System;

    public class FLXHorizontalPropertyGetter : IHorizontalPropertyGetter
    {
        private FLXDatagram data;
        private IFLXDatagramDecoder decoder;

        /// <summary>
        /// The decoder is assigned before data; the two assignments are independent, so their order
        /// has no effect.
        /// </summary>
        public FLXHorizontalPropertyGetter(ref FLXDatagram data, IFLXDatagramDecoder decoder)
        {
            this.decoder = decoder;
            this.data = data;
        }

        /// <summary>
        /// Returns null for any Property this switch doesn't list, so a caller can't tell an
        /// unsupported key from a field whose value is null.
        /// </summary>
        public object GetValue(Property p)
        {
            switch (p)
            {
                case Property.Id:
                    return data.id;
                case Property.ClusterID:
                    return data.clusterID;
                case Property.DataLengthCode:
                    return data.dataLengthCode;
                case Property.Direction:
                    return data.direction;
                case Property.OnlineTimestamp:
                    return data.onlineTimestamp;
                case Property.ApplicationTimestamp:
                    return data.applicationTimestamp;
                case Property.Deltatime:
                    return data.deltatime;
                case Property.RawBytes:
                    return data.rawBytes;
                case Property.Channel:
                    return data.channel;
                case Property.PayloadPreambleBit:
                    return data.payloadPreambleBit;
                case Property.NullFrameBit:
                    return data.nullFrameBit;
                case Property.SyncBit:
                    return data.syncBit;
                case Property.StartUpBit:
                    return data.startUpBit;
                case Property.CrcHeader:
                    return data.crcHeader;
                case Property.CycleCount:
                    return data.cycleCount;
                case Property.MessageStatusSupported:
                    return data.messageStatusSupported;
                case Property.MessageStatus:
                    return data.messageStatus;
                // From this case on, the value is not stored in the datagram; each call repeats
                // the decoder's work.
                case Property.Name:
                    return decoder.GetName(ref data);
                case Property.Type:
                    return decoder.GetType(ref data);
                case Property.Identifier:
                    return decoder.GetIdentifier(ref data);
                case Property.Color:
                    return decoder.GetColor(ref data);
                case Property.ClusterName:
                    return decoder.GetClusterName(ref data);
                case Property.IconName:
                    return decoder.GetIconName(ref data);
                case Property.MonitorTimestamp:
                    return decoder.GetMonitorTimestamp(ref data);
                case Property.MeasurementTimestamp:
                    return decoder.GetMeasurementTimestamp(ref data);
                case Property.Date:
                    return decoder.GetDate(ref data);
                case Property.Time:
                    return decoder.GetTime(ref data);
                default:
                    return null;
            }
        }
    }
}
