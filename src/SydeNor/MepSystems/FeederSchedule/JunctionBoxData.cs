/*
 * Holds a junction box's element id and whether it is spliced.
 */
namespace SydeNor.MepSystems.FeederSchedule
{
    public class JunctionBoxData
    {
        public string ElementId { get; set; }

        public bool IsSpliced { get; set; }
    }
}
