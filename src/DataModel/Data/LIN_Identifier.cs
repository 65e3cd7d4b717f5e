/*
 * Value key for a LIN message made of three byte-sized or enum fields. Equality and hashing use
 * all three fields. Ordering compares identifier, then controller, then direction, so the same
 * identifier on several controllers sorts as one group.
 */
using System;

namespace torneTec.BusNavigator.Monitoring.DataService.Data
{
    /// <summary>
    /// Identifies a LIN message: frame identifier, controller and direction. Ordered by frame
    /// identifier first.
    /// </summary>
    public struct LIN_Identifier : IEquatable<LIN_Identifier>, IComparable<LIN_Identifier>, IComparable
    {
        public Direction direction;
        public byte id;
        public byte controllerID;

        public LIN_Identifier(Direction direction, byte id, byte controllerID)
        {
            this.direction = direction;
            this.id = id;
            this.controllerID = controllerID;
        }

        public bool Equals(LIN_Identifier other)
        {
            return id == other.id && controllerID == other.controllerID && direction == other.direction;
        }

        public override bool Equals(object obj)
        {
            return obj is LIN_Identifier && Equals((LIN_Identifier)obj);
        }

        public override int GetHashCode()
        {
            // Each field gets its own bits: id in 0–7, controller in 8–15, direction from 16. For
            // example, id 0x3a, controller 1, RX (1) gives 0x1013a, so distinct identifiers do not
            // collide.
            return id | (controllerID << 8) | ((int)direction << 16);
        }

        public int CompareTo(LIN_Identifier other)
        {
            int result = id.CompareTo(other.id);
            if (result == 0)
                result = controllerID.CompareTo(other.controllerID);
            // Direction compares by enum value, so with equal id and controller the order is
            // NotInit, RX, TX, TX_TRIGGER.
            if (result == 0)
                result = direction.CompareTo(other.direction);
            return result;
        }

        public int CompareTo(object obj)
        {
            return CompareTo((LIN_Identifier)obj);
        }

        /// <summary>
        /// Hex identifier as in the ID column, then direction and controller, e.g. "0x03a RX 1".
        /// </summary>
        public override string ToString()
        {
            // The x3 format pads the identifier to at least three hex digits, so id 5 prints as
            // "0x005".
            return String.Format("0x{0:x3} {1} {2}", id, direction, controllerID);
        }
    }
}
