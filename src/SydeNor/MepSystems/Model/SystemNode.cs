/*
 * Represents one node of a SystemGraph tree: an anchor connectable at an anchor point, the ordered
 * single connections held at this node, child nodes and a back link to the parent.
 */
using SydeNor.MepSystems.Geometry;
using System;
using System.Collections.Generic;

namespace SydeNor.MepSystems.Model
{
    [Serializable]
    public class SystemNode
    {
        public Point AnchorPoint { get; set; }
        public IConnectable AnchorConnectable { get; set; }
        public bool IsConnectableTypeChange { get; set; }
        public NodeType NodeType { get; set; }
        public SystemNode ParentNode { get; set; }


        public List<SystemNode> ChildNodes { get; private set; }
        public List<Connection> SingleConnections { get; private set; }


        public SystemNode()
        {
            // Both lists are created here and have private setters, so they are changed in place
            // rather than replaced; NodeType defaults to Normal and ParentNode is left for the
            // caller to link.
            this.ChildNodes = new List<SystemNode>();
            this.SingleConnections = new List<Connection>();
            this.NodeType = NodeType.Normal;
        }


        public override string ToString()
        {
            // A null anchor prints as Null, but AnchorPoint must be set.
            return string.Format("'{0}' ({1:0.0000},{2:0.0000},{3:0.0000}) NodeType:{4}",
                this.AnchorConnectable == null ? "Null" : this.AnchorConnectable.Description,
                this.AnchorPoint.X, this.AnchorPoint.Y, this.AnchorPoint.Z, this.NodeType);
        }
    }
}
