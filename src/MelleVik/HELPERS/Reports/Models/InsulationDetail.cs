/*
 * Holds an insulation type's name, its density and whether its thickness is added to the system.
 */
using System.Runtime.CompilerServices;

namespace MelleVik.HELPERS.Reports.Models
{
    public class InsulationDetail
    {
        public string Name { get; set; }
        public double Density { get; set; }
        public bool AddThicknessToSystem { get; set; } = true;

        public InsulationDetail()
        {
            // Default density equivalent to 1 pounds / cubic foot.
            Density = 0.45359236999974810;
        }

        /// <summary>
        /// Copies all three values; the initializer's true is overwritten by other's flag.
        /// </summary>
        public InsulationDetail(InsulationDetail other)
        {
            Name = other.Name;
            Density = other.Density;
            AddThicknessToSystem = other.AddThicknessToSystem;
        }
    }
}
