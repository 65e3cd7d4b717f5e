// Stands in for the host's bus configuration document (torneTec.BusNavigator.BusConfigurationDocument): clusters, controllers, communication matrices, messages, frames, PDUs and signals read from an XML file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml.Serialization;
using torneTec.BusCodingLib;
using torneTec.BusCodingLib.FlexRay;
using torneTec.BusNavigator.Automation;
using torneTec.BusNavigator.Automation.Internal;

namespace torneTec.BusNavigator.BusConfigurationDocument
{
    /// <summary>The part of the document the monitoring reaches through its configuration node.</summary>
    public interface IBusConfigurationInternal
    {
        /// <summary>Decoding of the document's (first) FlexRay cluster; null when it has none.</summary>
        IFlxDecoding FlexRayDecoding { get; }
    }

    /// <summary>A node of the document; knows the node it belongs to.</summary>
    public abstract class ConfigurationNode
    {
        [XmlIgnore]
        public ConfigurationNode Parent { get; internal set; }

        internal abstract IEnumerable<ConfigurationNode> Children { get; }

        internal void Link()
        {
            foreach (var child in this.Children)
            {
                if (child != null)
                {
                    child.Parent = this;
                    child.Link();
                }
            }
        }

        /// <summary>Reads a number written decimal or as 0x hex.</summary>
        internal static long ParseNumber(string text)
        {
            text = (text ?? string.Empty).Trim();
            if (text.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
            {
                return long.Parse(text.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            }

            return long.Parse(text, NumberStyles.Integer, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>The document: the clusters of a bus configuration.</summary>
    [XmlRoot("BusConfiguration")]
    public class BusConfiguration : ConfigurationNode, IBusConfigurationInternal
    {
        private IFlxDecoding flexRayDecoding;

        public BusConfiguration()
        {
            this.Clusters = new List<Cluster>();
        }

        [XmlAttribute("name")]
        public string Name { get; set; }

        [XmlElement("Cluster")]
        public List<Cluster> Clusters { get; set; }

        public IFlxDecoding FlexRayDecoding
        {
            get
            {
                if (this.flexRayDecoding == null)
                {
                    var cluster = this.Clusters.Find(c => c.Bus == BusType.FLEXRAY);
                    if (cluster != null)
                    {
                        this.flexRayDecoding = new FlexRayDecoding(cluster);
                    }
                }

                return this.flexRayDecoding;
            }
        }

        internal override IEnumerable<ConfigurationNode> Children
        {
            get { return this.Clusters; }
        }

        /// <summary>Reads a document from an XML file.</summary>
        public static BusConfiguration Load(string path)
        {
            using (var stream = File.OpenRead(path))
            {
                var document = (BusConfiguration)new XmlSerializer(typeof(BusConfiguration)).Deserialize(stream);
                document.Link();
                return document;
            }
        }
    }

    /// <summary>A bus with its controllers and its active communication matrix.</summary>
    public class Cluster : ConfigurationNode
    {
        public Cluster()
        {
            this.Controllers = new List<Controller>();
        }

        [XmlAttribute("name")]
        public string Name { get; set; }

        [XmlAttribute("bus")]
        public BusType Bus { get; set; }

        [XmlElement("Controller")]
        public List<Controller> Controllers { get; set; }

        /// <summary>The active communication matrix.</summary>
        [XmlElement("CommMatrix")]
        public CommMatrix CommMatrix { get; set; }

        internal override IEnumerable<ConfigurationNode> Children
        {
            get
            {
                foreach (var controller in this.Controllers)
                {
                    yield return controller;
                }

                yield return this.CommMatrix;
            }
        }
    }

    /// <summary>A controller; datagrams name it by its id.</summary>
    public class Controller : ConfigurationNode, IBnController
    {
        [XmlAttribute("id")]
        public uint Id { get; set; }

        [XmlAttribute("name")]
        public string Name { get; set; }

        internal override IEnumerable<ConfigurationNode> Children
        {
            get { yield break; }
        }
    }

    /// <summary>A communication matrix: the CAN messages, LIN frames or FlexRay frames of a cluster.</summary>
    public class CommMatrix : ConfigurationNode
    {
        public CommMatrix()
        {
            this.CanMessages = new List<CanMessage>();
            this.LinMessages = new List<LinMessage>();
            this.Frames = new List<FlexRayFrame>();
        }

        [XmlAttribute("id")]
        public int Id { get; set; }

        [XmlAttribute("name")]
        public string Name { get; set; }

        [XmlElement("CanMessage")]
        public List<CanMessage> CanMessages { get; set; }

        [XmlElement("LinMessage")]
        public List<LinMessage> LinMessages { get; set; }

        [XmlElement("Frame")]
        public List<FlexRayFrame> Frames { get; set; }

        internal override IEnumerable<ConfigurationNode> Children
        {
            get
            {
                foreach (var message in this.CanMessages)
                {
                    yield return message;
                }

                foreach (var message in this.LinMessages)
                {
                    yield return message;
                }

                foreach (var frame in this.Frames)
                {
                    yield return frame;
                }
            }
        }
    }

    /// <summary>A CAN or LIN message with its signals.</summary>
    public abstract class Message : ConfigurationNode, IBnMessage, IBnPhysicalSignals
    {
        protected Message()
        {
            this.Signals = new List<PhysicalSignal>();
            this.IdText = "0";
        }

        /// <summary>The identifier, decimal or 0x hex.</summary>
        [XmlAttribute("id")]
        public string IdText { get; set; }

        [XmlIgnore]
        public uint Id
        {
            get { return (uint)ParseNumber(this.IdText); }
        }

        [XmlAttribute("name")]
        public string Name { get; set; }

        [XmlAttribute("type")]
        public MessageType MessageType { get; set; }

        [XmlElement("Signal")]
        public List<PhysicalSignal> Signals { get; set; }

        IBnPhysicalSignals IBnMessage.PhysicalSignals
        {
            get { return this; }
        }

        int IBnPhysicalSignals.Count
        {
            get { return this.Signals.Count; }
        }

        IBnPhysicalSignal IBnPhysicalSignals.Item(int index)
        {
            return this.Signals[index];
        }

        internal override IEnumerable<ConfigurationNode> Children
        {
            get { return this.Signals; }
        }
    }

    public class CanMessage : Message
    {
        /// <summary>True for a 29 bit identifier.</summary>
        [XmlAttribute("extended")]
        public bool Extended { get; set; }
    }

    public class LinMessage : Message, IBnLINMessage
    {
        [XmlAttribute("frameType")]
        public LINFrameType FrameType { get; set; }
    }

    /// <summary>Byte layout of a signal; the values are those of CANMMConstants.CANMMMessageType.</summary>
    public enum SignalLayout
    {
        Intel = 0,
        MotorolaForwardMsb = 1,
        MotorolaForwardLsb = 2,
        MotorolaBackward = 3
    }

    /// <summary>
    /// A signal: start bit and length in the payload, byte layout, signedness, factor and offset,
    /// value names, LIN compu scales, CAN multiplexor or mode (valid only while the multiplexor holds that value).
    /// </summary>
    public class PhysicalSignal : ConfigurationNode, IBnPhysicalSignal, IBnCANPhysicalSignal, IBnLINPhysicalSignal
    {
        public PhysicalSignal()
        {
            this.Factor = 1;
            this.Unit = string.Empty;
            this.ValueNames = new List<ValueName>();
            this.CompuScales = new List<CompuScale>();
        }

        [XmlAttribute("name")]
        public string Name { get; set; }

        [XmlAttribute("unit")]
        public string Unit { get; set; }

        [XmlAttribute("startBit")]
        public int StartBit { get; set; }

        [XmlAttribute("length")]
        public int Length { get; set; }

        [XmlAttribute("layout")]
        public SignalLayout Layout { get; set; }

        [XmlAttribute("signed")]
        public bool Signed { get; set; }

        [XmlAttribute("factor")]
        public double Factor { get; set; }

        [XmlAttribute("offset")]
        public double Offset { get; set; }

        [XmlAttribute("multiplexor")]
        public bool Multiplexor { get; set; }

        /// <summary>The multiplexor value under which the signal is sent (only when ModeSpecified).</summary>
        [XmlAttribute("mode")]
        public int Mode { get; set; }

        [XmlIgnore]
        public bool ModeSpecified { get; set; }

        [XmlElement("ValueName")]
        public List<ValueName> ValueNames { get; set; }

        [XmlElement("CompuScale")]
        public List<CompuScale> CompuScales { get; set; }

        int IBnPhysicalSignal.SignalStartBit
        {
            get { return this.StartBit; }
        }

        int IBnCANPhysicalSignal.ByteLayout
        {
            get { return (int)this.Layout; }
        }

        bool IBnCANPhysicalSignal.IsModeManager
        {
            get { return this.Multiplexor; }
        }

        int IBnCANPhysicalSignal.Type
        {
            get { return this.Multiplexor ? 1 : this.ModeSpecified ? 2 : 0; }
        }

        int IBnCANPhysicalSignal.ModeIndex
        {
            get { return this.Mode; }
        }

        BusCoding.BusCodingDataType IBnCANPhysicalSignal.DataType
        {
            get { return this.Signed ? BusCoding.BusCodingDataType.Int64 : BusCoding.BusCodingDataType.UInt64; }
        }

        IList<IBnPhysicalSignalVNPair> IBnCANPhysicalSignal.ValueNamePairs
        {
            get { return this.ValueNames.ConvertAll(v => (IBnPhysicalSignalVNPair)v); }
        }

        IList<IBnCompuScale> IBnLINPhysicalSignal.CompuScales
        {
            get { return this.CompuScales.ConvertAll(c => (IBnCompuScale)c); }
        }

        IList<IBnPhysicalSignalVNPair> IBnLINPhysicalSignal.ValueNamePairs
        {
            get { return this.ValueNames.ConvertAll(v => (IBnPhysicalSignalVNPair)v); }
        }

        internal override IEnumerable<ConfigurationNode> Children
        {
            get { yield break; }
        }
    }

    /// <summary>A name for one raw value.</summary>
    public class ValueName : IBnPhysicalSignalVNPair
    {
        [XmlAttribute("value")]
        public long Value { get; set; }

        [XmlAttribute("name")]
        public string Name { get; set; }

        long IBnPhysicalSignalVNPair.LowerLimit
        {
            get { return this.Value; }
        }
    }

    /// <summary>Raw values lower..upper (both included) convert to raw * scale + offset.</summary>
    public class CompuScale : IBnCompuScale
    {
        public CompuScale()
        {
            this.Scale = 1;
            this.Unit = string.Empty;
        }

        [XmlAttribute("lower")]
        public double LowerLimit { get; set; }

        [XmlAttribute("upper")]
        public double UpperLimit { get; set; }

        [XmlAttribute("scale")]
        public double Scale { get; set; }

        [XmlAttribute("offset")]
        public double Offset { get; set; }

        [XmlAttribute("unit")]
        public string Unit { get; set; }
    }

    /// <summary>FlexRay channels a frame is sent on.</summary>
    public enum FlexRayChannels
    {
        A,
        B,
        AB
    }

    /// <summary>
    /// A FlexRay frame: slot, channel, segment, timing (cycles where cycle % repetition ==
    /// baseCycle, or the one cycle cycleCounter) and the PDUs it carries.
    /// </summary>
    public class FlexRayFrame : ConfigurationNode
    {
        public FlexRayFrame()
        {
            this.Repetition = 1;
            this.Channel = FlexRayChannels.A;
            this.Pdus = new List<Pdu>();
            this.MuxPdus = new List<MuxPdu>();
        }

        [XmlAttribute("name")]
        public string Name { get; set; }

        [XmlAttribute("slot")]
        public int Slot { get; set; }

        [XmlAttribute("channel")]
        public FlexRayChannels Channel { get; set; }

        /// <summary>True for a frame of the dynamic segment.</summary>
        [XmlAttribute("dynamic")]
        public bool Dynamic { get; set; }

        [XmlAttribute("baseCycle")]
        public int BaseCycle { get; set; }

        [XmlAttribute("repetition")]
        public int Repetition { get; set; }

        [XmlAttribute("cycleCounter")]
        public int CycleCounter { get; set; }

        [XmlIgnore]
        public bool CycleCounterSpecified { get; set; }

        /// <summary>PDUs placed directly in the frame.</summary>
        [XmlElement("Pdu")]
        public List<Pdu> Pdus { get; set; }

        /// <summary>Multiplexed PDUs.</summary>
        [XmlElement("MuxPdu")]
        public List<MuxPdu> MuxPdus { get; set; }

        internal override IEnumerable<ConfigurationNode> Children
        {
            get
            {
                foreach (var pdu in this.Pdus)
                {
                    yield return pdu;
                }

                foreach (var pdu in this.MuxPdus)
                {
                    yield return pdu;
                }
            }
        }
    }

    /// <summary>A PDU: byte offset (in the frame, or in the multiplexed PDU for its parts), byte length, signals.</summary>
    public class Pdu : ConfigurationNode
    {
        public Pdu()
        {
            this.Signals = new List<PhysicalSignal>();
        }

        [XmlAttribute("name")]
        public string Name { get; set; }

        [XmlAttribute("offset")]
        public int Offset { get; set; }

        [XmlAttribute("length")]
        public int Length { get; set; }

        [XmlElement("Signal")]
        public List<PhysicalSignal> Signals { get; set; }

        internal override IEnumerable<ConfigurationNode> Children
        {
            get { return this.Signals; }
        }
    }

    /// <summary>
    /// A multiplexed PDU: the selector signal chooses which dynamic part the dynamic segment holds;
    /// the static part is always there.
    /// </summary>
    public class MuxPdu : Pdu
    {
        public MuxPdu()
        {
            this.DynamicParts = new List<DynamicPart>();
        }

        [XmlElement("Selector")]
        public PhysicalSignal Selector { get; set; }

        [XmlElement("StaticPart")]
        public Pdu StaticPart { get; set; }

        [XmlElement("DynamicPart")]
        public List<DynamicPart> DynamicParts { get; set; }

        internal override IEnumerable<ConfigurationNode> Children
        {
            get
            {
                foreach (var signal in this.Signals)
                {
                    yield return signal;
                }

                yield return this.Selector;
                yield return this.StaticPart;

                foreach (var part in this.DynamicParts)
                {
                    yield return part;
                }
            }
        }
    }

    /// <summary>One choice of a multiplexed PDU's dynamic segment, sent while the selector holds its code.</summary>
    public class DynamicPart : Pdu
    {
        [XmlAttribute("code")]
        public long Code { get; set; }
    }
}
