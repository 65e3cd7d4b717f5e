// Stands in for the host's FlexRay decoding of a cluster description (the IFlxDecoding the bus configuration document hands out).
using System;
using System.Collections.Generic;
using System.Globalization;
using torneTec.BusCodingLib;
using torneTec.BusCodingLib.FlexRay;
using torneTec.BusNavigator.Monitoring.DataService.Data;

namespace torneTec.BusNavigator.BusConfigurationDocument
{
    /// <summary>
    /// IFlxDecoding over the frames of one FlexRay cluster of the document. Each PDU definition
    /// gets one IBusLPDU, built when first asked for and then read again for every frame.
    /// </summary>
    internal class FlexRayDecoding : IFlxDecoding
    {
        /// <summary>Number of cycles of the FlexRay schedule.</summary>
        private const int CycleCount = 64;

        private readonly Cluster cluster;

        private readonly Dictionary<string, FlexRayFrame> frames = new Dictionary<string, FlexRayFrame>();

        private readonly Dictionary<Pdu, BusLPDU> lpdus = new Dictionary<Pdu, BusLPDU>();

        internal FlexRayDecoding(Cluster cluster)
        {
            this.cluster = cluster;
            if (cluster.CommMatrix != null)
            {
                foreach (var frame in cluster.CommMatrix.Frames)
                {
                    this.frames[Key(frame)] = frame;
                }
            }
        }

        public string ClusterShortName
        {
            get { return this.cluster.Name; }
        }

        public string GetUniqueAbsSchedTimingID(int slotId, int cycle, bool channelA)
        {
            foreach (var pair in this.frames)
            {
                var frame = pair.Value;
                var timing = Timing(frame);
                var onChannel = frame.Channel == FlexRayChannels.AB || (frame.Channel == FlexRayChannels.A) == channelA;
                if (frame.Slot == slotId && onChannel && timing.CycleRep > 0 && cycle % timing.CycleRep == timing.Basecycle)
                {
                    return pair.Key;
                }
            }

            return null;
        }

        public string GetFrameShortName(string key)
        {
            var frame = this.Frame(key);
            return frame == null ? null : frame.Name;
        }

        public bool GetFrameIsInDynamicSlot(string key)
        {
            var frame = this.Frame(key);
            return frame != null && frame.Dynamic;
        }

        public FlxAbsSchedulingTiming GetAbsSchedulingTiming(string key)
        {
            var frame = this.Frame(key);
            return frame == null ? null : Timing(frame);
        }

        public int GetPDUsInFrameCount(string key, PDUType type)
        {
            var frame = this.Frame(key);
            if (frame == null)
            {
                return 0;
            }

            return type == PDUType.Mux ? frame.MuxPdus.Count : IsPlain(type) ? frame.Pdus.Count : 0;
        }

        public int GetSubPDUsInMuxPDUCount(string key, PDUType type, int muxPDUIndex)
        {
            var mux = this.Mux(key, muxPDUIndex);
            if (mux == null)
            {
                return 0;
            }

            if (type == PDUType.MuxStatic)
            {
                return mux.StaticPart == null ? 0 : 1;
            }

            return type == PDUType.Dynamic ? mux.DynamicParts.Count : 0;
        }

        public int GetPDUSignalCount(string key, PDUType type, int pduIndex, int subPDUIndex)
        {
            var lpdu = this.Lpdu(key, type, pduIndex, subPDUIndex);
            return lpdu == null ? 0 : lpdu.GetAllSignals().Count;
        }

        public void GetPDURawBytes(string key, byte[] framePayload, PDUType type, int pduIndex, int subPDUIndex, out byte[] pduRawBytes)
        {
            int offset;
            var pdu = this.Resolve(key, type, pduIndex, subPDUIndex, out offset);
            if (pdu == null || framePayload == null || offset >= framePayload.Length)
            {
                pduRawBytes = new byte[0];
                return;
            }

            pduRawBytes = new byte[Math.Min(pdu.Length, framePayload.Length - offset)];
            Array.Copy(framePayload, offset, pduRawBytes, 0, pduRawBytes.Length);
        }

        public int IndexOfActiveDynMuxLPDU(string key, byte[] muxPDURawBytes, int muxPDUIndex)
        {
            var mux = this.Mux(key, muxPDUIndex);
            var lpdu = this.Lpdu(key, PDUType.Mux, muxPDUIndex, 0);
            if (mux == null || mux.Selector == null || muxPDURawBytes == null)
            {
                return -1;
            }

            lpdu.ReadFromPayload(muxPDURawBytes);
            foreach (var signal in lpdu.GetAllSignals())
            {
                if (signal.IsTheMultiplexor)
                {
                    var selector = signal.GetSignalSourceValue(BusCoding.BusCodingDataType.Int64, signal.BitLength);
                    return selector == null ? -1 : mux.DynamicParts.FindIndex(p => p.Code == (long)selector);
                }
            }

            return -1;
        }

