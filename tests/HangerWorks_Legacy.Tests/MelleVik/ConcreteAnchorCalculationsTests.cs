using System;
using MelleVik.HELPERS;
using MelleVik.HELPERS.Reports.Models;
using MelleVik.HELPERS.Reports.Models.EngineeringInfo;
using SydeNor.Data;
using Xunit;

namespace HangerWorks_Legacy.Tests.MelleVik
{
    /// <summary>
    /// A Generic catalog anchor's capacities from the single-anchor workbook (ACI 318-14 Chapter 17,
    /// allowable loads: design strength / 1.4), in kg.
    /// </summary>
    [Collection(EngineeringCalculationsTests.StartedApp)]
    public class ConcreteAnchorCalculationsTests
    {
        public ConcreteAnchorCalculationsTests()
        {
            EngineeringCalculationsTests.StartApp();
            GlobalSettings.Instance.IsCalculationEnabled = true;
        }

        const double kg = 0.45359237;

        /// <summary> The 3/8 in cast-in anchor in 2500 psi cracked normalweight concrete, 3.25 in thick. </summary>
        private static ConcreteAnchorInfo anchorInfo(string deckProfile, bool isSeismic) =>
            EngineeringCalculations.GetConcreteAnchorInfo(
                HangerComponentCatalogManager.Instance.GetHangerComponent("Generic", "Anchor", "Cast-In Anchor 3/8 in"),
                "Normalweight", "Cracked", 2500, deckProfile, 3.25, "None or < #4 bars", isSeismic, 0,
                10, "No (Condition B)", "ASTM A36 Grade 36", "No", 100, "No (Condition B)");

        /// <summary> Tension: concrete breakout governs; shear: the rod's steel (ASME B1.1 area, A36). </summary>
        [Fact]
        public void ACastInAnchorInAWoodFormedSlabHasItsACI318Capacities()
        {
            var info = anchorInfo("Wood Formed", false);
            double ase = Math.PI / 4 * Math.Pow(0.375 - 0.9743 / 16, 2);
            // 17.4.2: phi 0.70 x kc 24 x sqrt(2500) x hef 2^1.5, / 1.4
            Assert.Equal(0.70 * 24 * Math.Sqrt(2500) * Math.Pow(2, 1.5) / 1.4 * kg, info.TensionCapacity, 6);
            // 17.5.1: phi 0.65 x 0.6 Ase futa, / 1.4
            Assert.Equal(0.65 * 0.6 * ase * 58000 / 1.4 * kg, info.ShearCapacity, 6);
            Assert.Equal(0.75 * ase * 58000 / 1.4, info.SteelTensionCapacity, 6);
            Assert.Equal(("Ductile", "Generic Cast-In Anchor", 2.0, 1.5, ""), (info.Ductility, info.Family, info.EffectiveEmbedment, info.MinimumAnchorSpacing, info.ESRNumber));
            Assert.Equal(100 / info.TensionCapacity, info.TensionDCR, 6);
        }

        /// <summary>
        /// The steel deck soffit takes 0.8 of the steel's shear (17.5.1.3); seismic, 0.75 of the
        /// concrete breakout in tension (17.2.3.4.4), and the shear stays.
        /// </summary>
        [Fact]
        public void TheSteelDeckSoffitAndSeismicReduceTheirCapacities()
        {
            var wood = anchorInfo("Wood Formed", false);
            var soffit = anchorInfo("Steel Deck Soffit", false);
            Assert.Equal(0.8 * wood.ShearCapacity, soffit.ShearCapacity, 6);
            Assert.Equal(wood.TensionCapacity, soffit.TensionCapacity, 6);

            var seismic = anchorInfo("Wood Formed", true);
            Assert.Equal(0.75 * wood.TensionCapacity, seismic.TensionCapacity, 6);
            Assert.Equal(wood.ShearCapacity, seismic.ShearCapacity, 6);
            Assert.Equal(0.75 * soffit.TensionCapacity, anchorInfo("Steel Deck Soffit", true).TensionCapacity, 6);
        }
    }
}
