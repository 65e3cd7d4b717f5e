namespace torneTec.BusNavigator.MonitoringControl.Decoder
{
    using torneTec.BusCodingLib;
    using torneTec.BusCodingLib.FlexRay;
    using torneTec.BusNavigator.DataStructures.HashTable;
    using torneTec.BusNavigator.Monitoring.DataService.Data;

    /// <summary>
    /// Caches PDU lookups per internal identifier. Because this is a struct, every copy shares the
    /// same pdus map, so Clear on any copy empties it for all of them.
    /// </summary>
    public struct FLX_PDUDatagramInternalDecoder
    {
        /// <summary>
        /// The internal decoder
        /// </summary>
        private readonly FLXDatagramInternalDecoder internalDecoder;

        /// <summary>
        /// The external decoder
        /// </summary>
        private readonly IFlxDecoding externalDecoder;

        /// <summary>
        /// The pdu dictionary
        /// </summary>
        private ConcurrentHashMap<FLX_PDU_InternalIdentifier, IBusLPDU> pdus;

        /// <summary>
        /// Clears this instance.
        /// </summary>
        public void Clear()
        {
            pdus.Clear();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FLX_PDUDatagramInternalDecoder"/> struct.
        /// </summary>
        /// <param name="internalDecoder">The internal decoder.</param>
        /// <param name="externalDecoder">The external decoder.</param>
        public FLX_PDUDatagramInternalDecoder(ref FLXDatagramInternalDecoder internalDecoder, IFlxDecoding externalDecoder)
        {
            // A copy of the frame decoder struct is stored despite the ref parameter.
            // Reference-type fields inside that copy stay shared with the original.
            this.internalDecoder = internalDecoder;
            this.externalDecoder = externalDecoder;
            this.pdus = new ConcurrentHashMap<FLX_PDU_InternalIdentifier, IBusLPDU>();
        }

        /// <summary>
        /// Gets the PDU.
        /// </summary>
        /// <param name="idtf">The idtf.</param>
        /// <returns>the moment the PDU is added, this function is not thread safe anymore. 
        /// A workaround is to call GetPDU and to lock the dictionary with the return value.</returns>
        public IBusLPDU GetPDU(ref FLX_PDU_InternalIdentifier idtf)
        {
            string frameKey = this.internalDecoder.GetKey(ref idtf.frameIdentifier);

            IBusLPDU pdu;

            // On a miss the helper result is stored even when it is null.
            if (!this.pdus.TryGet(idtf, out pdu))
            {
                this.pdus[idtf] = pdu = this.GetPDUHelper(frameKey, idtf.pduType, idtf.pduIndex, idtf.subPDUIndex);
            }

            return pdu;
        }

        /// <summary>
        /// Gets the helper.
        /// </summary>
        /// <param name="frameKey">The frame key.</param>
        /// <param name="pduType">Type of the pdu.</param>
        /// <param name="pduIndex">Index of the pdu.</param>
        /// <param name="subPDUIndex">Index of the sub pdu.</param>
        /// <returns>IBusLPDU instance</returns>
        private IBusLPDU GetPDUHelper(string frameKey, PDUType pduType, uint pduIndex, uint subPDUIndex)
        {
            switch (pduType)
            {
                // Static falls through to NM, so both look up the PDU directly in the frame and
                // ignore subPDUIndex. Every other type is treated as a sub-PDU inside a
                // multiplexed PDU.
                case PDUType.Static:

                case PDUType.NM:
                    // The uint indices are cast to int unchecked, so a value above int.MaxValue
                    // arrives as a negative number.
                    return this.externalDecoder.GetPDUInFrame(frameKey, pduType, (int)pduIndex);

                default:
                    return this.externalDecoder.GetSubPDUInMuxPDU(frameKey, pduType, (int)pduIndex, (int)subPDUIndex);
            }
        }
    }
}
