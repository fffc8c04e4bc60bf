/*
 * Holds a minimum and maximum point pair; both stay null until a caller assigns them.
 */
namespace SydeNor.MepSystems.Geometry
{
    public class Extents
    {
        public Point Minimum { get; set; }
        public Point Maximum { get; set; }


        public Extents()
        {
            this.Minimum = null;
            this.Maximum = null;
        }
    }


}
