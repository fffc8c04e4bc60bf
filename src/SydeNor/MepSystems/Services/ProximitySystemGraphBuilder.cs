/*
 * Builds a SystemGraph tree of SystemNode objects by walking outward from a first connectable
 * through neighbours that an IConnectableLocator finds within a distance tolerance, and can then
 * prune the tree to the part leading to a second connectable. BuildGraphFromTwoItems picks the
 * starting end, adds any tap branch, and hands the first connection to
 * AddChildNodesByConnectionLocations. That method recurses: elements with two connection points
 * are chained onto the current node, elements with more points open Branch nodes, and ends with no
 * neighbour become Termination nodes. As it goes, every connection found is appended to the owning
 * connectable's Connections list, GetConnectionAtPoint skips any neighbour for which IsConnected
 * is true, and hanger attachments are appended to each connectable's Attachments list.
 */
using SydeNor.MepSystems.Geometry;
using SydeNor.MepSystems.Model;
using System.Collections.Generic;
using System.Linq;

namespace SydeNor.MepSystems.Services
{
    /// <summary>
    /// Defines a builder object that can determine a shortest path graph 
    /// between the first connectable and the second connectable.
    /// </summary>
    public class ProximitySystemGraphBuilder
    {
        /// <summary>
        /// Supplies every spatial query used here: connectables near a point, connectables near an
        /// extent, and entities crossing a line.
        /// </summary>
        IConnectableLocator locator;
        /// <summary>
        /// This single distance is used in three places: to decide whether two connection points
        /// touch, to decide whether a tap lies on a segment, and to decide whether a hanger is
        /// centred on a segment.
        /// </summary>
        double connectionTolerance;
        public ProximitySystemGraphBuilder(IConnectableLocator connectableLocator, double connectionTolerance)
        {
            this.connectionTolerance = connectionTolerance;
            locator = connectableLocator;
        }

        /// <summary>
        /// The connectables passed in are changed along the way, since Connections and Attachments
        /// are appended to. The result is null when no root node could be built, when pruning
        /// fails, or when graphPruneOption is any value other than the two handled below.
        /// </summary>
        public SystemGraph BuildGraphFromTwoItems(
            IConnectable connectable1, 
            IConnectable connectable2, 
            AttachmentFilter attachmentFilter,
            GraphPruneOption graphPruneOption)
        {
            var graph = new SystemGraph();
            var connectablePoints1 = connectable1.GetConnectionPoints();
            var connectablePoints2 = connectable2.GetConnectionPoints();

            // Starting at the first connectable
            // Look for points that are within tolerance of the first connectable's second point in the connection list.
            // Look for points that are considered a tap at the first connectable's closest point that are only the first connectable (not 2).
            // Set the tap branch node.
            // Look for connections on the connectable        
            // Recursively traverse across the connections to add any taps for the given node.

            var closestPoint = connectablePoints1.NearestPoint(connectablePoints2);
            // If every connection point equals closestPoint, for example when an element has only
            // one connection point, closestPoint itself is used as the anchor.
            var anchorPoint1 = connectablePoints1.FirstOrDefault(x => x != closestPoint) ?? closestPoint;

            // The root becomes a TapBranch node if taps sit along connectable1, measured from its
            // far end. Otherwise GetTapBranchNode returns null and the root stays empty.
            graph.SystemNode = GetTapBranchNode(connectable1, anchorPoint1, attachmentFilter);

            // The search starts at the end of connectable1 that faces connectable2, so the walk
            // heads toward the second selection. For a pipe with ends A and B where B faces
            // connectable2, anchorPoint1 is A and the search is made at B.
            var connectionPoint = GetConnectionAtPoint(connectable1, closestPoint, attachmentFilter);
            if (connectionPoint != null && connectionPoint.Connectable2 != null)
            {
                // Hangers on connectable1 are ordered by their distance from anchorPoint1, the end
                // away from the walk.
                SelectAttachmentsForConnectable(anchorPoint1, connectable1, attachmentFilter);

                // The connection is recorded on connectable1 before the walk begins.
                connectable1.Connections.Add(connectionPoint);
                var node = new SystemNode()
                {
                    AnchorConnectable = connectable1,
                    AnchorPoint = anchorPoint1
                };



                // The connection may resolve to a simple path or may be the starting point for another tap.
                // Evaluate whether or not the current point has a tap and evaluate any other connections on 
                // the second connectable.

                if (graph.SystemNode == null)
                {
                    graph.SystemNode = node;
                }
                else
                {
                    // When a tap root exists, the main run hangs under it, and ParentNode is set
                    // so that parent-based direction checks can reach the tap node's anchor point.
                    graph.SystemNode.ChildNodes.Add(node);
                    node.ParentNode = graph.SystemNode;
                }

                // The element that was determined shortest path to be
                // included in the graph may have additional segments along
                // the path. This call collects the additional locations
                // and attachment locations.
                AddChildNodesByConnectionLocations(node, connectionPoint, attachmentFilter);
                    
            }

            // If GraphPruneOption.PruneNodesNotBetweenFirstAndLastSelection is passed in, 
            // attempt to prune the graph and return it back. If there are no nodes, null is
            // is returned. If GraphPruneOption.NoPruning is passed in, the graph is simply
            // returned back to the calling method.

            switch (graphPruneOption)
            {
                case GraphPruneOption.NoPruning:
                    {
                        // With no pruning, a graph is returned only when it has a root.
                        if (graph.SystemNode != null)
                        { return graph; }
                    }
                    break;
                case GraphPruneOption.PruneNodesNotBetweenFirstAndLastSelection:
                    {
                        // Prune receives connectable2 as the target, and its boolean result
                        // decides whether the graph or null is returned.
                        if (graph.Prune(connectable2))
                        { return graph; }
                    }
                    break;
            }



            return null;
        }

