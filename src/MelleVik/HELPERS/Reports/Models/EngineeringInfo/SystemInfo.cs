/*
 * Describes one system, size and material group. Its engineering inputs are taken from the
 * connectable that first formed the group. Seismic accelerations and support spacing are computed
 * only when the project enables seismic calculations; otherwise both stay null.
 */
using Autodesk.Revit.DB;
using MelleVik.MepSystems;

namespace MelleVik.HELPERS.Reports.Models.EngineeringInfo
{
    internal class SystemInfo
    {
        public int ElementId { get; set; }
        
        public string System { get; set; }

        public string Size { get; set; }

        public string Material { get; set; }

        public ConnectableInfo ConnectableInfo { get; private set; }

        public SeismicAccelerationInfo SeismicAccelerationInfo { get; private set; }

        public SeismicSpacingInfo SeismicSpacingInfo { get; private set; }

        /// <summary>
        /// Reads project settings from the connectable's own document, so every group uses the
        /// settings of the model its segment belongs to.
        /// </summary>
        public SystemInfo(ConnectableBase connectable, string system, string size, string material)
        {
            var projectSettings = ProjectSettings.Instance(connectable.Element.Document);
            this.System = system;
            this.Size = size;
            this.Material = material;

            ConnectableInfo = new ConnectableInfo(connectable);
            // When seismic calculations are disabled, SeismicAccelerationInfo and
            // SeismicSpacingInfo remain null, and readers must allow for that.
            if (projectSettings.IsEnableSeismicCalculations)
            {
                SeismicAccelerationInfo = EngineeringCalculations.GetSeismicAccelerations(
                    ConnectableInfo.ComponentAmplificationFactor,
                    ConnectableInfo.ComponentImportanceFactor,
                    ConnectableInfo.NormalizedComponentHeight,
                    ConnectableInfo.OverStrengthFactor,
                    ConnectableInfo.ResponseModificationFactor,
                    projectSettings.SpectralAcceleration);
                // Spacing uses a simple–simple boundary condition. The project's single deflection
                // limit and its consider flag are each supplied to both of their paired arguments.
                SeismicSpacingInfo = EngineeringCalculations.GetSeismicSupportSpacing(
                    EngineeringCalculations.BoundaryConditionType.SimpleSimple,
                    connectable,
                    projectSettings.SeismicDeflectonLimit,
                    projectSettings.SeismicDeflectonLimit,
                    projectSettings.ConsiderDeflectionLimit,
                    projectSettings.ConsiderDeflectionLimit,
                    ConnectableInfo.NormalizedComponentHeight,
                    projectSettings.SeismicMaximumParallelOffset,
                    projectSettings.SeismicMaximumTransverseSpacing,
                    projectSettings.SpectralAcceleration);
            }

            // Holds the integer id of the element that formed the group.
            ElementId = connectable.Element.Id.IntegerValue;
        }
    }
}
