namespace torneTec.BusNavigator.MonitoringControl.Decoder
{
    using torneTec.BusNavigator.Automation;
    using torneTec.BusNavigator.Automation.Internal;
    using torneTec.BusNavigator.BusConfigurationDocument;
    using torneTec.BusNavigator.DataStructures.HashTable;
    using MonitoringConstants = torneTec.BusNavigator.Monitoring.DataService.MonitoringConstants;
    using torneTec.BusNavigator.Monitoring.DataService.Data;

    /// <summary>
    /// Resolves CAN identifiers to configured messages and names. Message lookups are cached per
    /// identifier, while controller and cluster lookups query the configuration on every call.
    /// </summary>
    public struct CANDatagramInternalDecoder
    {
        private const BusType MyBusType = BusType.CAN;

        /// <summary>
        /// The parent
        /// </summary>
        private object parent;

        /// <summary>
        /// The j1939 decoding
        /// </summary>
        private bool isJ1939;

        /// <summary>
        /// The messages
        /// </summary>
        private ConcurrentHashMap<CAN_Identifier, IBnMessage> messages;

        /// <summary>
        /// Initializes a new instance of the <see cref="CANDatagramInternalDecoder"/> struct.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <param name="j1939Decoding">if set to <c>true</c> [j1939 decoding].</param>
        public CANDatagramInternalDecoder(object parent, bool j1939Decoding)
        {
            this.parent = parent;
            this.isJ1939 = j1939Decoding;
            this.messages = new ConcurrentHashMap<CAN_Identifier, IBnMessage>();
        }

        /// <summary>
        /// Clears this instance.
        /// </summary>
        public void Clear()
        {
            messages.Clear();
        }

        /// <summary>
        /// Checks if can message exists.
        /// </summary>
        /// <param name="idtf">The datagram.</param>
        /// <returns>IBnMessage</returns>
        public IBnMessage GetMessage(ref CAN_Identifier idtf)
        {
            IBnMessage bnMessage;

            if (!this.messages.TryGet(idtf, out bnMessage))
            {
                // The cluster name is required by the call but not used here.
                string clusterName = null;
                uint ctrlId = (uint)idtf.controllerID;
                int commMatrixId = ConfigurationHelper.GetActiveCommMatrixId(ctrlId, this.parent, MyBusType, out clusterName);

                // Only a positive id counts as an active comm matrix. For zero or a negative id
                // the identifier is cached without a configured message.
                if (commMatrixId > 0)
                {
                    // The extended-format and J1939 flags select how the id is resolved. The id is
                    // cast to int unchecked.
                    bnMessage = ConfigurationHelper.GetMessage(ctrlId, idtf.idFormat == IdFormat.Extended, this.isJ1939, commMatrixId, (int)idtf.id, this.parent, MyBusType);
                }

                // The result is cached even when it is null. Configuration changes for this
                // identifier take effect only after Clear.
                this.messages[idtf] = bnMessage;
            }

            return bnMessage;
        }

       /// <summary>
       /// Checks the name of the m name.
       /// </summary>
       /// <param name="idtf">The idtf.</param>
       /// <param name="name">The name.</param>
       /// <returns>the name and true, if the name is valid, otherwise false.</returns>
       public bool GetMessageName(ref CAN_Identifier idtf, out string name)
        {
            IBnMessage msg = this.GetMessage(ref idtf);

           if (msg != null)
            {
                name = msg.Name;
                return true;
            }

            // Returns an empty name together with false when no message is configured.
            name = string.Empty;
            return false;
        }

        /// <summary>
        /// Gets the name of the controller.
        /// </summary>
        /// <param name="idtf">The idtf.</param>
        /// <returns>the controller name</returns>
        public string GetControllerName(ref CAN_Identifier idtf)
        {
            // Not cached, so each call queries the configuration.
            IBnController ctrl = ConfigurationHelper.GetController((uint)idtf.controllerID, parent, MyBusType);

            if (ctrl != null)
            {
                return ctrl.Name;
            }

            // Same placeholder as GetMessageType uses for an unknown entry.
            return MonitoringConstants.UNKNOWN;
        }

        /// <summary>
        /// Gets the cluster id.
        /// </summary>
        /// <param name="idtf">The idtf.</param>
        /// <returns>the cluster id</returns>
        public int GetClusterID(ref CAN_Identifier idtf)
        {
            string clusterName;
            // The out name is ignored. As in GetMessage, a value of zero or less means no active
            // comm matrix.
            return ConfigurationHelper.GetActiveCommMatrixId((uint)idtf.controllerID, parent, MyBusType, out clusterName);
        }

        /// <summary>
        /// Gets the name of the cluster
        /// </summary>
        /// <param name="idtf">The idtf.</param>
        /// <returns>the cluster name</returns>
        public string GetClusterName(ref CAN_Identifier idtf)
        {
            string clusterName;
            return ConfigurationHelper.GetActiveCommMatrixName((uint)idtf.controllerID, parent, MyBusType, out clusterName);
        }

        /// <summary>
        /// Gets the type of the message.
        /// </summary>
        /// <param name="idtf">The idtf.</param>
        /// <returns>the name of the message type, if available, otherwise "---"</returns>
        public string GetMessageType(ref CAN_Identifier idtf)
        {
            IBnMessage msg = this.GetMessage(ref idtf);

            if (msg != null)
            {
                // Every other type returns its enum member name.
                if (msg.MessageType == MessageType.Dynamic)
                {
                    return "Dynamic";
                }

                return msg.MessageType.ToString();
            }

            return MonitoringConstants.UNKNOWN;
        }

        /// <summary>
        /// Gets the enum type of the message.
        /// </summary>
        /// <param name="idtf">internal datagram for type</param>
        /// <returns>
        /// the message type, if available, otherwise the default message type
        /// </returns>
        public MessageType GetEnumMessageType(ref CAN_Identifier idtf)
        {
            IBnMessage msg = this.GetMessage(ref idtf);
            // Falls back to MessageType.Default when no message is configured.
            return msg == null ? MessageType.Default : msg.MessageType;
        }
    }
}