        public IBusLPDU GetPDUInFrame(string key, PDUType type, int pduIndex)
        {
            return this.Lpdu(key, type, pduIndex, 0);
        }

        public IBusLPDU GetSubPDUInMuxPDU(string key, PDUType type, int pduIndex, int subPDUIndex)
        {
            return this.Lpdu(key, type, pduIndex, subPDUIndex);
        }

        public void ReadPDUSignals(string key, byte[] pduRawBytes, PDUType type, int pduIndex, int subPDUIndex)
        {
            var lpdu = this.Lpdu(key, type, pduIndex, subPDUIndex);
            if (lpdu != null)
            {
                lpdu.ReadFromPayload(pduRawBytes);
            }
        }

        private static bool IsPlain(PDUType type)
        {
            return type == PDUType.Static || type == PDUType.NM || type == PDUType.NM_PENDING;
        }

        private static FlxAbsSchedulingTiming Timing(FlexRayFrame frame)
        {
            return frame.CycleCounterSpecified
                ? new FlxAbsSchedulingTiming(frame.CycleCounter, CycleCount, true)
                : new FlxAbsSchedulingTiming(frame.BaseCycle, frame.Repetition, false);
        }

        private static string Key(FlexRayFrame frame)
        {
            var timing = Timing(frame);
            return string.Format(CultureInfo.InvariantCulture, "{0}/{1}/{2}/{3}", frame.Slot, timing.Basecycle, timing.CycleRep, frame.Channel);
        }

        private FlexRayFrame Frame(string key)
        {
            FlexRayFrame frame;
            return key != null && this.frames.TryGetValue(key, out frame) ? frame : null;
        }

        private MuxPdu Mux(string key, int muxPDUIndex)
        {
            var frame = this.Frame(key);
            return frame != null && muxPDUIndex >= 0 && muxPDUIndex < frame.MuxPdus.Count ? frame.MuxPdus[muxPDUIndex] : null;
        }

        /// <summary>The PDU definition and its byte offset in the frame; null when there is none.</summary>
        private Pdu Resolve(string key, PDUType type, int pduIndex, int subPDUIndex, out int offset)
        {
            offset = 0;
            if (IsPlain(type))
            {
                var frame = this.Frame(key);
                if (frame == null || pduIndex < 0 || pduIndex >= frame.Pdus.Count)
                {
                    return null;
                }

                offset = frame.Pdus[pduIndex].Offset;
                return frame.Pdus[pduIndex];
            }

            var mux = this.Mux(key, pduIndex);
            if (mux == null)
            {
                return null;
            }

            Pdu part = null;
            switch (type)
            {
                case PDUType.Mux:
                    offset = mux.Offset;
                    return mux;
                case PDUType.MuxStatic:
                    part = mux.StaticPart;
                    break;
                case PDUType.Dynamic:
                    part = subPDUIndex >= 0 && subPDUIndex < mux.DynamicParts.Count ? mux.DynamicParts[subPDUIndex] : null;
                    break;
            }

            if (part != null)
            {
                offset = mux.Offset + part.Offset;
            }

            return part;
        }

        private BusLPDU Lpdu(string key, PDUType type, int pduIndex, int subPDUIndex)
        {
            int offset;
            var pdu = this.Resolve(key, type, pduIndex, subPDUIndex, out offset);
            if (pdu == null)
            {
                return null;
            }

            lock (this.lpdus)
            {
                BusLPDU lpdu;
                if (!this.lpdus.TryGetValue(pdu, out lpdu))
                {
                    lpdu = new BusLPDU(pdu.Name, pdu.Length);
                    var mux = pdu as MuxPdu;
                    if (mux != null && mux.Selector != null)
                    {
                        AddSignal(lpdu, mux.Selector, true);
                    }

                    foreach (var signal in pdu.Signals)
                    {
                        AddSignal(lpdu, signal, false);
                    }

                    this.lpdus[pdu] = lpdu;
                }

                return lpdu;
            }
        }

        private static void AddSignal(BusLPDU lpdu, PhysicalSignal definition, bool isSelector)
        {
            var length = (uint)definition.Length;
            var signal = lpdu.NewSignal(definition.Name, definition.Unit, (uint)definition.StartBit, (byte)definition.Length,
                (CANSignalType)definition.Layout, isSelector, false, 0);
            var dataType = definition.Signed ? BusCoding.BusCodingDataType.Int64 : BusCoding.BusCodingDataType.UInt64;

            signal.AddCoding("FlexRay linear coding", dataType, length, string.Empty)
                .AddFactorOffset(definition.Factor, definition.Offset, definition.Unit);

            if (definition.ValueNames.Count > 0)
            {
                var texts = signal.AddCoding("FlexRay text coding", dataType, length, string.Empty);
                foreach (var valueName in definition.ValueNames)
                {
                    texts.AddText(valueName.Value, valueName.Name, definition.Unit);
                }
            }

            lpdu.AddSignal(signal);
        }
    }
}
