/*
 * Holds the engineering check of one support member in a hanger assembly: its lengths, stiffener
 * and part counts, section and material properties, and its tension and compression demand,
 * capacity and DCR values. An instance is built in one of three ways: from a Revit element and
 * catalog component, with no arguments, or from explicit values. In the element case, section
 * results come from EngineeringCalculations.GetSupportInfo, and demand, capacity and DCR come from
 * element parameters. In the explicit-value case, the DCR values are computed locally. ApplyTo
 * writes the load and quantity results onto an element, and ToString lists every property.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using SydeNor;
using MelleVik.Common;
using MelleVik.HELPERS.Reports.EngineeringReport;
using MelleVik.MepSystems;

namespace MelleVik.HELPERS.Reports.Models.EngineeringInfo
{
    internal class SupportInfo : ComponentInfoBase
    {
        public double AllowableSafetyFactor1 { get; private set; }

        public double AllowableSafetyFactor2 { get; private set; }

        public double AllowableStressSafetyFactor { get; private set; }

        public int BodyQuantity { get; private set; }

        public double CompressionDemand { get; private set; }

        public double CompressionCapacity { get; private set; }

        /// <summary>
        /// In the explicit-value constructor this is demand over capacity: 0 when demand is 0, and
        /// Double.MaxValue when demand is nonzero but capacity is 0. The element constructor reads
        /// it from the CompressionDCR parameter instead.
        /// </summary>
        public double CompressionDCR { get; private set; }

        public int CouplingQuantity { get; private set; }

        public double CriticalStress { get; private set; }

        /// <summary>
        /// The explicit-value constructor sets this to the larger of CompressionDCR and TensionDCR.
        /// The element constructor sets it from GetParameterValueAsDCR. MaxDCR returns this value
        /// unchanged.
        /// </summary>
        public double DCR { get; private set; }

        public double DistanceToFirstStiffener { get; private set; }

        public double EffectiveNetArea { get; private set; }

        public double EffectiveLengthFactor { get; private set; }

        public double ElasticBucklingStress { get; private set; }

        public double GrossArea { get; private set; }

        /// <summary>
        /// The element constructor sets this true only when the element lacks
        /// CalculatedSupport1Length but has AttachmentCutLength. It is passed on to GetSupportInfo.
        /// </summary>
        public bool IsSeismicSupport { get; private set; }

        public double LeastMomentOfInertia { get; private set; }

        public double Length { get; private set; }

        /// <summary>
        /// Exposes DCR as the base class's maximum ratio, so the overall DCR is what reports
        /// through the base type see.
        /// </summary>
        public override double MaxDCR => DCR;

        public double ModulusOfElasticity { get; private set; }

        public double NetArea { get; private set; }

        public double NominalCompressiveStrength { get; private set; }

        public double RadiusOfGyration { get; private set; }

        public double ShearLagFactor { get; private set; }

        public int StiffenerQuantity { get; private set; }

        public double TensionDemand { get; private set; }

        public double TensionCapacity { get; private set; }

        public double TensionDCR { get; private set; }

        public double UltimateStrength { get; private set; }

        public double UnbracedLength { get; private set; }

        public double YieldStrength { get; private set; }

        /// <summary>
        /// Builds the record from the element's parameters and the catalog component. The base
        /// constructor receives all four arguments first.
        /// </summary>
        public SupportInfo(
            AssemblyInfoBase hangerInfo,
            Element componentInstance,
            HangerComponent hangerComponent,
            string hangerAssemblyID)
            : base(hangerInfo, componentInstance, hangerComponent, hangerAssemblyID)
        {
            // These defaults remain when the element has neither length parameter: lengths and
            // counts stay 0, and the member is treated as non-seismic.
            double length = 0;
            double unbracedLengthMember = 0;
            int stiffnerCount = 0;
            int bodyQuantity = 0;
            int couplingQuantity = 0;

            var projectSettings = ProjectSettings.Instance(componentInstance.Document);
            IsSeismicSupport = false;
            // The presence of CalculatedSupport1Length decides the branch, and this branch is
            // checked first. If an element carries both length parameters, it is therefore handled
            // as a regular support, not a seismic one.
            if (DoesParameterExist(componentInstance, ParameterName.CalculatedSupport1Length))
            {
                var calculatedLength1 = GetParameterValueAsDouble(componentInstance, ParameterName.CalculatedSupport1Length);
                var anchor1RecessLength = GetParameterValueAsDouble(componentInstance, ParameterName.SupportRecessIntoAnchor1Depth);
                var recessIntoClampLength = GetParameterValueAsDouble(componentInstance, ParameterName.SupportRecessIntoClamp);
                // Clear length is the calculated length minus the recesses at both ends. For
                // example, 10 − 0.5 − 0.25 = 9.25.
                length = calculatedLength1 - anchor1RecessLength - recessIntoClampLength;
                var upperBraceOffsetCalculation = GetParameterValueAsDouble(componentInstance, ParameterName.UpperBraceOffsetCalculation);
                var anchor1RecessDepth = GetParameterValueAsDouble(componentInstance, ParameterName.SupportRecessIntoAnchor1Depth);
                var stiffenerFirstDistance = GetParameterValueAsDouble(componentInstance, ParameterName.FirstStiffenerFromStrutEdge);
                // The unbraced length defaults to the clear length. A nonzero upper brace offset
                // replaces it with offset − anchor recess + distance to the first stiffener, for
                // example 4 − 0.5 + 0.2 = 3.7.
                unbracedLengthMember = length;
                if (!upperBraceOffsetCalculation.Equals(0))
                    unbracedLengthMember = upperBraceOffsetCalculation - anchor1RecessDepth + stiffenerFirstDistance;
                stiffnerCount = GetParameterValueAsInteger(componentInstance, ParameterName.StiffenerQuantity);
                // Body and coupling quantities are looked up by literal parameter names rather
                // than ParameterName constants.
                bodyQuantity = GetParameterValueAsInteger(componentInstance, "Body Quantity");
                couplingQuantity = GetParameterValueAsInteger(componentInstance, "Coupling Quantity");
            }
            else if (DoesParameterExist(componentInstance, ParameterName.AttachmentCutLength))
            {
                // A seismic support uses the attachment cut length as both its length and its
                // unbraced length. Its stiffener, body and coupling counts stay 0.
                IsSeismicSupport = true;
                length = GetParameterValueAsDouble(componentInstance, ParameterName.AttachmentCutLength);
                unbracedLengthMember = length;
            }

            // Arguments go in this order: compression demand, unbraced length, a fixed 1, seismic
            // flag, clear length, stiffener count, catalog component, tension demand. The result
            // supplies the section, stress and safety-factor values below.
            var supportInfo = EngineeringCalculations.GetSupportInfo(
                GetParameterValueAsWeight(componentInstance, ParameterName.CompressionDemand),
                unbracedLengthMember,
                1,
                IsSeismicSupport,
                length,
                stiffnerCount,
                hangerComponent,
                GetParameterValueAsWeight(componentInstance, ParameterName.TensionDemand)
            );

            // Computed properties are copied from the calculation result. Demand, capacity and DCR
            // values are read again from the element's parameters, so they are not recomputed from
            // each other here.
            AllowableSafetyFactor1 = supportInfo.AllowableSafetyFactor1;
            AllowableSafetyFactor2 = supportInfo.AllowableSafetyFactor2;
            AllowableStressSafetyFactor = supportInfo.AllowableStressSafetyFactor;
            BodyQuantity = bodyQuantity;
            CompressionDemand = GetParameterValueAsWeight(componentInstance, ParameterName.CompressionDemand);
            CompressionCapacity = GetParameterValueAsWeight(componentInstance, ParameterName.CompressionCapacity);
            CompressionDCR = GetParameterValueAsDouble(componentInstance, ParameterName.CompressionDCR);
            CouplingQuantity = couplingQuantity;
            CriticalStress = supportInfo.CriticalStress;
            DCR = GetParameterValueAsDCR(componentInstance);
            DistanceToFirstStiffener = supportInfo.DistanceToFirstStiffener;
            EffectiveLengthFactor = supportInfo.EffectiveLengthFactor;
            EffectiveNetArea = supportInfo.EffectiveNetArea;
            ElasticBucklingStress = supportInfo.ElasticBucklingStress;
            GrossArea = supportInfo.GrossArea;
            // Length and UnbracedLength are taken from the calculation result, not from the local
            // values computed above.
            Length = supportInfo.Length;
            ModulusOfElasticity = supportInfo.ModulusOfElasticity;
            LeastMomentOfInertia = supportInfo.LeastMomentOfInertia;
            NetArea = supportInfo.NetArea;
            NominalCompressiveStrength = supportInfo.NominalCompressiveStrength;
            RadiusOfGyration = supportInfo.RadiusOfGyration;
            ShearLagFactor = supportInfo.ShearLagFactor;
            StiffenerQuantity = stiffnerCount;
            TensionDemand = GetParameterValueAsWeight(componentInstance, ParameterName.TensionDemand);
            TensionCapacity = GetParameterValueAsWeight(componentInstance, ParameterName.TensionCapacity);
            TensionDCR = GetParameterValueAsDouble(componentInstance, ParameterName.TensionDCR);
            UltimateStrength = supportInfo.UltimateStrength;
            UnbracedLength = supportInfo.UnbracedLength;
            YieldStrength = supportInfo.YieldStrength;
        }

        /// <summary>
        /// Builds the record from given values and derives the three DCR values itself. The base
        /// class's parameterless constructor runs, so no element or component is attached.
        /// </summary>
        public SupportInfo(
            double allowableSafetyFactor1,
            double allowableSafetyFactor2,
            double allowableStressSafetyFactor,
            int bodyQuantity,
            double compressionDemand,
            double compressionCapacity,
            int couplingQuantity,
            double criticalStress,
            double distanceToFirstStiffener,
            double effectiveLengthFactor,
            double effectiveNetArea,
            double elasticBucklingStress,
            double grossArea,
            bool isSeismicSupport,
            double length,
            double modulusOfElasticity,
            double leastMomentOfInertia,
            double netArea,
            double nominalCompressiveStrength,
            double radiusOfGyration,
            double shearLagFactor,
            int stiffenerQuantity,
            double tensionDemand,
            double tensionCapacity,
            double ultimateStrength,
            double unbracedLength,
            double yieldStrength)
        {
            AllowableSafetyFactor1 = allowableSafetyFactor1;
            AllowableSafetyFactor2 = allowableSafetyFactor2;
            AllowableStressSafetyFactor = allowableStressSafetyFactor;
            BodyQuantity = bodyQuantity;
            CompressionDemand = compressionDemand;
            CompressionCapacity = compressionCapacity;
            // Double.MaxValue stays only when demand is nonzero and capacity is 0. The checks
            // below replace it in every other case.
            CompressionDCR = Double.MaxValue;
            CouplingQuantity = couplingQuantity;
            CriticalStress = criticalStress;
            DistanceToFirstStiffener = distanceToFirstStiffener;
            EffectiveLengthFactor = effectiveLengthFactor;
            EffectiveNetArea = effectiveNetArea;
            ElasticBucklingStress = elasticBucklingStress;
            GrossArea = grossArea;
            IsSeismicSupport = isSeismicSupport;
            Length = length;
            ModulusOfElasticity = modulusOfElasticity;
            LeastMomentOfInertia = leastMomentOfInertia;
            NetArea = netArea;
            NominalCompressiveStrength = nominalCompressiveStrength;
            RadiusOfGyration = radiusOfGyration;
            ShearLagFactor = shearLagFactor;
            StiffenerQuantity = stiffenerQuantity;
            TensionDemand = tensionDemand;
            TensionCapacity = tensionCapacity;
            TensionDCR = Double.MaxValue;
            UltimateStrength = ultimateStrength;
            UnbracedLength = unbracedLength;
            YieldStrength = yieldStrength;
            // Worked example: compression 300 over capacity 1200 gives 0.25. A demand of exactly 0
            // gives 0 even when capacity is also 0.
            if (compressionDemand.Equals(0))
                CompressionDCR = 0;
            else if (compressionCapacity != 0)
                CompressionDCR = (compressionDemand / compressionCapacity);
            // Tension follows the same rule, for example 100 over 800 gives 0.125.
            if (tensionDemand.Equals(0))
                TensionDCR = 0;
            else if (tensionCapacity != 0)
                TensionDCR = (tensionDemand / tensionCapacity);
            // With the examples above, DCR is Max(0.25, 0.125) = 0.25. A Double.MaxValue on either
            // side makes DCR Double.MaxValue.
            DCR = Math.Max(CompressionDCR, TensionDCR);
        }

        /// <summary>
        /// All properties keep their defaults: 0 for numbers and false for IsSeismicSupport, so DCR
        /// and MaxDCR are 0.
        /// </summary>
        public SupportInfo()
        {
        }

        /// <summary>
        /// Writes only the load, capacity, DCR and quantity results; lengths, section properties
        /// and the seismic flag are not written. Demand, capacity and DCR values are always
        /// written.
        /// </summary>
        public override void ApplyTo(Element element, string componentId)
        {
            // Each quantity is written only when the element has the matching parameter with the 1
            // suffix. The value itself goes to the name without the suffix.
            if (ParameterHelper.LookupParameter(element, ParameterName.BodyQuantity1) != null)
                ApplyParameterIntegerValueTo(ParameterName.BodyQuantity, BodyQuantity, element, componentId);
            ApplyParameterWeightValueTo(ParameterName.Compression, CompressionDemand, element, componentId);
            ApplyParameterWeightValueTo(ParameterName.CompressionCapacity, CompressionCapacity, element, componentId);
            ApplyParameterDoubleValueTo(ParameterName.CompressionDCR, CompressionDCR, element, componentId);
            if (ParameterHelper.LookupParameter(element, ParameterName.CouplingQuantity1) != null)
                ApplyParameterIntegerValueTo(ParameterName.CouplingQuantity, CouplingQuantity, element, componentId);
            if (ParameterHelper.LookupParameter(element, ParameterName.StiffenerQuantity1) != null)
                ApplyParameterIntegerValueTo(ParameterName.StiffenerQuantity, StiffenerQuantity, element, componentId);
            ApplyParameterWeightValueTo(ParameterName.Tension, TensionDemand, element, componentId);
            ApplyParameterWeightValueTo(ParameterName.TensionCapacity, TensionCapacity, element, componentId);
            ApplyParameterDoubleValueTo(ParameterName.TensionDCR, TensionDCR, element, componentId);
            // The overall DCR is written last, after the compression and tension values it was
            // derived from.
            ApplyParameterDoubleValueTo(ParameterName.DCR, DCR, element, componentId);
        }

        public override string ToString()
        {
            // Lists each property as type, name and value separated by semicolons. MaxDCR appears
            // next to DCR and always shows the same number.
            return "name: " + GetType().FullName + "; " + 
                "double AllowableSafetyFactor1 = " + AllowableSafetyFactor1.ToString() + "; double AllowableSafetyFactor2 = " + AllowableSafetyFactor2.ToString() + "; double AllowableStressSafetyFactor = " + AllowableStressSafetyFactor.ToString() + "; int BodyQuantity = " + BodyQuantity.ToString() + "; double CompressionDemand = " + CompressionDemand.ToString() + "; double CompressionCapacity = " + CompressionCapacity.ToString() + "; double CompressionDCR = " + CompressionDCR.ToString() + "; int CouplingQuantity = " + CouplingQuantity.ToString() + "; double CriticalStress = " + CriticalStress.ToString() + "; double DCR = " + DCR.ToString() + "; double DistanceToFirstStiffener = " + DistanceToFirstStiffener.ToString() + "; double EffectiveNetArea = " + EffectiveNetArea.ToString() + "; double EffectiveLengthFactor = " + EffectiveLengthFactor.ToString() + "; double ElasticBucklingStress = " + ElasticBucklingStress.ToString() + "; double GrossArea = " + GrossArea.ToString() + "; bool IsSeismicSupport = " + IsSeismicSupport.ToString() + "; double LeastMomentOfInertia = " + LeastMomentOfInertia.ToString() + "; double Length = " + Length.ToString() + "; double MaxDCR = " + MaxDCR.ToString() + "; double ModulusOfElasticity = " + ModulusOfElasticity.ToString() + "; double NetArea = " + NetArea.ToString() + "; double NominalCompressiveStrength = " + NominalCompressiveStrength.ToString() + "; double RadiusOfGyration = " + RadiusOfGyration.ToString() + "; double ShearLagFactor = " + ShearLagFactor.ToString() + "; int StiffenerQuantity = " + StiffenerQuantity.ToString() + "; double TensionDemand = " + TensionDemand.ToString() + "; double TensionCapacity = " + TensionCapacity.ToString() + "; double TensionDCR = " + TensionDCR.ToString() + "; double UltimateStrength = " + UltimateStrength.ToString() + "; double UnbracedLength = " + UnbracedLength.ToString() + "; double YieldStrength = " + YieldStrength.ToString();
        }
    }
}
