/*
 * Pairs a direction with a SystemNode and holds child branches plus a Visited flag that starts
 * false.
 */
using System;
using System.Collections.Generic;

namespace SydeNor.MepSystems.Model
{
    [Serializable]
    public class Branch
    {
        public BranchDirection BranchDirection { get; set; }
        public SystemNode SystemNode { get; set; }


        public List<Branch> ChildBranches { get; private set; }
        public bool Visited { get; set; }


        public Branch(BranchDirection branchDirection, SystemNode systemNode)
        {
            this.BranchDirection = branchDirection;
            this.SystemNode = systemNode;
            this.ChildBranches = new List<Branch>();
            this.Visited = false;
        }


        public override string ToString()
        {
            // Prints the type name, the direction and the anchor coordinates to four decimals, so
            // SystemNode and its AnchorPoint must be set.
            return string.Format("{0} {1} {2:0.0000},{3:0.0000},{4:0.0000}", this.GetType().Name,
                this.BranchDirection, this.SystemNode.AnchorPoint.X, this.SystemNode.AnchorPoint.Y,
                this.SystemNode.AnchorPoint.Z);
        }
    }
}
