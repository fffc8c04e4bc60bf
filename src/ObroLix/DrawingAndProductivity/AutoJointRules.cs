using System.Collections.Generic;

namespace ObroLix.DrawingAndProductivity
{
    /// <summary> How straights are split with joints: the length range in feet, whether couplings go in, and the services done. </summary>
    internal class AutoJointRules
    {
        public double MaxLengthInFeet { get; set; }
        public double MinLengthInFeet { get; set; }
        public bool InsertCouplings { get; set; }
        public List<string> AllowedServiceNames { get; set; } = new List<string>();
    }
}
