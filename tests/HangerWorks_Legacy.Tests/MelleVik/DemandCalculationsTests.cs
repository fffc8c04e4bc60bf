using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using BradeLia.Maths.Units;
using MelleVik.HELPERS;
using MelleVik.HELPERS.Reports.Models;
using MelleVik.MepSystems;
using SydeNor.Data;
using Xunit;
using MelleVik.HELPERS.Reports.ParameterDefinitions;
using static MelleVik.HELPERS.EngineeringCalculations;
using ConnectableInfo = MelleVik.HELPERS.Reports.Models.EngineeringInfo.ConnectableInfo;
using Models = HangerWorks_Legacy.Tests.Commands.Models;

namespace HangerWorks_Legacy.Tests.MelleVik
{
    /// <summary>
    /// The demand workbook's calculations (PDARevitDemandCalculations_rev28.xlsx), each through the
    /// method that reads it, against hand calculations from the inputs (lb, in, psi).
    /// </summary>
    [Collection(EngineeringCalculationsTests.StartedApp)]
    public class DemandCalculationsTests
    {
        const double Cos45 = 0.70710678118654757;
        // SDS 1.0, ap 2.5, Rp 6, Ip 1.5, z/h 0.5: Fp/Wp = 0.4·2.5·1.0·(1 + 2·0.5)/(6/1.5), within 0.3·1.5 and 1.6·1.5.
        const double Fp = 0.4 * 2.5 * 1.0 * (1 + 2 * 0.5) / (6 / 1.5), Omega0 = 2.5, Av = 0.2 * 1.0;

        public DemandCalculationsTests()
        {
            EngineeringCalculationsTests.StartApp();
            GlobalSettings.Instance.IsCalculationEnabled = true;
        }

        static double Kg(double lb) => new Weight(lb, BRADELIA_WeightUnits.PoundsMass).ConvertTo(BRADELIA_WeightUnits.Kilograms);

        /// <summary>
        /// A 2 in pipe with the seismic factors above and the shared parameters bound, in an open
        /// transaction, in a project with seismic calculations on. ProjectSettings.Instance can't
        /// finish under Mono, so the settings are put in its cache.
        /// </summary>
        static PipeConnectable SeismicPipe()
        {
            Document doc = Models.Open(@"{ 'levels': [ { 'name': 'L1', 'elevation': 0 } ],
  'curveTypes': [ { 'name': 'Standard', 'kind': 'pipe', 'shape': 'round' } ],
  'curves': [ { 'key': 'p', 'kind': 'pipe', 'type': 'Standard', 'level': 'L1', 'start': [0, 0, 10], 'end': [10, 0, 10],
    'diameter': 0.16666666666666666, 'parameters': { 'Diameter': 0.16666666666666666 } } ] }");
            var settings = Models.CacheSettings(doc);
            settings.IsEnableSeismicCalculations = true;
            new Transaction(doc).Start("Seismic");
            SystemParameterDefinition.CreateSharedParameters(doc);
            var pipe = new PipeConnectable(new FilteredElementCollector(doc).OfClass(typeof(Pipe)).First(), null, SystemMappingManager.Instance(doc), settings);
            pipe.ParameterDict[ParameterName.SeismicAmplificationFactor] = 2.5;
            pipe.ParameterDict[ParameterName.SeismicImportanceFactor] = 1.5;
            pipe.ParameterDict[ParameterName.SeismicOverstrengthFactor] = Omega0;
            pipe.ParameterDict[ParameterName.SeismicResponseModificationFactor] = 6.0;
            return pipe;
        }

        static Dictionary<int, T> Tier<T>(T value) => new Dictionary<int, T> { [1] = value };

