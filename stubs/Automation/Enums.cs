// Stands in for the host's automation enums (torneTec.BusNavigator.Automation): bus kind, direction, message type, LIN frame kind.
namespace torneTec.BusNavigator.Automation
{
    /// <summary>Kind of bus a cluster of the configuration belongs to.</summary>
    public enum BusType
    {
        CAN,
        LIN,
        FLEXRAY
    }

    /// <summary>Direction of a message as seen from the controller.</summary>
    public enum Direction
    {
        NotInit,
        RX,
        TX,
        TX_TRIGGER
    }

    /// <summary>Configured type of a message; Default when the configuration names none.</summary>
    public enum MessageType
    {
        Default,
        Unkown,
        Dynamic
    }

    /// <summary>Configured kind of a LIN frame (mapped by name to the data model's LINType).</summary>
    public enum LINFrameType
    {
        Unconditional,
        EventTriggered,
        Sporadic,
        Diagnostic
    }
}