        /// <summary>
        /// Connectable1 of workingConnection is already in the graph and Connectable2 is the newly
        /// reached element. The number of distinct positions among its connection points picks one
        /// of three cases: an end of run, an inline element, or a branching element. The method
        /// calls itself for each onward connection, so one level of recursion is added per element
        /// along a run.
        /// </summary>
        private void AddChildNodesByConnectionLocations(SystemNode node, Connection workingConnection, AttachmentFilter attachmentFilter)
        {
            var existingConnectable = workingConnection.Connectable1;
            var sourceConnectable = workingConnection.Connectable2;

            var existingConnectablePoints = existingConnectable.GetConnectionPoints();
            var sourceConnectablePoints = sourceConnectable.GetConnectionPoints();
            // This is the point of the new element treated as where the walk enters it, picked by
            // NearestPoint against the connection point.
            var connectionPoint = workingConnection.Point.NearestPoint(sourceConnectablePoints);

            // Taps along the new element are attached under the current node before its onward
            // path is followed.
            var tapNode = GetTapBranchNode(sourceConnectable, connectionPoint, attachmentFilter);
            if (tapNode != null)
            {
                node.ChildNodes.Add(tapNode);
                tapNode.ParentNode = node;
            }

            // An element with fewer than two points cannot continue the run, so a Termination node
            // is added at the entry point and the walk stops here.
            if (sourceConnectablePoints.Count < 2)
            {
                // Add the termination (anchor point on anchor at end of run)
                var terminationNode = new SystemNode()
                {
                    AnchorConnectable = sourceConnectable,
                    AnchorPoint = connectionPoint,
                    NodeType = NodeType.Termination,
                    ParentNode = node,
                };

                node.ChildNodes.Add(terminationNode);
                return;
            }

            // An element with exactly two points is inline. It is added to the same node's
            // SingleConnections, so a straight run of many elements stays one node. The check
            // skips adding it when it is the node's own anchor.
            if (sourceConnectablePoints.Count == 2)
            {
                if (node.AnchorConnectable.UniqueId != sourceConnectable.UniqueId)
                {
                    node.SingleConnections.Add(workingConnection);
                }

                // When both points coincide, that point is used. Otherwise at least one point
                // differs from connectionPoint, so First cannot throw.
                var nextAnchorPoint = sourceConnectablePoints[0];
                if (sourceConnectablePoints[0] != sourceConnectablePoints[1])
                { nextAnchorPoint = sourceConnectablePoints.Where(p => p != connectionPoint).First(); }

                var secondConnection = GetConnectionAtPoint(sourceConnectable, nextAnchorPoint, attachmentFilter);
                // With no neighbour at the far end, the run ends there with a Termination node.
                if (secondConnection == null)
                {
                    var terminationChild = new SystemNode
                    {
                        AnchorConnectable = sourceConnectable,
                        AnchorPoint = nextAnchorPoint,
                        NodeType = NodeType.Termination,
                        ParentNode = node
                    };
                    node.ChildNodes.Add(terminationChild);
                }
                else
                {
                    sourceConnectable.Connections.Add(secondConnection);
                    // The walk continues on the same node rather than a new child, which is what
                    // keeps inline runs flat.
                    AddChildNodesByConnectionLocations(node, secondConnection, attachmentFilter);
                }
            }
            else
            {
                // An element with three or more points, such as a fitting with several outlets,
                // becomes a Branch node at its entry point. IsConnectableTypeChange is true when
                // its Description differs from that of the previous element.
                var branchNode = new SystemNode()
                {
                    AnchorConnectable = sourceConnectable,
                    AnchorPoint = connectionPoint,
                    IsConnectableTypeChange = existingConnectable.Description != sourceConnectable.Description,
                    NodeType = NodeType.Branch,
                    ParentNode = node
                };
                node.ChildNodes.Add(branchNode);
                // Every point other than the entry point is an outlet. Each outlet either gets a
                // child node that the walk continues from or, when it has no neighbour, a
                // Termination node.
                foreach (var tapPoint in sourceConnectablePoints.Where(p => p != connectionPoint))
                {
                    var nextConnection = GetConnectionAtPoint(sourceConnectable, tapPoint, attachmentFilter);
                    if (nextConnection != null)
                    {
                        sourceConnectable.Connections.Add(nextConnection);
                        var childNode = new SystemNode()
                        {
                            AnchorConnectable = nextConnection.Connectable2,
                            AnchorPoint = nextConnection.Point,
                            IsConnectableTypeChange = existingConnectable.Description != sourceConnectable.Description,
                            ParentNode = branchNode
                        };
                        branchNode.ChildNodes.Add(childNode);
                        AddChildNodesByConnectionLocations(childNode, nextConnection, attachmentFilter);
                    }
                    else
                    {
                        var terminationChild = new SystemNode
                        {
                            AnchorConnectable = sourceConnectable,
                            AnchorPoint = tapPoint,
                            NodeType = NodeType.Termination,
                            ParentNode = branchNode
                        };
                        branchNode.ChildNodes.Add(terminationChild);
                    }
                }
            }
        }

