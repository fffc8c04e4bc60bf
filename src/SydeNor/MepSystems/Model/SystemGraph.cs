/*
 * Holds a tree of SystemNode objects rooted at SystemNode and answers questions about it:
 * flattened line segments, the connectables it reaches, totals along the root chain and text
 * dumps. Each node carries an anchor connectable, an ordered list of single connections and child
 * nodes, and the walks visit a node's single connections before recursing depth-first into its
 * children. Prune narrows the tree in place to the path leading to one end connectable, using
 * FindNodeWithAnchorConnectable to locate it and PruneSiblingsFromParentGraph to cut other
 * branches, so later lookups see only that path. Connectables are matched by UniqueId throughout.
 */
using SydeNor.MepSystems.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SydeNor.MepSystems.Model
{
    [Serializable]
    public class SystemGraph
    {
        /// <summary>
        /// GetAllSystemLines, GetFirstConnectableUniqueId, LastConnectable, the totals and the text
        /// outputs give empty, null or zero results when this is null, while the connectable
        /// collections and Prune need it set.
        /// </summary>
        public SystemNode SystemNode { get; set; }


        /// <summary>
        /// Emits one segment per parent-to-child edge, from the parent's AnchorPoint to the
        /// child's, so a tree of n nodes yields n − 1 segments and single connections add none.
        /// </summary>
        public List<LineSegment> GetAllSystemLines()
        {
            List<LineSegment> lines = new List<LineSegment>();
            this.GetNestedLines(this.SystemNode, lines);
            return lines;
        }


        /// <summary>
        /// Each edge is added before the child's subtree is walked, so a child's segments follow
        /// the segment that leads into it.
        /// </summary>
        private void GetNestedLines(SystemNode parentNode, List<LineSegment> lines)
        {
            if (parentNode != null)
            {
                foreach (SystemNode child in parentNode.ChildNodes)
                {
                    lines.Add(new LineSegment(parentNode.AnchorPoint, child.AnchorPoint));
                    GetNestedLines(child, lines);
                }
            }
        }


        /// <summary>
        /// This method is used when we to create a SystemGraph to use as the Start of a Pull.
        /// </summary>
        /// <returns></returns>
        public string GetFirstConnectableUniqueId()
        {
            // An empty string, not null, comes back when there is no root or the root has no
            // anchor.
            if (this.SystemNode != null && this.SystemNode.AnchorConnectable != null)
            {
                return this.SystemNode.AnchorConnectable.UniqueId;
            }
            return string.Empty;
        }


        public List<string> GetAllConnectableUniqueIds()
        {
            List<string> uniqueIds = new List<string>();
            // The ids follow the SortedSet ordering, not traversal order, and connectables its
            // comparer treats as equal appear once; GetAllConnectablesInOrder keeps traversal
            // order.
            SortedSet<IConnectable> connectables = new SortedSet<IConnectable>();
            this.GetNestedConnectables(this.SystemNode, connectables);
            foreach (IConnectable connectable in connectables)
            {
                uniqueIds.Add(connectable.UniqueId);
            }
            return uniqueIds;
        }


        public ICollection<IConnectable> GetAllConnectables()
        {
            // The SortedSet itself is returned as an ICollection, ordered and deduplicated the
            // same way as GetAllConnectableUniqueIds.
            SortedSet<IConnectable> connectables = new SortedSet<IConnectable>();
            this.GetNestedConnectables(this.SystemNode, connectables);
            return connectables;
        }


        /// <summary>
        /// Used to get all connectables before tree has been pruned.
        /// </summary>
        /// <returns></returns>
        public List<IConnectable> GetAllConnectablesInOrder()
        {
            List<IConnectable> connectables = new List<IConnectable>();
            // Preorder walk: at each node its single connections come first, then for each child
            // the child's anchor followed by that child's subtree; a UniqueId's first occurrence
            // fixes its position.
            this.GetNestedConnectablesInOrder(this.SystemNode, connectables);
            return connectables;
        }


        /// <summary>
        /// Adds every Connectable1, each non-null Connectable2 and the anchor of every descendant
        /// node; the root's own anchor enters only if it also appears in a single connection.
        /// parentNode must not be null.
        /// </summary>
        private void GetNestedConnectables(SystemNode parentNode, SortedSet<IConnectable> connectables)
        {
            foreach (Connection singleConnection in parentNode.SingleConnections)
            {
                connectables.Add(singleConnection.Connectable1);
                if (singleConnection.Connectable2 != null)
                {
                    connectables.Add(singleConnection.Connectable2);
                }
            }

            foreach (SystemNode child in parentNode.ChildNodes)
            {
                connectables.Add(child.AnchorConnectable);
                this.GetNestedConnectables(child, connectables);
            }
        }


        /// <summary>
        /// Same traversal as GetNestedConnectables but into a List, so visit order is kept and a
        /// repeated connectable stays at its first position.
        /// </summary>
        private void GetNestedConnectablesInOrder(SystemNode parentNode, List<IConnectable> connectables)
        {
            foreach (Connection singleConnection in parentNode.SingleConnections)
            {
                // Duplicates are matched by UniqueId with a linear scan, so this is quadratic in
                // graph size. Connectable1 and Connectable2 are each checked on their own.
                if (!connectables.Any(c => (c.UniqueId == singleConnection.Connectable1.UniqueId)))
                {
                    connectables.Add(singleConnection.Connectable1);
                }
                if (singleConnection.Connectable2 != null
                    && !connectables.Any(c => (c.UniqueId == singleConnection.Connectable2.UniqueId)))
                {
                    connectables.Add(singleConnection.Connectable2);
                }
            }

            foreach (SystemNode child in parentNode.ChildNodes)
            {
                if (!connectables.Any(c => (c.UniqueId == child.AnchorConnectable.UniqueId)))
                {
                    connectables.Add(child.AnchorConnectable);
                }
                this.GetNestedConnectablesInOrder(child, connectables);
            }
        }


        /// <summary>
        /// Prunes unused connectables from SystemGraph for the given End Connectable.
        /// </summary>
        /// <param name="endConnectable"></param>
        /// <returns>Returns True if it found the endConnectable and pruned it.</returns>
        public bool Prune(IConnectable endConnectable)
        {
            // Finds the first node, depth-first, whose anchor or single connections hold
            // endConnectable; a false return leaves the graph untouched.
            SystemNode node = this.FindNodeWithAnchorConnectable(this.SystemNode, endConnectable);
            if (node != null)
            {   // Prunes Siblings and all single connections up to and including last node of endConnectable.
                // Cuts every other branch between this node and the root, so the tree becomes the
                // single path down to this node.
                this.PruneSiblingsFromParentGraph(node);
                int singleConnectionIndex = -1;
                // Finds the first single connection that names endConnectable on either side; &&
                // binds tighter than ||, so each side is its own null-checked test.
                for (int i = 0; i < node.SingleConnections.Count; i++)
                {
                    if (node.SingleConnections[i].Connectable1 != null
                        && node.SingleConnections[i].Connectable1.UniqueId == endConnectable.UniqueId
                        || node.SingleConnections[i].Connectable2 != null
                        && node.SingleConnections[i].Connectable2.UniqueId == endConnectable.UniqueId)
                    {
                        singleConnectionIndex = i;
                        break;
                    }
                }
                // When there is no match, every single connection is left in place.
                if (singleConnectionIndex >= 0)
                {
                    // Walks backwards so RemoveAt does not shift entries still to be visited; with
                    // 5 connections and a match at index 2, indexes 4 and 3 are removed and 0 to 2
                    // remain, the match included.
                    for (int j = node.SingleConnections.Count - 1; j > singleConnectionIndex; j--)
                    {
                        node.SingleConnections.RemoveAt(j);
                    }
                }
                // Always prune any children off the endConnectable node...
                node.ChildNodes.Clear();
                // The new Termination child is anchored at the first point from
                // GetConnectionPoints, so endConnectable must report at least one point or First
                // throws. ParentNode is set here because adding to ChildNodes does not set it.
                node.ChildNodes.Add(new SystemNode
                {
                    AnchorConnectable = endConnectable,
                    AnchorPoint = endConnectable.GetConnectionPoints().First(),
                    NodeType = NodeType.Termination,
                    ParentNode = node
                });
                return true;
            }
            return false;
        }


        /// <summary>
        /// Checks the node's anchor and then its single connections before descending, so a match
        /// higher in the tree wins over a deeper one; null comes back when nothing matches. Both
        /// arguments must be non-null.
        /// </summary>
        public SystemNode FindNodeWithAnchorConnectable(SystemNode parentNode, IConnectable connectable)
        {
            if (parentNode.AnchorConnectable != null && parentNode.AnchorConnectable.UniqueId == connectable.UniqueId)
            {
                return parentNode;
            }
            foreach (Connection singleConnection in parentNode.SingleConnections)
            {
                if (singleConnection.Connectable1 != null && singleConnection.Connectable1.UniqueId == connectable.UniqueId)
                {
                    return parentNode;
                }
                if (singleConnection.Connectable2 != null && singleConnection.Connectable2.UniqueId == connectable.UniqueId)
                {
                    return parentNode;
                }
            }
            foreach (SystemNode childNode in parentNode.ChildNodes)
            {
                SystemNode node = this.FindNodeWithAnchorConnectable(childNode, connectable);
                if (node != null)
                {
                    return node;
                }
            }
            return null;
        }


        /// <summary>
        /// Looks only at the root: the Connectable2 of its last single connection when it has any,
        /// otherwise the root anchor. The result is null when there is no root or that Connectable2
        /// is null.
        /// </summary>
        public IConnectable LastConnectable()
        {
            IConnectable connectable = null;
            if (this.SystemNode != null)
            {
                connectable = this.SystemNode.AnchorConnectable;
                if (this.SystemNode.SingleConnections != null && this.SystemNode.SingleConnections.Count > 0)
                {
                    connectable = this.SystemNode.SingleConnections[this.SystemNode.SingleConnections.Count - 1].Connectable2;
                }
            }
            return connectable;
        }


        /// <summary>
        /// Sums up the total length of all the conduits in the system graph.
        /// </summary>
        public double TotalLength
        {
            get
            {
                // Adds the root anchor and the Connectable2 of each root single connection when
                // they are IConduit; child nodes and Connectable1 values are not read. For
                // example, a 10-unit anchor conduit with connections leading to conduits of 5 and
                // 3 and to a non-conduit gives 18.
                double length = 0;
                IConnectable connectable = null;
                if (this.SystemNode != null)
                {
                    connectable = this.SystemNode.AnchorConnectable;
                    if (connectable is IConduit)
                    {
                        length += (connectable as IConduit).Length;
                    }
                    if (this.SystemNode.SingleConnections != null)
                    {
                        foreach (Connection c in this.SystemNode.SingleConnections)
                        {
                            connectable = c.Connectable2;
                            if (connectable is IConduit)
                            {
                                length += (connectable as IConduit).Length;
                            }
                        }
                    }
                }
                return length;
            }
        }


        /// <summary>
        /// Sums up the total conduit bend angle of all the conduits in the system graph.
        /// </summary>
        public double TotalBendAngle
        {
            get
            {
                // Follows the same rule as TotalLength: the root anchor plus each root single
                // connection's Connectable2, counted only when it is an IConduit.
                double bendAngle = 0;
                IConnectable connectable = null;
                if (this.SystemNode != null)
                {
                    connectable = this.SystemNode.AnchorConnectable;
                    if (connectable is IConduit)
                    {
                        bendAngle += (connectable as IConduit).BendAngle;
                    }
                    if (this.SystemNode.SingleConnections != null)
                    {
                        foreach (Connection c in this.SystemNode.SingleConnections)
                        {
                            connectable = c.Connectable2;
                            if (connectable is IConduit)
                            {
                                bendAngle += (connectable as IConduit).BendAngle;
                            }
                        }
                    }
                }
                return bendAngle;
            }
        }


        /// <summary>
        /// Climbs from childNode to the root, at each level removing siblings whose anchor UniqueId
        /// differs from childNode's; siblings with a null anchor or the same UniqueId stay.
        /// Iterating from the end keeps RemoveAt from skipping entries, and a node with no parent
        /// ends the recursion.
        /// </summary>
        private void PruneSiblingsFromParentGraph(SystemNode childNode)
        {
            if (childNode != null && childNode.ParentNode != null)
            {
                for (int i = childNode.ParentNode.ChildNodes.Count - 1; i >= 0; i--)
                {
                    if (childNode.ParentNode.ChildNodes[i].AnchorConnectable != null
                        && childNode.ParentNode.ChildNodes[i].AnchorConnectable.UniqueId != childNode.AnchorConnectable.UniqueId)
                    {
                        childNode.ParentNode.ChildNodes.RemoveAt(i);
                    }
                }
                this.PruneSiblingsFromParentGraph(childNode.ParentNode);
            }
        }


        /// <summary>
        /// Returns an empty string when there is no root, otherwise a tab-indented dump of the
        /// whole tree.
        /// </summary>
        public string OutputText()
        {
            if (this.SystemNode == null)
            {
                return "";
            }
            StringBuilder stringBuilder = new StringBuilder();
            this.RecursiveOutputText(stringBuilder, this.SystemNode, 0);
            return stringBuilder.ToString();
        }


        /// <summary>
        /// Writes the node at indentLevel tabs, then its single connections one tab deeper, then
        /// recurses into each child at that deeper level. For example, the root sits at 0 tabs, its
        /// connections and child nodes at 1 tab, and a child's connections at 2.
        /// </summary>
        private void RecursiveOutputText(StringBuilder stringBuilder, SystemNode node, int indentLevel)
        {
            stringBuilder.Append(new string('\t', indentLevel)).Append(node).AppendLine();
            foreach (Connection connection in node.SingleConnections)
            {
                stringBuilder.Append(new string('\t', indentLevel + 1)).Append(connection).AppendLine();
            }
            foreach (SystemNode child in node.ChildNodes)
            {
                this.RecursiveOutputText(stringBuilder, child, indentLevel + 1);
            }
        }


        /// <summary>
        /// Builds a one-line summary only when the root's anchor is an IConduit and returns empty
        /// otherwise; it starts with a newline and prints coordinates to two decimals, so
        /// AnchorPoint must be set.
        /// </summary>
        public string OutputTextShort()
        {
            if (this.SystemNode == null
                || this.SystemNode.AnchorConnectable == null
                || !(this.SystemNode.AnchorConnectable is IConduit))
            {
                return "";
            }
            return "\nSYSTEM:  Location=" + this.SystemNode.AnchorPoint.X.ToString("F2") + ", " + this.SystemNode.AnchorPoint.Y.ToString("F2")
                + ", " + this.SystemNode.AnchorPoint.Z.ToString("F2") + "  Type=" + this.SystemNode.AnchorConnectable.Description
                + "  " + (this.SystemNode.AnchorConnectable as IConduit).RunDescription;
        }
    }
}
