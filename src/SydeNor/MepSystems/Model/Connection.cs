/*
 * Links one or two connectables at a point and records a connection type; Connectable2 may be
 * null.
 */
using SydeNor.MepSystems.Geometry;
using System;

namespace SydeNor.MepSystems.Model
{
    [Serializable]
    public class Connection
    {
        public ConnectionType ConnectionType { get; set; }
        public Point Point { get; set; }
        public IConnectable Connectable1 { get; set; }
        public IConnectable Connectable2 { get; set; }


        public override string ToString()
        {
            // Connectable1 must be set; a missing Connectable2 prints as Null.
            return string.Format("Conn. Point {0} 1:{1} 2:{2}", this.Point, 
                this.Connectable1.Description, this.Connectable2 == null ? "Null" : this.Connectable2.Description);
        }
    }
}
