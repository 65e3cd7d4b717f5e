// Stands in for the host's automation interfaces (torneTec.BusNavigator.Automation.Internal) of configured messages, controllers and signals.
using System.Collections.Generic;

namespace torneTec.BusNavigator.Automation.Internal
{
    /// <summary>A configured message (CAN or LIN frame) of a communication matrix.</summary>
    public interface IBnMessage
    {
        string Name { get; }

        MessageType MessageType { get; }

        IBnPhysicalSignals PhysicalSignals { get; }
    }

    /// <summary>A configured LIN frame.</summary>
    public interface IBnLINMessage : IBnMessage
    {
        LINFrameType FrameType { get; }
    }

    /// <summary>A controller of a cluster.</summary>
    public interface IBnController
    {
        string Name { get; }
    }

    /// <summary>The signals of a message, addressed by index.</summary>
    public interface IBnPhysicalSignals
    {
        int Count { get; }

        IBnPhysicalSignal Item(int index);
    }

    /// <summary>Layout and scaling every configured signal has.</summary>
    public interface IBnPhysicalSignal
    {
        string Name { get; }

        string Unit { get; }

        int SignalStartBit { get; }

        int Length { get; }

        double Offset { get; }
    }

    /// <summary>CAN part of a signal: byte layout (CANMMConstants), multiplexing and coding.</summary>
    public interface IBnCANPhysicalSignal
    {
        int ByteLayout { get; }

        bool IsModeManager { get; }

        /// <summary>0 standard, 1 mode manager (multiplexor), 2 mode dependent.</summary>
        int Type { get; }

        int ModeIndex { get; }

        torneTec.BusCodingLib.BusCoding.BusCodingDataType DataType { get; }

        double Factor { get; }

        IList<IBnPhysicalSignalVNPair> ValueNamePairs { get; }
    }

    /// <summary>LIN part of a signal: scaling and value names.</summary>
    public interface IBnLINPhysicalSignal
    {
        double Factor { get; }

        IList<IBnCompuScale> CompuScales { get; }

        IList<IBnPhysicalSignalVNPair> ValueNamePairs { get; }
    }

    /// <summary>A raw value with its name.</summary>
    public interface IBnPhysicalSignalVNPair
    {
        long Value { get; }

        /// <summary>Lowest raw value the name stands for (a pair names one value, so this is Value).</summary>
        long LowerLimit { get; }

        string Name { get; }
    }

    /// <summary>A linear scale for a closed range of raw values (LIN physical encoding).</summary>
    public interface IBnCompuScale
    {
        double LowerLimit { get; }

        double UpperLimit { get; }

        double Scale { get; }

        double Offset { get; }

        string Unit { get; }
    }
}