        /// <summary>
        /// Asks the locator for connectables near the given point, then returns the first one whose
        /// connection points come within tolerance of any of this connectable's points. As a side
        /// effect, the hangers of the matched neighbour are recorded. The method returns null when
        /// no candidate qualifies.
        /// </summary>
        public Connection GetConnectionAtPoint(IConnectable connectable, Point point, AttachmentFilter attachmentFilter)
        {
            var nearbyConnectables = locator.GetConnectablesNearPoint(point);
            foreach (var nearConnectable in nearbyConnectables)
            {
                // Skip connectables with the same identity or when the connectable to evaluate is already connected.
                if (connectable.UniqueId == nearConnectable.UniqueId || connectable.IsConnected(nearConnectable))
                { continue; }

                var connectionPoints = connectable.GetConnectionPoints();
                var nearConnectionPoints = nearConnectable.GetConnectionPoints();
                Point connectionPoint;
                // All point pairs of the two elements are compared, not only pairs at the queried
                // point, so the match can lie at another end of the two elements.
                if (FindConnectionPoint(connectionPoints, nearConnectionPoints, out connectionPoint))
                {
                    // Hangers of the neighbour are ordered by their distance from the point where
                    // the two elements join.
                    SelectAttachmentsForConnectable(connectionPoint, nearConnectable, attachmentFilter);
                    return new Connection()
                    {
                        Point = connectionPoint,
                        Connectable1 = connectable,
                        Connectable2 = nearConnectable
                    };
                }
            }
            return null;
        }

