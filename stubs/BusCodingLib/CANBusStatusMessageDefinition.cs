// Stands in for the signal coding library's predefined layout of CAN bus status frames.
namespace torneTec.BusCodingLib
{
    /// <summary>
    /// The layout shared by all CAN status frames: byte 0 the controller state (0 error active,
    /// 1 error warning, 2 error passive, 3 bus off), byte 1 the transmit and byte 2 the receive
    /// error counter.
    /// </summary>
    public static class CANBusStatusMessageDefinition
    {
        public static readonly IBusLPDU CANBusStatusMessage = Create();

        private static IBusLPDU Create()
        {
            var lpdu = new BusLPDU("CAN bus status", 3);

            var state = lpdu.NewSignal("Controller state", string.Empty, 0, 8, false, true, BitCountingType.Intel);
            var texts = state.AddCoding("CAN status text coding", BusCoding.BusCodingDataType.UInt64, 8, string.Empty);
            texts.AddText(0, "Error active");
            texts.AddText(1, "Error warning");
            texts.AddText(2, "Error passive");
            texts.AddText(3, "Bus off");
            lpdu.AddSignal(state);

            var tx = lpdu.NewSignal("Tx error counter", string.Empty, 8, 8, false, true, BitCountingType.Intel);
            tx.AddCoding("CAN status linear coding", BusCoding.BusCodingDataType.UInt64, 8, string.Empty).AddFactorOffset(1, 0, string.Empty);
            lpdu.AddSignal(tx);

            var rx = lpdu.NewSignal("Rx error counter", string.Empty, 16, 8, false, true, BitCountingType.Intel);
            rx.AddCoding("CAN status linear coding", BusCoding.BusCodingDataType.UInt64, 8, string.Empty).AddFactorOffset(1, 0, string.Empty);
            lpdu.AddSignal(rx);

            return lpdu;
        }
    }
}
