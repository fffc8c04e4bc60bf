/*
 * Represents a steel anchor in the report. It can be built from a model element with its catalog
 * component, or from explicit shear and tension demand and capacity numbers, and both constructors
 * pass their arguments unchanged to AnchorInfoBase.
 */
using Autodesk.Revit.DB;

namespace MelleVik.HELPERS.Reports.Models.EngineeringInfo
{
    internal class SteelAnchorInfo : AnchorInfoBase
    {
        public SteelAnchorInfo(AssemblyInfoBase hangerInfo, Element componentInstance, HangerComponent hangerComponent, string hangerAssemblyID)
            : base(hangerInfo, componentInstance, hangerComponent, hangerAssemblyID)
        {
        }

        public SteelAnchorInfo(double shearDemand, double shearCapacity, double tensionDemand, double tensionCapacity)
            : base(shearDemand, shearCapacity, tensionDemand, tensionCapacity)
        {
        }
    }
}
