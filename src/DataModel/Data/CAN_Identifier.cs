using System;

namespace torneTec.BusNavigator.Monitoring.DataService.Data
{
    /// <summary>
    /// Identifies a CAN message: identifier, its format, controller, direction and frame type (error
    /// and bus status frames carry no identifier of their own). Ordered by identifier first, so the
    /// Identifier column sorts like the ID column.
    /// </summary>
    public struct CAN_Identifier : IEquatable<CAN_Identifier>, IComparable<CAN_Identifier>, IComparable
    {
        public Direction direction;
        public uint id;
        public byte controllerID;
        public IdFormat idFormat;
        public CANFrameType frameType;

        public CAN_Identifier(ref CANDatagram datagram)
            : this(datagram.direction, datagram.id, datagram.controllerID, datagram.idFormat)
        {
            frameType = datagram.frameType;
        }

        public CAN_Identifier(Direction direction, uint id, byte controllerID, IdFormat idFormat)
        {
            this.direction = direction;
            this.id = id;
            this.controllerID = controllerID;
            this.idFormat = idFormat;
            this.frameType = CANFrameType.CAN_DATA;
        }

        public bool Equals(CAN_Identifier other)
        {
            return id == other.id && idFormat == other.idFormat && controllerID == other.controllerID && direction == other.direction && frameType == other.frameType;
        }

        public override bool Equals(object obj)
        {
            return obj is CAN_Identifier && Equals((CAN_Identifier)obj);
        }

        public override int GetHashCode()
        {
            return (int)id ^ ((int)idFormat << 29) ^ (controllerID << 21) ^ ((int)direction << 30) ^ ((int)frameType << 26);
        }

        public int CompareTo(CAN_Identifier other)
        {
            int result = id.CompareTo(other.id);
            if (result == 0)
                result = idFormat.CompareTo(other.idFormat);
            if (result == 0)
                result = controllerID.CompareTo(other.controllerID);
            if (result == 0)
                result = direction.CompareTo(other.direction);
            if (result == 0)
                result = frameType.CompareTo(other.frameType);
            return result;
        }

        public int CompareTo(object obj)
        {
            return CompareTo((CAN_Identifier)obj);
        }

        /// <summary>
        /// Hex identifier as in the ID column, "x" marking the extended format, then direction and
        /// controller, e.g. "0x1a3x RX 1".
        /// </summary>
        public override string ToString()
        {
            return String.Format("0x{0:x3}{1} {2} {3}", id, idFormat == IdFormat.Extended ? "x" : String.Empty, direction, controllerID);
        }
    }
}
