using SydeNor.MepSystems.Geometry;
using SydeNor.MepSystems.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SydeNor.MepSystems.Services
{
    /// <summary>
    /// Walks the graph built from a picked run and gathers its attachments in path order: each
    /// straight run first, then its left, right and tap branches depth first.
    /// </summary>
    public class AttachmentAggregator
    {
        SystemGraph systemGraph;
        List<IAttachment> attachments;

        /// <summary>
        /// The graph is required; its root node may still be null, in which case GetAttachments
        /// returns an empty sequence.
        /// </summary>
        public AttachmentAggregator(SystemGraph systemGraph)
        {
            if (systemGraph == null)
            { throw new ArgumentNullException(nameof(systemGraph)); }

            this.systemGraph = systemGraph;
            attachments = new List<IAttachment>();
        }

        /// <summary>
        /// Each call rebuilds the branch tree and clears the working list, so repeated calls give
        /// the same result. Distinct drops attachments reached from more than one node and keeps
        /// the first occurrence, so the earlier path position wins.
        /// </summary>
        public IEnumerable<IAttachment> GetAttachments()
        {
            var list = new List<IAttachment>();
            if(systemGraph.SystemNode != null)
            {
                Collect(systemGraph.SystemNode);
                list.AddRange(attachments);
            }
            return list.Distinct();
        }

        private void Collect(SystemNode node)
        {
            // Clearing here keeps attachments from an earlier call out of this result.
            attachments.Clear();
            if (node != null)
            {
                var startBranch = new Branch(BranchDirection.Straight, node);
                RecursivelyTraverseNodesForBranches(node, startBranch);
                // Branches must be fully built before processing, because ProcessStraightPath
                // reads ChildBranches filled by the traversal above.
                ProcessBranch(startBranch);
            }
        }

        private void ProcessBranch(Branch currentBranch)
        {
            var childBranches = ProcessStraightPath(currentBranch);
            foreach (var childBranch in childBranches)
            {
                ProcessBranch(childBranch);
            }
        }

        /// <summary>
        /// Processes a sequence of branches that only have straight direction ranging from the
        /// provided branch until there are no more straight branches.
        /// </summary>
        /// <remarks>If the branch has child branches with directions that are Left or Right, or child
        /// branches that start at a tap, then those child branches are returned. Other straight child
        /// branches are always processed and are not included in the list of branches to be returned.
        /// If there are no such child branches, then an empty list is returned.</remarks>
        /// <param name="currentBranch">The branch at which to begin processing a straight path</param>
        /// <returns>The child branches that have a non-straight direction or start at a tap.</returns>
        private List<Branch> ProcessStraightPath(Branch currentBranch)
        {
            var childBranches = new List<Branch>();
            while (currentBranch != null)
            {
                // Attachments of the current straight segment are added before any side branch is
                // processed, which keeps the output in path order.
                CollectAttachments(currentBranch);

                foreach (var childBranch in currentBranch.ChildBranches)
                {
                    // Tap branches are deferred even when straight, so a tap in line with the run
                    // does not get processed as its continuation.
                    if (childBranch.BranchDirection != BranchDirection.Straight || childBranch.SystemNode.NodeType == NodeType.TapBranch)
                    { childBranches.Add(childBranch); }
                }

                // Only the first qualifying straight child is followed; any further straight
                // non-tap children of the same branch are neither followed nor returned.
                currentBranch = GetNextStraightBranch(currentBranch);
            }

            return childBranches;
        }

        /// <summary>
        /// Collects attachments that are defined by the branch. This method does not collect
        /// attachments of child branches.
        /// </summary>
        /// <param name="currentBranch">The branch from which to collect attachments</param>
        private void CollectAttachments(Branch currentBranch)
        {
            RecursivelyCollectAttachments(currentBranch.SystemNode);
        }

        /// <summary>
        /// Gets a branch with a straight direction after searching the child branches of the provided branch.
        /// </summary>
        /// <param name="CurrentBranch">The branch to search for straight child branches.</param>
        /// <returns>A branch that has a straight direction</returns>
        private Branch GetNextStraightBranch(Branch CurrentBranch)
        {
            foreach (var childBranch in CurrentBranch.ChildBranches)
            {
                // This test must stay the exact complement of the one in ProcessStraightPath, or a
                // branch would be processed twice or never.
                if (childBranch.BranchDirection == BranchDirection.Straight && childBranch.SystemNode.NodeType != NodeType.TapBranch)
                { return childBranch; }
            }
            return null;
        }

        

        /// <summary>
        /// Recursively traverses a node's child nodes creating branches as necessary.
        /// </summary>
        /// <param name="node">The node from which to traverse to child branches.</param>
        /// <param name="branch">The current branch to which child nodes are evaluated at.</param>
        private void RecursivelyTraverseNodesForBranches(SystemNode node, Branch branch)
        {
            // A node with no children ends the branch and adds nothing to it.
            if (node.ChildNodes.Count > 0)
            {
                // A single child node satisfies a straight path most likely as the result of a cut length.
                // This should be accounted for when drawing in case the maximum cut length is reached.
                if(node.ChildNodes.Count == 1 && node.NodeType != NodeType.Branch && node.NodeType != NodeType.TapBranch)
                {
                    RecursivelyTraverseNodesForBranches(node.ChildNodes[0], branch);
                    return;
                }

                // Recursively iterate over the current child nodes to determine 
                // the opening direction and deviation of the child branches.
                foreach (var childBranch in GetBranches(node))
                {
                    RecursivelyTraverseNodesForBranches(childBranch.SystemNode, childBranch);
                    // The child branch is filled before it is attached, so its subtree is complete
                    // when the parent sees it.
                    branch.ChildBranches.Add(childBranch);
                }
            }
        }

        /// <summary>
        /// Recursively collect attachments from nodes that are within a straight path.
        /// </summary>
        /// <remarks>This method will not collect attachments from nodes that have a non-straight path direction.</remarks>
        
        private void RecursivelyCollectAttachments(SystemNode node)
        {
            if (node.AnchorConnectable != null)
            {
                // The collection of nodes has been ordered from closest to furthest from the anchor connection
                // Collect the attachments to the list.
                this.attachments.AddRange(node.AnchorConnectable.Attachments);
            }


            if (node.SingleConnections.Any())
            {
                // When only a single connection is defined, it is safe to assume that the list of single connections
                // satisfies the requirements in order to create the pipe extrusions.
                foreach (var conn in node.SingleConnections)
                {
                    // Only Connectable1 of each connection is read here, so the far end of the
                    // chain is picked up separately below.
                    attachments.AddRange(conn.Connectable1.Attachments);
                }

                // Collect child attachments from the last connectable's attachments.
                var lastConnectable = node.SingleConnections.Last().Connectable2;
                if (lastConnectable != null)
                { this.attachments.AddRange(lastConnectable.Attachments); }
            }

            // Recursively traverse each child node that has a direction of straight.
            var nodeBranches = GetBranches(node);
            foreach (var branch in nodeBranches)
            {
                if (branch.BranchDirection == BranchDirection.Straight && branch.SystemNode.NodeType != NodeType.TapBranch)
                {
                    RecursivelyCollectAttachments(branch.SystemNode);
                }
            }
        }

        /// <summary>
        /// Evaluates the visible construct of the node and determines the branches that are created
        /// by any child nodes. Using the initial node's point and anchor connectable, the method determines
        /// a normalized vector indicating the directional path that the visible construct lies.
        /// </summary>
        /// <param name="node">The node from which to search for child branches.</param>
        /// <returns>A collection of branches ordered from straight, left, right, in that order.</returns>
        private IEnumerable<Branch> GetBranches(SystemNode node)
        {
            // Top level branches are branches that are being added at the current level.
            List<Branch> branches = new List<Branch>();

            // The normalized vector that indicates the last direction of the construct.
            Point anchorPoint = node.AnchorPoint;
            // The reference direction runs from this node towards its parent's anchor. A root with
            // single connections uses the first connection point instead, and any other root uses
            // another connection point of its own connectable.
            Point fromPoint = null;

            if (node.ParentNode != null)
            {
                anchorPoint = node.ParentNode.AnchorPoint;
                fromPoint = node.AnchorPoint;
            }
            else if (node.SingleConnections.Count > 0)
            {
                // The AnchorPoint is not always representative of the point of 
                // origin when traversing sections of connectables that only have 
                // a single connection. Using the connection's point, the method
                // is able to determine the correct vector.
                fromPoint = node.SingleConnections[0].Point;
            }
            else
            {
                // A connectable that has more than two connection points and does not 
                // have children indicates a rare case. This section of code determines
                // the opposite connection point.
                fromPoint = node.AnchorConnectable.GetConnectionPoints().FirstOrDefault(x => x != anchorPoint);
            }

            // If fromPoint equals anchorPoint or none is found, the direction is degenerate; the
            // result then depends on how Vector and Point handle a zero length or null.
            Vector refNormal = (anchorPoint - fromPoint).Normal;

            foreach (var childNode in node.ChildNodes)
            {
                Vector childNormal = (node.AnchorPoint - childNode.AnchorPoint).Normal;
                var dot = refNormal.DotProduct(childNormal);

                // A tolerance of 0.001 on 1 - |dot| accepts children within about 2.6 degrees of
                // the run, whether pointing forwards or backwards. A child at the same point as
                // its parent has no direction and is counted as straight.
                if (1.0 - Math.Abs(dot) < 0.001 || node.AnchorPoint == childNode.AnchorPoint)
                {
                    // The dot product indicates that the line is either perfectly overlapping another node
                    // or splits the node in a straight path.
                    // 
                    // The node is in the same direction as the previous data added in the list.  Add to the list of nodes that we will want to build.
                    branches.Add(new Branch(BranchDirection.Straight, childNode));
                }
                else
                {
                    var crossNormal = refNormal.CrossProduct(childNormal);
                    var refZAxis = Vector.ZAxis;
                    // The vertical axis decides left and right when the turn is in a horizontal
                    // plane. For a vertical turn the X or Y axis is used instead, so the sign test
                    // stays meaningful.
                    if (!crossNormal.IsParallelTo(refZAxis, 0.1))
                    {
                        // With tolerance 0.293 the X axis is chosen when the cross product lies
                        // close to X; otherwise Y is used.
                        if (crossNormal.IsParallelTo(Vector.XAxis, 0.293))
                        { refZAxis = Vector.XAxis; }
                        else
                        { refZAxis = Vector.YAxis; }
                    }

                    // Determine whether the opening is to the Left or the Right.
                    var openingDot = crossNormal.DotProduct(refZAxis);
                    // A negative component along the chosen axis is treated as a right-hand
                    // opening, and zero counts as left.
                    if (openingDot < 0)
                    {
                        // Opened to the Right.
                        branches.Add(new Branch(BranchDirection.Right, childNode));
                    }
                    else
                    {
                        // Opened to the Left
                        branches.Add(new Branch(BranchDirection.Left, childNode));
                    }
                }
            }

            // Sorting by the enum value gives straight, then left, then right, as the summary
            // states. This is why straight children are visited first in
            // RecursivelyCollectAttachments.
            return branches.OrderBy(x => (int)x.BranchDirection);
        }

        
        private void RecursivelyReportBranches(Branch branch, int indentLevel)
        {
            foreach (var childBranch in branch.ChildBranches)
            {
                RecursivelyReportBranches(childBranch, indentLevel + 1);
            }
        }
    }
}
