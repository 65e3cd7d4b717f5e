/*
 * Groups decoding constants: a message type enum with explicit values zero to three, identifier
 * kinds, signal kinds and a signed-signal marker.
 */
using System.Text;

namespace torneTec.BusNavigator.MonitoringControl.Decoder
{
    public static class CANMMConstants
    {
        public enum CANMMMessageType
        {
            Intel_Standard = 0,
            Motorola_Forward_MSB = 1,
            Motrola_Forward_LSB = 2,
            Motorola_Backward = 3
        }
        public const byte StandardID = 0;
        public const byte ExtendedID = 1;

        /// <summary>
        /// Signal kinds reuse values zero and one from the identifier kinds above, so the two sets
        /// must not be compared with each other.
        /// </summary>
        public const byte StandardSignal = 0x00;
        public const byte ModeManagerSignal = 0x01;
        public const byte ModeDependentSignal = 0x02;

        public const int SignedSignal = 1;

    }
}