        /// <summary>
        /// Returns null when no taps are found. Otherwise it returns a TapBranch node at
        /// anchorPoint with one child per tap, and each child's run is walked fully. ParentNode of
        /// the returned node is left unset, so callers link it themselves.
        /// </summary>
        private SystemNode GetTapBranchNode(IConnectable connectable, Point anchorPoint, AttachmentFilter attachmentFilter)
        {
            var tapConnections = GetTapConnections(connectable, anchorPoint, attachmentFilter);
            if (tapConnections.Count > 0)
            {
                var tapBranch = new SystemNode()
                {
                    AnchorConnectable = connectable,
                    AnchorPoint = anchorPoint,
                    NodeType = NodeType.TapBranch
                };

                foreach (var tapConnection in tapConnections)
                {
                    connectable.Connections.Add(tapConnection);

                    var childNode = new SystemNode()
                    {
                        AnchorConnectable = tapConnection.Connectable2,
                        AnchorPoint = tapConnection.Point,
                        ParentNode = tapBranch
                    };

                    tapBranch.ChildNodes.Add(childNode);
                    AddChildNodesByConnectionLocations(childNode, tapConnection, attachmentFilter);
                }

                return tapBranch;
            }

            return null;
        }

        /// <summary>
        /// Only a connectable with exactly two distinct points, meaning a straight segment, is
        /// searched; any other connectable yields an empty list. A candidate qualifies when it
        /// reports IsTap, also has exactly two distinct points, has both ends at least the
        /// tolerance away from anchorPoint, and has one end within the tolerance of the segment by
        /// perpendicular distance.
        /// </summary>
        private List<Connection> GetTapConnections(IConnectable connectable, Point anchorPoint, AttachmentFilter attachmentFilter)
        {
            var connections = new List<Connection>();
            var connectionPoints = connectable.GetConnectionPoints().Distinct().ToArray();
            if (connectionPoints.Length == 2)
            {
                var locatedConnectables = locator.GetConnectablesNearExtents(connectable.GetExtents()).Where(x => x.UniqueId != connectable.UniqueId && x.IsTap);
                var lineSegment = new LineSegment(connectionPoints[0], connectionPoints[1]);
                foreach (var locatedConnectable in locatedConnectables)
                {
                    var otherConnectionPoints = locatedConnectable.GetConnectionPoints().Distinct().ToArray();
                    if (otherConnectionPoints.Length == 2)
                    {
                        var dist1 = (otherConnectionPoints[0] - anchorPoint).Length;
                        var dist2 = (otherConnectionPoints[1] - anchorPoint).Length;
                        // A candidate with an end at anchorPoint is not taken as a tap.
                        if (dist1 >= connectionTolerance && dist2 >= connectionTolerance)
                        {
                            // Check to see if tapping the pipe
                            var perpendicularDistance1 = lineSegment.GetPerpendicularDistance(otherConnectionPoints[0]);
                            var perpendicularDistance2 = lineSegment.GetPerpendicularDistance(otherConnectionPoints[1]);
                            // When both distances are equal the strict comparison picks point 1 as
                            // the touching end and point 0 as the base.
                            var shortestPerpendicularDistance = perpendicularDistance1 < perpendicularDistance2 ? perpendicularDistance1 : perpendicularDistance2;

                            if (shortestPerpendicularDistance <= connectionTolerance)
                            {
                                var shortestPoint = perpendicularDistance1 < perpendicularDistance2 ? otherConnectionPoints[0] : otherConnectionPoints[1];
                                var basePoint = perpendicularDistance1 < perpendicularDistance2 ? otherConnectionPoints[1] : otherConnectionPoints[0];
                                var xAxisBaseVector = basePoint - shortestPoint;
                                // The connection point is placed 45% of the way from the touching
                                // end to the other end. For a tap running from (0,0,0) on the pipe
                                // to (0,10,0), the point is (0,4.5,0).
                                var vectorReducedByCoefficient = xAxisBaseVector.Length * .45;
                                connections.Add(new Connection()
                                {
                                    Connectable1 = connectable,
                                    Connectable2 = locatedConnectable,
                                    ConnectionType = ConnectionType.Tap,
                                    Point = shortestPoint + xAxisBaseVector.Normal * vectorReducedByCoefficient
                                });
                            }
                        }
                    }
                }
            }

            return connections;
        }

