// Stands in for the host's configuration lookups (torneTec.BusNavigator.BusConfigurationDocument.ConfigurationHelper) over the bus configuration document.
using System.Collections.Generic;
using torneTec.BusNavigator.Automation;
using torneTec.BusNavigator.Automation.Internal;

namespace torneTec.BusNavigator.BusConfigurationDocument
{
    /// <summary>
    /// Lookups from a configuration node: the document (all its clusters of the bus type) or a node
    /// in it (then only the cluster holding the node). A controller id names the cluster.
    /// </summary>
    public static class ConfigurationHelper
    {
        /// <summary>The nearest node above <paramref name="node"/> that is a T; null when there is none.</summary>
        public static T GetParent<T>(object node) where T : class
        {
            var current = node as ConfigurationNode;
            for (var parent = current == null ? null : current.Parent; parent != null; parent = parent.Parent)
            {
                var found = parent as T;
                if (found != null)
                {
                    return found;
                }
            }

            return null;
        }

        /// <summary>The id of the active communication matrix of the controller's cluster; 0 when there is none.</summary>
        public static int GetActiveCommMatrixId(uint controllerId, object node, BusType busType, out string clusterName)
        {
            var cluster = FindCluster(controllerId, node, busType);
            clusterName = cluster == null ? string.Empty : cluster.Name;
            return cluster == null || cluster.CommMatrix == null ? 0 : cluster.CommMatrix.Id;
        }

        /// <summary>The name of the active communication matrix of the controller's cluster; empty when there is none.</summary>
        public static string GetActiveCommMatrixName(uint controllerId, object node, BusType busType, out string clusterName)
        {
            var cluster = FindCluster(controllerId, node, busType);
            clusterName = cluster == null ? string.Empty : cluster.Name;
            return cluster == null || cluster.CommMatrix == null ? string.Empty : cluster.CommMatrix.Name;
        }

        public static IBnController GetController(uint controllerId, object node, BusType busType)
        {
            foreach (var cluster in Clusters(node, busType))
            {
                var controller = cluster.Controllers.Find(c => c.Id == controllerId);
                if (controller != null)
                {
                    return controller;
                }
            }

            return null;
        }

        /// <summary>
        /// The CAN message with this identifier and format in the matrix. With J1939 an extended
        /// identifier matches by its parameter group number (priority, source and, for PDU1
        /// groups, destination address left out).
        /// </summary>
        public static IBnMessage GetMessage(uint controllerId, bool extended, bool j1939, int commMatrixId, int id, object node, BusType busType)
        {
            var matrix = FindMatrix(controllerId, commMatrixId, node, busType);
            if (matrix == null)
            {
                return null;
            }

            var wanted = (uint)id;
            return matrix.CanMessages.Find(m => m.Extended == extended
                && (j1939 && extended ? ParameterGroupNumber(m.Id) == ParameterGroupNumber(wanted) : m.Id == wanted));
        }

        /// <summary>The LIN frame with this identifier in the matrix.</summary>
        public static IBnMessage GetMessage(uint controllerId, int commMatrixId, int id, object node, BusType busType)
        {
            var matrix = FindMatrix(controllerId, commMatrixId, node, busType);
            return matrix == null ? null : matrix.LinMessages.Find(m => m.Id == (uint)id);
        }

        private static uint ParameterGroupNumber(uint id)
        {
            var pgn = (id >> 8) & 0x3FFFF;
            // PDU1 format (PF < 240): the PS byte is a destination address, not part of the group.
            return ((pgn >> 8) & 0xFF) < 240 ? pgn & 0x3FF00 : pgn;
        }

        private static CommMatrix FindMatrix(uint controllerId, int commMatrixId, object node, BusType busType)
        {
            var cluster = FindCluster(controllerId, node, busType);
            return cluster != null && cluster.CommMatrix != null && cluster.CommMatrix.Id == commMatrixId ? cluster.CommMatrix : null;
        }

        private static Cluster FindCluster(uint controllerId, object node, BusType busType)
        {
            foreach (var cluster in Clusters(node, busType))
            {
                if (cluster.Controllers.Exists(c => c.Id == controllerId))
                {
                    return cluster;
                }
            }

            return null;
        }

        private static IEnumerable<Cluster> Clusters(object node, BusType busType)
        {
            var cluster = node as Cluster ?? GetParent<Cluster>(node);
            if (cluster != null)
            {
                if (cluster.Bus == busType)
                {
                    yield return cluster;
                }

                yield break;
            }

            var document = node as BusConfiguration ?? GetParent<BusConfiguration>(node);
            if (document == null)
            {
                yield break;
            }

            foreach (var candidate in document.Clusters)
            {
                if (candidate.Bus == busType)
                {
                    yield return candidate;
                }
            }
        }
    }
}
