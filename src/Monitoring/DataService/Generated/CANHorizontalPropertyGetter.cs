/*
 * Gives row-wise access to one CAN datagram: GetValue takes a Property and returns that property's
 * value as an object. The first ten properties come straight from datagram fields. The rest are
 * computed by the decoder from the same datagram. The property set matches the columns that
 * CANDataService registers, so a row lookup and a column lookup agree.
 */
using torneTec.BusNavigator.Monitoring.DataService.Data;

namespace torneTec.BusNavigator.Monitoring.DataService.Generated
{
    public class CANHorizontalPropertyGetter : IHorizontalPropertyGetter
    {
        /// <summary>
        /// Holds the datagram as assigned in the constructor; every GetValue call reads this field.
        /// </summary>
        private CANDatagram data;
        private ICANDatagramDecoder decoder;

        public CANHorizontalPropertyGetter(ref CANDatagram data, ICANDatagramDecoder decoder)
        {
            this.decoder = decoder;
            this.data = data;
        }

        public object GetValue(Property p)
        {
            // Value-type results are boxed on return, so callers must cast back to the property's
            // own type.
            switch (p)
            {
                case Property.Id: return data.id;
                case Property.IdFormat: return data.idFormat;
                case Property.Direction: return data.direction;
                case Property.BusStatus: return data.busStatus;
                case Property.ControllerID: return data.controllerID;
                case Property.DataLengthCode: return data.dataLengthCode;
                case Property.OnlineTimestamp: return data.onlineTimestamp;
                case Property.ApplicationTimestamp: return data.applicationTimestamp;
                case Property.Deltatime: return data.deltatime;
                case Property.RawBytes: return data.rawBytes;
                // The datagram is passed by reference so the decoder reads the getter's own field.
                case Property.Name: return decoder.GetName(ref data);
                case Property.Identifier: return decoder.GetIdentifier(ref data);
                case Property.ControllerName: return decoder.GetControllerName(ref data);
                case Property.Color: return decoder.GetColor(ref data);
                case Property.DatabaseID: return decoder.GetDatabaseID(ref data);
                case Property.DatabaseName: return decoder.GetDatabaseName(ref data);
                case Property.MonitorTimestamp: return decoder.GetMonitorTimestamp(ref data);
                case Property.MeasurementTimestamp: return decoder.GetMeasurementTimestamp(ref data);
                case Property.BlocksetType: return decoder.GetBlocksetType(ref data);
                case Property.IconName: return decoder.GetIconName(ref data);
                case Property.Date: return decoder.GetDate(ref data);
                case Property.Time: return decoder.GetTime(ref data);
                // Any property not listed, including those that only other bus types support,
                // gives null. This is the same result a decoder could return, so null alone does
                // not show that a property is unsupported.
                default: return null;
            }
        }
    }
}
