/*
 * Resolves LIN identifiers into names and types from the bus configuration. GetMessage checks a
 * concurrent cache keyed by identifier. On a miss it asks ConfigurationHelper for the controller's
 * active communication matrix ID and, if that is positive, for the message, then caches whatever
 * it got, even null. The message name and type lookups build on GetMessage and fall back to
 * UNKNOWN. Controller and cluster lookups query ConfigurationHelper on every call without caching,
 * and Clear empties the message cache so later lookups query the configuration again.
 */
using System.Text;
using System.Windows.Forms;

using torneTec.BusNavigator;
using torneTec.BusNavigator.Monitoring;
using torneTec.BusNavigator.MonitoringControl;
using torneTec.BusNavigator.BusConfigurationDocument;
using torneTec.BusNavigator.Monitoring.DataService;
using torneTec.BusNavigator.Monitoring.DataService.Data;
using torneTec.BusNavigator.BusNavigatorVirtualTreeListView.DataModel;
using torneTec.BusNavigator.Monitoring.DataService.Common;
using torneTec.BusNavigator.Automation;
using torneTec.BusNavigator.Automation.Internal;

namespace torneTec.BusNavigator.MonitoringControl.Decoder
{
    public class LINDatagramInternalDecoder
    {
        /// <summary>
        /// Passed unchanged to every ConfigurationHelper call as the context for configuration
        /// lookups.
        /// </summary>
        private object parent;

        /// <summary>
        /// Also stores null for identifiers that resolved to no message, so those are not looked up
        /// again until Clear.
        /// </summary>
        private DataStructures.HashTable.ConcurrentHashMap<LIN_Identifier,IBnMessage> messages;

        private const torneTec.BusNavigator.Automation.BusType MyBusType = torneTec.BusNavigator.Automation.BusType.LIN;

        public LINDatagramInternalDecoder(object parent)
        {
            this.parent = parent;
            this.messages = new DataStructures.HashTable.ConcurrentHashMap<LIN_Identifier, IBnMessage>();
        }

        public torneTec.BusNavigator.Automation.MessageType GetEnumMessageType(ref LIN_Identifier idtf)
        {
            IBnMessage bnMessage = GetMessage(ref idtf);
            // A missing message maps to MessageType.Unkown instead of throwing.
            if (null == bnMessage) return MessageType.Unkown;

            return bnMessage.MessageType;
        }

        public void Clear()
        {
            this.messages.Clear();
        }

        public torneTec.BusNavigator.Automation.Internal.IBnMessage GetMessage(ref LIN_Identifier idtf)
        {
            IBnMessage msg;
            if (!this.messages.TryGet(idtf, out msg))
            {
                string clusterName;
                int cid = ConfigurationHelper.GetActiveCommMatrixId((uint)idtf.controllerID, parent, MyBusType, out clusterName);

                // A matrix ID of zero or less skips the message lookup, and msg is cached as the
                // failed TryGet left it.
                if (cid>0)
                    msg = ConfigurationHelper.GetMessage((uint) idtf.controllerID, cid, (int) idtf.id, parent, MyBusType);

                // Stored through the indexer, so an entry for the same identifier is overwritten
                // rather than duplicated.
                this.messages[idtf] = msg;
            }
            return msg;
        }

        public string GetMessageName(ref LIN_Identifier idtf)
        {
            IBnMessage bnMessage = GetMessage(ref idtf);

            if (null != bnMessage) return bnMessage.Name;
            return MonitoringConstants.UNKNOWN;
        }

        public string GetControllerName(ref LIN_Identifier idtf)
        {
            IBnController bnController = ConfigurationHelper.GetController((uint)idtf.controllerID, parent, MyBusType);
            if (null != bnController) return bnController.Name;
            return MonitoringConstants.UNKNOWN;
        }

        public int GetClusterID(ref LIN_Identifier idtf)
        {
            string clusterName;
            // Queried fresh on every call; the cluster name from the out parameter is discarded.
            return ConfigurationHelper.GetActiveCommMatrixId((uint)idtf.controllerID, parent, MyBusType, out clusterName);
        }

        public string GetClusterName(ref LIN_Identifier idtf)
        {
            string clusterName;
            // The name comes from the return value; the out parameter is discarded.
            return ConfigurationHelper.GetActiveCommMatrixName((uint)idtf.controllerID, parent, MyBusType, out clusterName);
        }

        public string GetMessageType(ref LIN_Identifier idtf)
        {
            IBnMessage bnMessage = GetMessage(ref idtf);

            if (null != bnMessage)
            {
                // Dynamic is returned as the literal "Dynamic", and every other value uses the
                // enum's ToString.
                if (MessageType.Dynamic == bnMessage.MessageType)
                    return "Dynamic";

                return bnMessage.MessageType.ToString();
            }
            return MonitoringConstants.UNKNOWN;
        }
    }
}
