/*
 * Plain holder of a node's level, zone and room text.
 */
namespace SydeNor.MepSystems.Electrical
{
    public class LocationInformation
    {
        public string Level { get; set; }
        public string Zone { get; set; }
        public string Room { get; set; }
    }
}