        [Fact]
        public void SeismicForceIsLimitedToTheMinimumAndAmplifiedForAnchors()
        {
            // z/h = 0: Fp/Wp = 0.4·2.5·1.0·1/(6/1.5) is below Fpmin/Wp = 0.3·1.0·1.5.
            var info = GetSeismicAccelerations(2.5, 1.5, 0, Omega0, 6, 1.0);
            Assert.Equal(0.4 * 2.5 * 1.0 / (6 / 1.5), info.HorizontalAcceleration, 1e-9);
            Assert.Equal(0.3 * 1.0 * 1.5, info.HorizontalAccelerationMinMaxLimit, 1e-9);
            Assert.Equal(Omega0 * 0.3 * 1.0 * 1.5, info.AnchorHorizontalAcceleration, 1e-9);
            Assert.Equal(0.7 * 0.2 * 1.0, info.AsdVerticalAcceleration, 1e-9);
        }

        [Fact]
        public void PerpendicularBracesTakeTheForceByStaticsAndAnUnbracedDirectionIsInvalid()
        {
            var pipe = new ConnectableBase[] { SeismicPipe() };
            // Single hanger: back and front cables at 45° take 1000 lb of longitudinal weight; the
            // cable in tension lifts the rod by its vertical part, less 0.6D − 0.7Ev of 100 lb.
            GetSeismicLoadsPerpendicularForSingleHanger(1.2, LongAndTransSupportType.TensionOnlySupport, 45, pipe,
                LongAndTransSupportType.TensionOnlySupport, 45, Kg(100), Kg(1000), 0.5, 1.0, Kg(500),
                LongAndTransSupportType.TensionOnlySupport, LongAndTransSupportType.TensionOnlySupport, 45, 45,
                out bool valid, out var hanger, out var braces);
            Assert.True(valid);
            Assert.Equal(Kg(0.7 * Fp * 1000 / Cos45), braces["Back Longitudinal Seismic Support Tension"], 1e-6);
            Assert.Equal(Kg(1.2 * Omega0 * 0.7 * Fp * 1000 / Cos45 * Cos45), braces["Back Longitudinal Seismic Anchor Tension"], 1e-6);
            Assert.Equal(Kg(0.7 * Fp * 1000 - (0.6 - 0.7 * Av) * 100), hanger["Hanger Support Compression"], 1e-6);
            Assert.Equal(Kg(1.2 * (1 + 0.7 * Av) * 100), hanger["Hanger Anchor Tension"], 1e-6);

            // The same with no transverse brace but a transverse weight.
            GetSeismicLoadsPerpendicularForSingleHanger(1.0, LongAndTransSupportType.TensionOnlySupport, 45, pipe,
                LongAndTransSupportType.TensionOnlySupport, 45, Kg(100), Kg(1000), 0.5, 1.0, Kg(500),
                LongAndTransSupportType.NoSupport, LongAndTransSupportType.NoSupport, 45, 45, out valid, out _, out _);
            Assert.False(valid);

            // Trapeze: one transverse strut at the left rod takes the tier's 800 lb both ways (the
            // caller puts half in each slot); in compression it pushes the left rod down.
            var none = Tier(LongAndTransSupportType.NoSupport);
            GetSeismicLoadsPerpendicularForTrapezeHanger(1.0, none, none, Tier(45.0), Tier(45.0), pipe, none, none, Tier(45.0), Tier(45.0),
                Tier(Kg(100)), Tier(Kg(150)), 0.5, Tier(0.0), Tier(Kg(800)), 1.0,
                Tier(LongAndTransSupportType.TensionCompressionSupport), none, Tier(45.0), Tier(45.0),
                out var validByTier, out var rods, out var bracesByTier);
            Assert.True(validByTier[1]);
            Assert.Equal(Kg(0.7 * Fp * 800 / Cos45), bracesByTier[1]["Left Transverse Seismic Support Compression"], 1e-6);
            Assert.Equal(Kg((1 + 0.7 * Av) * 100 + 0.7 * Fp * 800), rods["Left Hanger Support Tension"], 1e-6);
            Assert.Equal(Kg((1 + 0.7 * Av) * 150), rods["Right Hanger Support Tension"], 1e-6);
        }

