// Stands in for the signal coding library's FlexRay decoding (torneTec.BusCodingLib.FlexRay.IFlxDecoding) of a cluster description.
using torneTec.BusNavigator.Monitoring.DataService.Data;

namespace torneTec.BusCodingLib.FlexRay
{
    /// <summary>
    /// Frames and PDUs of one FlexRay cluster. A frame is addressed by the key
    /// GetUniqueAbsSchedTimingID gives for slot, cycle and channel. Static and Mux PDUs are indexed
    /// per frame (each kind on its own); MuxStatic and Dynamic are parts of the Mux PDU with the given
    /// index, Dynamic ones indexed by the sub-index. NM and NM_PENDING count as Static.
    /// </summary>
    public interface IFlxDecoding
    {
        string ClusterShortName { get; }

        /// <summary>The key of the frame sent in this slot and cycle on this channel; null when none is.</summary>
        string GetUniqueAbsSchedTimingID(int slotId, int cycle, bool channelA);

        string GetFrameShortName(string key);

        bool GetFrameIsInDynamicSlot(string key);

        /// <summary>When the frame is sent; null for an unknown key.</summary>
        FlxAbsSchedulingTiming GetAbsSchedulingTiming(string key);

        int GetPDUsInFrameCount(string key, PDUType type);

        int GetSubPDUsInMuxPDUCount(string key, PDUType type, int muxPDUIndex);

        int GetPDUSignalCount(string key, PDUType type, int pduIndex, int subPDUIndex);

        /// <summary>The PDU's bytes cut out of the frame payload (fewer when the payload ends early, none for an unknown PDU).</summary>
        void GetPDURawBytes(string key, byte[] framePayload, PDUType type, int pduIndex, int subPDUIndex, out byte[] pduRawBytes);

        /// <summary>The sub-index of the Dynamic part the selector in the Mux PDU's bytes chooses; -1 when none.</summary>
        int IndexOfActiveDynMuxLPDU(string key, byte[] muxPDURawBytes, int muxPDUIndex);

        /// <summary>The PDU's signals (null for an unknown PDU); always the same instance for the same PDU.</summary>
        IBusLPDU GetPDUInFrame(string key, PDUType type, int pduIndex);

        IBusLPDU GetSubPDUInMuxPDU(string key, PDUType type, int pduIndex, int subPDUIndex);

        /// <summary>Reads the PDU's bytes into the instance GetPDUInFrame / GetSubPDUInMuxPDU hand out.</summary>
        void ReadPDUSignals(string key, byte[] pduRawBytes, PDUType type, int pduIndex, int subPDUIndex);
    }

    /// <summary>
    /// When a frame is sent: in the cycles where cycle % CycleRep == Basecycle, or, when
    /// ChoiceCycleCounter is set, in the one cycle Basecycle.
    /// </summary>
    public class FlxAbsSchedulingTiming
    {
        public FlxAbsSchedulingTiming(int basecycle, int cycleRep, bool choiceCycleCounter)
        {
            this.Basecycle = basecycle;
            this.CycleRep = cycleRep;
            this.ChoiceCycleCounter = choiceCycleCounter;
        }

        public int Basecycle { get; private set; }

        public int CycleRep { get; private set; }

        public bool ChoiceCycleCounter { get; private set; }
    }
}
