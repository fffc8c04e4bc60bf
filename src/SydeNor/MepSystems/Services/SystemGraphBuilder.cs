/*
 * Turns a flat list of connectables into one SystemGraph per connected run. BuildGraphsFromItems
 * groups the items by following non-tap connections recursively. PutSystemListInOrder then
 * arranges each group as a chain from one end to the other, and AddNextConnection appends one
 * neighbour at a time. Each ordered chain becomes a graph with a root node at the first item, the
 * connections between consecutive items, and one termination node at the last item. A group that
 * cannot be ordered into a single chain produces no graph.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BradeLia.Logging;
using SydeNor.MepSystems.Geometry;
using SydeNor.MepSystems.Model;
using SydeNor.MepSystems.Electrical;

namespace SydeNor.MepSystems.Services
{
    public class SystemGraphBuilder
    {
        public SystemGraphBuilder()
        {
        }

        /// <summary>
        /// Returns at most one graph per connected group, so the result can be shorter than the
        /// number of groups, or empty.
        /// </summary>
        public List<SystemGraph> BuildGraphsFromItems(List<IConnectable> connectables)
        {
            // Instantiate systems to hold the graphs (and normal lists) once they are built.
            List<SystemGraph> graphList = new List<SystemGraph>();
            List<List<IConnectable>> connectableLists = new List<List<IConnectable>>();

            // Parse through the connectables list.
            foreach(IConnectable connectable in connectables)
            {
                // Break if the connectable is part of a list already.
                bool isInList = false;
                // An item reached while traversing an earlier item already belongs to that group;
                // without this check the same run would be grouped and built twice.
                foreach(List<IConnectable> connList in connectableLists)
                {
                    if (connList.Contains(connectable))
                    {
                        isInList = true;
                        break;
                    }
                }

                // Create list if the connectable is not part of a list already.
                if (!isInList)
                {
                    List<IConnectable> system = new List<IConnectable>();
                    connectableLists.Add(system);
                    TraverseConnectionsAndAddToSystem(connectable, system);
                }
            }

            // Create System Graph for each list.
            foreach(List<IConnectable> unOrderedList in connectableLists)
            {
                // An empty result means the group could not be arranged as a single end-to-end
                // chain, and the guard below then skips it.
                List<IConnectable> list = PutSystemListInOrder(unOrderedList);

                if(list.Count > 0 && list[0].GetConnectionPoints().Count > 0)
                {
                    SystemGraph systemGraph = new SystemGraph();

                    // Add root system node
                    SystemNode rootSystemNode = new SystemNode();
                    systemGraph.SystemNode = rootSystemNode;
                    rootSystemNode.ParentNode = null;
                    rootSystemNode.NodeType = NodeType.Normal;
                    rootSystemNode.IsConnectableTypeChange = false;
                    rootSystemNode.AnchorPoint = list[0].GetConnectionPoints()[0];
                    rootSystemNode.AnchorConnectable = list[0];

                    // Add each following connecion (found by matching connectables of same index).
                    for(int n = 1; n < list.Count; n++)
                    {
                        bool foundConnection = false;
                        // Only connections stored on the previous item whose Connectable2 is the
                        // next item count; a connection recorded the other way round is not
                        // matched.
                        foreach(Connection c in list[n - 1].Connections)
                        {
                            if (c.Connectable2 == list[n])
                            {
                                rootSystemNode.SingleConnections.Add(c);
                                foundConnection = true;
                                break;
                            }
                        }

                        // If no proper connections are found between connectables, the list is likely disorganized, quit.
                        if(!foundConnection)
                        {
                            // Connections already added stay on the root, and the termination node
                            // is still anchored at the last item of the ordered list.
                            break;
                        }
                    }
                    
                    // Add terminating system node
                    SystemNode terminatingSystemNode = new SystemNode();
                    terminatingSystemNode.ParentNode = rootSystemNode;
                    terminatingSystemNode.NodeType = NodeType.Termination;
                    terminatingSystemNode.IsConnectableTypeChange = false;

                    // Find the last connectable's connection point that is not yet connected to something.
                    double maxDist = 0;
                    // Picks the connection point farthest from the point of the last item's first
                    // connection, treated as the free end. For example, points 0 and 10 units away
                    // give the 10-unit one. If every distance is 0, the default Point stays; with
                    // no connections at all, the last listed point wins.
                    Point aPt = new Point();
                    foreach(Point cp in list[list.Count - 1].GetConnectionPoints())
                    {
                        if (list[list.Count - 1].Connections.Count > 0)
                        {
                            if (cp.DistanceTo(list[list.Count - 1].Connections[0].Point) > maxDist)
                            {
                                maxDist = cp.DistanceTo(list[list.Count - 1].Connections[0].Point);
                                aPt = cp;
                            }
                        }
                        else
                        {
                            aPt = cp;
                        }
                    }

                    terminatingSystemNode.AnchorPoint = aPt;
                    terminatingSystemNode.AnchorConnectable = list[list.Count - 1];
                    rootSystemNode.ChildNodes.Add(terminatingSystemNode);

                    // Add the graph to the system graph list.
                    graphList.Add(systemGraph);
                }
            }
            return graphList;
        }

        /// <summary>
        /// Returns the group as a chain starting at a chosen end, or an empty list when it is not a
        /// simple chain. Ends are items with exactly one Unspecified connection, so exactly two
        /// ends are required. A lone item is returned only when it has no Unspecified connection.
        /// </summary>
        private List<IConnectable> PutSystemListInOrder(List<IConnectable> list)
        {
            List<IConnectable> orderedList = new List<IConnectable>();

            // Find ends - unspecified connectables with 0 and 1 connections.
            List<IConnectable> unspecifiedConnectables = new List<IConnectable>();
            List<IConnectable> unspecifiedSingleConnections = new List<IConnectable>();
            foreach (IConnectable c in list)
            {
                // Unspecified count - zero or all Unspecified Connectables.
                IEnumerable<Connection> unspecified = c.Connections.Where(x => x.ConnectionType == ConnectionType.Unspecified);
                // Unspecified lacking both connections.
                if (unspecified == null || !unspecified.Any())
                {
                    unspecifiedConnectables.Add(c);
                }
                // Unspecified with one connection.
                else if (unspecified.Count() == 1)
                {
                    unspecifiedSingleConnections.Add(c);
                }
            }

            // First connectable in the disorganized list when there is only one connectable there total.
            if (unspecifiedConnectables.Count > 0 && list.Count == 1)
            {
                orderedList.Add(unspecifiedConnectables[0]);
            }
            else if (unspecifiedSingleConnections.Count == 2)
            {
                // Between two conduit ends, IsStart decides only when exactly one of them is
                // flagged.
                if (unspecifiedSingleConnections[0] is IConduit && unspecifiedSingleConnections[1] is IConduit)
                {
                    if ((unspecifiedSingleConnections[0] as IConduit).IsStart && 
                        !(unspecifiedSingleConnections[1] as IConduit).IsStart)
                    {
                        orderedList.Add(unspecifiedSingleConnections[0]);
                    }
                    else if ((unspecifiedSingleConnections[1] as IConduit).IsStart && 
                        !(unspecifiedSingleConnections[0] as IConduit).IsStart)
                    {
                        orderedList.Add(unspecifiedSingleConnections[1]);
                    }
                }
                // In the event of not being Revit conductor ends, base first connectable determination on connectable unique id comparison
                if (orderedList.Count == 0)
                {
                    // Otherwise the smaller UniqueId by string CompareTo, which uses the current
                    // culture, starts the chain, so the same IDs give the same direction.
                    if (unspecifiedSingleConnections[0].UniqueId.CompareTo(unspecifiedSingleConnections[1].UniqueId) < 0)
                    {
                        orderedList.Add(unspecifiedSingleConnections[0]);
                    }
                    else
                    {
                        orderedList.Add(unspecifiedSingleConnections[1]);
                    }
                }
                // Trace for a chain A-B-C where A is chosen: the first pass adds B through A's
                // first Unspecified connection, the second adds C through B's two connections, and
                // the loop stops at count 3.
                while (orderedList.Count < list.Count)
                {
                    int oCnt = orderedList.Count;
                    // go thru list, find next
                    AddNextConnection(ref list, ref orderedList);
                    if (orderedList.Count == oCnt) // true if no connection found
                    {
                        // A pass that adds nothing means an item cannot be reached along the
                        // chain, so the partial order is discarded rather than returned.
                        orderedList.Clear();
                        break;
                    }
                }
            }
            
            return orderedList;
        }

        /// <summary>
        /// Appends at most one item per call: the first not-yet-ordered item in completeList that
        /// the last ordered item points to through its Unspecified connections. An exception while
        /// checking an item is logged, and the scan moves on.
        /// </summary>
        private void AddNextConnection(ref List<IConnectable> completeList, ref List<IConnectable> orderedList)
        {
            foreach (var c in completeList)
            {
                if (!orderedList.Contains(c))
                {
                    try
                    {
                        // The chain start has one Unspecified connection, so only its first entry
                        // is checked. Later items are checked through their first two, and the
                        // item placed before them is skipped because it is already in orderedList.
                        if (orderedList.Count == 1)
                        {
                            IEnumerable<Connection> unspecified = orderedList[0].Connections.Where(x => x.ConnectionType == ConnectionType.Unspecified);
                            if (unspecified != null && unspecified.Any() && unspecified.ElementAt(0).Connectable2 == c)
                            {
                                orderedList.Add(c);
                                break;
                            }
                        }
                        else
                        {
                            IEnumerable<Connection> unspecified = orderedList[orderedList.Count - 1].Connections.Where(x => x.ConnectionType == ConnectionType.Unspecified);
                            // When the last ordered item has fewer than two Unspecified
                            // connections, nothing is appended and the caller clears the order.
                            if (unspecified != null && unspecified.Count() > 1)
                            {
                                if (unspecified.ElementAt(0).Connectable2 == c || unspecified.ElementAt(1).Connectable2 == c)
                                {
                                    orderedList.Add(c);
                                    break;
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Instance.Error(ex);
                        Log.Instance.Error(ex, "Exception in SystemGraphBuilder.AddNextConnection()");
                    }
                }
            }
        }

        /// <summary>
        /// Depth-first walk. The Contains check stops revisits, so cycles end; a call for the end
        /// that is this item returns at once.
        /// </summary>
        private void TraverseConnectionsAndAddToSystem(IConnectable connectable, List<IConnectable> system)
        {
            if (!system.Contains(connectable))
            {
                system.Add(connectable);
                foreach(Connection connection in connectable.Connections)
                {
                    // Tap connections are not followed, so a tapped run forms its own group.
                    if(connection.ConnectionType != ConnectionType.Tap)
                    {
                        TraverseConnectionsAndAddToSystem(connection.Connectable1, system);
                        TraverseConnectionsAndAddToSystem(connection.Connectable2, system);
                    }
                }
            }
        }
    }
}
