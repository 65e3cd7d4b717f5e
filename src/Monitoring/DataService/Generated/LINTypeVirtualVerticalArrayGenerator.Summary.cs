using torneTec.BusNavigator.Monitoring.DataService.Data;
// This is generated code. Do not modify directly

namespace torneTec.BusNavigator.Monitoring.DataService.Generated
{
    /// <summary>
    /// Derives the LIN type of each datagram through the decoder.
    /// </summary>
    public partial class LINTypeVirtualVerticalArrayGenerator<Decoder> : IArrayGenerator where Decoder : ILINDatagramDecoder
    {
    }
}