        [Fact]
        public void SplayedBracesShareEachDirectionByTheirPlanAndVerticalAngles()
        {
            var pipe = new ConnectableBase[] { SeismicPipe() };
            var t = SplayedSupportType.TensionOnlySupport;
            // Two back diagonals at 45° in plan and 45° up take the 1000 lb longitudinal weight.
            GetSeismicLoadsSplayedForSingleHanger(1.0, 45, 45, t, t, 45, 45, pipe, 45, 45, t, t, 45, 45,
                Kg(100), Kg(1000), 0.5, 1.0, Kg(400), out bool valid, out _, out var braces);
            Assert.True(valid);
            Assert.Equal(Kg(0.7 * Fp * 1000 / 2 / (Cos45 * Cos45)), braces["Back Left Diagonal Seismic Support Tension"], 1e-6);
            Assert.Equal(Kg(Omega0 * 0.7 * Fp * 1000 / 2 / Cos45), braces["Back Left Diagonal Seismic Anchor Shear"], 1e-6);

            // Trapeze: the caller puts the tier's full 400 lb transverse weight in both slots; the two
            // right diagonals (on the right rod) take it and lift that rod.
            GetSeismicLoadsSplayedForTrapezeHanger(1.0, Tier(45.0), Tier(45.0), Tier(t), Tier(t), Tier(45.0), Tier(45.0), pipe,
                Tier(45.0), Tier(45.0), Tier(t), Tier(t), Tier(45.0), Tier(45.0), Tier(Kg(100)), Tier(Kg(100)), 0.5,
                Tier(Kg(1000)), Tier(Kg(400)), 1.0, out var validByTier, out var rods, out _);
            Assert.True(validByTier[1]);
            Assert.Equal(Kg(0.7 * Fp * (1000 + 1000) / 2 / (Cos45 * Cos45) * Cos45 - (0.6 - 0.7 * Av) * 100), rods["Left Hanger Support Compression"], 1e-6);
        }

        static HangerComponent Generic(string sheet, string part) => HangerComponentCatalogManager.Instance.HangerComponentCatalogs
            .Single(c => c.Name == "Generic").Sheets.Single(s => s.Name == sheet).Components.Single(c => c.Name == part);

        [Fact]
        public void StrutIsASimpleBeamUnderItsPointLoads()
        {
            var strut = Generic("Strut", "Channel Strut 1-5/8 in 12 ga");
            double E = strut.GetPropertyAsDouble(PropertyNameType.ModulusOfElasticity), I = strut.GetPropertyAsDouble(PropertyNameType.MomentOfInertia), L = 36;
            // Two 100 lb loads 12 in from each rod: R = 100, M = 100·12, δ = Pa(3L² − 4a²)/(24EI) at midspan.
            var info = GetTrapezeLoads(strut, new List<PointLoad> { new PointLoad(false, Kg(100), 1), new PointLoad(false, Kg(100), 2) }, L / 12, 360);
            Assert.Equal(Kg(100), info.GravityLoad1, 1e-6);
            Assert.Equal(Kg(100), info.SeismicLoad2, 1e-6);
            Assert.Equal(100 * 12, info.GravityBendingMoment, 1e-6);
            Assert.Equal(L / (100 * 12 * (3 * L * L - 4 * 12 * 12) / (24 * E * I)), info.DeflectionRatioDenominator, 1e-6);

            // One 300 lb load 9 in from the left rod: δmax = Pa(L² − a²)^1.5/(9√3·EIL), a the shorter side; the other slots are blank.
            info = GetTrapezeLoads(strut, new List<PointLoad> { new PointLoad(false, Kg(300), 0.75) }, L / 12, 360);
            Assert.Equal(Kg(300 * 27 / L), info.GravityLoad1, 1e-6);
            Assert.Equal(300 * 9 * Math.Pow(L * L - 9 * 9, 1.5) / (9 * Math.Sqrt(3) * E * I * L) / 12, info.Deflection, 1e-12);
        }

