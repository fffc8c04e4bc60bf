/*
 * Checks RayTracer.FindNearestPointOnElementAbovePoint against a slab and a beam stacked above a
 * point at Z 9, and whether the hit counts as structural steel.
 */
using Autodesk.Revit.DB;
using MelleVik.HELPERS;
using Xunit;
using Models = HangerWorks_Legacy.Tests.Commands.Models;

namespace HangerWorks_Legacy.Tests.MelleVik
{
    /// <summary> The structure a hanger is anchored to: the nearest concrete or steel straight above its point. </summary>
    public class RayTracerTests
    {
        /// <summary>
        /// Each element is placed at its Z with a Width of 2, so the one placed at 12 is hit at 11.
        /// </summary>
        static Document model(double slabZ, double beamZ, string beamMaterial = "Steel") => Models.Open(@"{
  'title': 'Structure', 'levels': [ { 'name': 'Level 1', 'elevation': 0 } ],
  'families': [
    { 'name': 'Slab', 'category': 'OST_Floors', 'symbols': [ { 'name': 'Concrete', 'parameters': { 'Width': 2 } } ] },
    { 'name': 'Beam', 'category': 'OST_StructuralFraming', 'symbols': [ { 'name': 'W8', 'parameters': { 'Width': 2, 'MATERIAL_ID_PARAM': '" + beamMaterial + @"' } } ] } ],
  'instances': [ { 'family': 'Slab', 'symbol': 'Concrete', 'location': [0, 0, " + slabZ + @"] }, { 'family': 'Beam', 'symbol': 'W8', 'location': [0, 0, " + beamZ + @"] } ]
}");

        [Fact]
        public void TheNearerOfSlabAndBeamAboveIsTheAnchorPoint()
        {
            var slabBelowBeam = new RayTracer(model(12, 15)).FindNearestPointOnElementAbovePoint(new XYZ(0, 0, 9), 1, 10);
            Assert.Equal(11, slabBelowBeam.NearestPoint.Z, 6);
            // The slab is the nearer element, so its concrete gives no steel flag.
            Assert.False(slabBelowBeam.IsStructuralSteel);
            Assert.Equal("Slab", ((FamilyInstance)slabBelowBeam.NearestElement).Symbol.FamilyName);

            var beamBelowSlab = new RayTracer(model(15, 12)).FindNearestPointOnElementAbovePoint(new XYZ(0, 0, 9), 1, 10);
            Assert.Equal(11, beamBelowSlab.NearestPoint.Z, 6);
            // Now the steel beam is the one at 12 and is hit at the same height.
            Assert.True(beamBelowSlab.IsStructuralSteel);

            var concreteBeamBelowSlab = new RayTracer(model(15, 12, "Concrete, Cast-in-Place")).FindNearestPointOnElementAbovePoint(new XYZ(0, 0, 9), 1, 10);
            // A beam whose material is concrete is not counted as steel.
            Assert.False(concreteBeamBelowSlab.IsStructuralSteel);
        }

        [Fact]
        public void StructureBeyondTheReachIsReportedWithoutAnElement()
        {
            // With the last argument at 1 the hit at 11 lies 2 ft above the point, beyond that
            // reach: the point is still returned, but without an element.
            var result = new RayTracer(model(12, 15)).FindNearestPointOnElementAbovePoint(new XYZ(0, 0, 9), 1, 1);
            Assert.Equal(11, result.NearestPoint.Z, 6);
            Assert.Null(result.NearestElement);
        }
    }
}