        /// <summary>
        /// Pairs are tried in order, points of the first list outer, and the first pair no farther
        /// apart than the tolerance wins. For example, with a tolerance of 0.01, (0,0,0) against
        /// (0.005,0,0) matches and yields (0,0,0). A new Point with the coordinates of the first
        /// list's point is returned, so the connection does not share that instance.
        /// </summary>
        private bool FindConnectionPoint(List<Point> connectionPoints1, List<Point> connectionPoints2, out Point connectionPoint)
        {

            foreach (var cp1 in connectionPoints1)
            {
                foreach (var cp2 in connectionPoints2)
                {
                    if ((cp2 - cp1).Length <= connectionTolerance)
                    {
                        connectionPoint = new Point()
                        {
                            X = cp1.X,
                            Y = cp1.Y,
                            Z = cp1.Z
                        };
                        return true;
                    }
                }
            }

            connectionPoint = null;
            return false;
        }

        /// <summary>
        /// NoHangers turns this into a no-op. Otherwise a segment is drawn from point 0 to each
        /// other point, and hangers crossing any segment are gathered. OnlyCenteredHangers keeps
        /// only attachments whose AttachmentPoint lies closer than the tolerance to that segment.
        /// Any other filter keeps every attachment found.
        /// </summary>
        private void SelectAttachmentsForConnectable(Point anchorPoint, IConnectable connectable, AttachmentFilter attachmentFilter)
        {
            if (attachmentFilter != AttachmentFilter.NoHangers)
            {
                var attachments = new List<IAttachment>();
                var connectionPoints = connectable.GetConnectionPoints();
                // With fewer than two points no segment exists, and an empty list is appended.
                if (connectionPoints.Count > 1)
                {
                    for (int i = 1; i < connectionPoints.Count; i++)
                    {
                        var lineSegment = new LineSegment(connectionPoints[0], connectionPoints[i]);
                        var located = locator.GetEntitiesIntersectingLine(lineSegment).Where(x => x.IsHanger);
                        if (located.Any())
                        {
                            if (attachmentFilter == AttachmentFilter.OnlyCenteredHangers)
                            {
                                // Include hangers that are aligned with the line generated by the pipe 
                                // if the connectable is a pipe
                                foreach (var lc in located)
                                {
                                    if (lc is IAttachment)
                                    {
                                        var attachment = lc as IAttachment;
                                        var attachmentPoint = attachment.AttachmentPoint;
                                        if (lineSegment.GetPerpendicularDistance(attachmentPoint) < connectionTolerance)
                                        {
                                            attachments.Add(attachment);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                foreach (var lc in located)
                                {
                                    if (lc is IAttachment)
                                    {
                                        attachments.Add(lc as IAttachment);
                                    }
                                }
                            }

                        }
                    }
                }
                // The new attachments are appended after any already present, nearest to
                // anchorPoint first; a hanger crossed by more than one segment is added once per
                // segment.
                connectable.Attachments.AddRange(attachments.OrderBy(x => x.AttachmentPoint.DistanceTo(anchorPoint)));
            }
        }
    }
}