        [Fact]
        public void RodAndBraceStrengthsAreAisc360AndTheStiffenerSearchEnds()
        {
            // The catalog's 3/8 in A36 rod.
            var rod = Generic("Rod", "Threaded Rod 3/8 in");
            double ag = rod.GetPropertyAsDouble(PropertyNameType.GrossArea), an = rod.GetPropertyAsDouble(PropertyNameType.NetArea);
            double r = Math.Sqrt(rod.GetPropertyAsDouble(PropertyNameType.MomentOfInertia) / ag), e = rod.GetPropertyAsDouble(PropertyNameType.ModulusOfElasticity);
            double fy = rod.GetPropertyAsDouble(PropertyNameType.YieldStrength), fu = rod.GetPropertyAsDouble(PropertyNameType.UltimateStrength);

            // 60 in with 5 stiffeners, the first 6 in down: Lu = (60 − 6)/5, inelastic: Fcr by E3-2.
            var info = GetSupportInfo(Kg(100), 0.5, 1, false, 5, 5, rod, Kg(100));
            double fe = Math.PI * Math.PI * e / Math.Pow(10.8 / r, 2);
            Assert.Equal(10.8, info.UnbracedLength, 1e-9);
            Assert.Equal(Kg(Math.Pow(0.658, fy / fe) * fy * ag / 1.67), info.CompressionCapacity, 1e-6);
            Assert.Equal(Kg(Math.Min(fy * ag / 1.67, fu * an / 2.0)), info.TensionCapacity, 1e-6);

            // More tension than the rod takes, which no stiffener helps: the search stops when the unbraced length is down to the first stiffener.
            info = GetSupportInfo(Kg(10), 0.5, 1, 5, rod, Kg(fu * an / 2.0 + 1));
            Assert.Equal(-1, info.StiffenerQuantity);
            Assert.Equal(6, info.UnbracedLength, 1e-9);

            // A channel strut brace, unstiffened over its 10 ft, about its weaker axis: elastic, Fcr = 0.877·Fe (E3-3).
            var strut = Generic("Strut", "Channel Strut 1-5/8 in 12 ga");
            double sa = strut.GetPropertyAsDouble(PropertyNameType.GrossArea), sr = Math.Sqrt(strut.GetPropertyAsDouble(PropertyNameType.MomentOfInertia) / sa);
            Assert.True(IsSeismicBraceAcceptable(Kg(1000), 1, 10, strut, Kg(1000), true, 1.0, out var brace));
            fe = Math.PI * Math.PI * strut.GetPropertyAsDouble(PropertyNameType.ModulusOfElasticity) / Math.Pow(120 / sr, 2);
            Assert.Equal(Kg(0.877 * fe * sa / 1.67), brace.CompressionCapacity, 1e-6);
            Assert.False(IsSeismicBraceAcceptable(Kg(0.877 * fe * sa / 1.67 + 1), 1, 10, strut, Kg(0), true, 1.0, out _));
        }

        [Fact]
        public void SeismicSupportSpacingIsTheSpanThatStressAndDeflectionAllow()
        {
            // The pipe's section, stress and weight (with water) per length from its system workbook; w = 0.7·Fp/Wp·lb/ft / 12 in.
            var pipe = SeismicPipe();
            var section = new ConnectableInfo(pipe);
            var info = GetSeismicSupportSpacing(BoundaryConditionType.SimpleSimple, pipe, 0.5 / 12, 0.5 / 12, true, true, 0.5, 10, 40, 1.0);
            double w = 0.7 * Fp * new Weight(section.WeightPerLength).ConvertTo(BRADELIA_WeightUnits.PoundsMass) / 12, od = section.OutsideDiameter, id = section.InsideDiameter;
            double moi = Math.PI * (Math.Pow(od, 4) - Math.Pow(id, 4)) / 64;
            Assert.Equal(Math.Sqrt(8 * section.AllowableStress * (2 * moi / od) / w) / 12, info.TransverseAllowBendingSimple, 1e-9);
            Assert.Equal(Math.Sqrt(2 * section.AllowableStress * (2 * moi / od) / w) / 12, info.TransverseAllowBendingCantilever, 1e-9);
            Assert.Equal(Math.Pow(384 * section.ModulusOfElasticity * moi * 0.5 / (5 * w), 0.25) / 12, info.TransverseAllowDeflectionSimple, 1e-9);
            Assert.Equal(info.TransverseAllowDeflectionSimple, info.OffsetAllowDeflection, 1e-9);
        }
    }
}
