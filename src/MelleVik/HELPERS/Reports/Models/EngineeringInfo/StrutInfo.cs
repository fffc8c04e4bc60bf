/*
 * Produces the report record for a strut: demand, capacity and demand-to-capacity ratios for
 * bending, deflection and deflection-ratio denominator, plus an overall DCR, span length and point
 * loads. The element constructor reads stored parameters, only when calculation is enabled. It
 * also takes the span and tier gravity loads from the strut's parent element. The numeric
 * constructor computes the ratios itself from the given numbers. ApplyTo writes the values back to
 * an element and reverses the inch conversion done when reading.
 */
using Autodesk.Revit.DB;
using SydeNor.Data;
using MelleVik.Common;
using MelleVik.HELPERS.Models;
using MelleVik.MepSystems;
using System;
using System.Collections.Generic;

namespace MelleVik.HELPERS.Reports.Models.EngineeringInfo
{
    internal class StrutInfo : ComponentInfoBase
    {
        public double BendingDemand { get; private set; }

        public double BendingCapacity { get; private set; }

        public double BendingDCR { get; private set; }

        public double DeflectionDemand { get; private set; }

        public double DeflectionCapacity { get; private set; }

        public double DeflectionDCR { get; private set; }

        public double DeflectionRatioDenominatorDemand { get; private set; }

        public double DeflectionRatioDenominatorCapacity { get; private set; }

        public double DeflectionRatioDenominatorDCR { get; private set; }

        public double DCR { get; private set; }

        public double Length { get; private set; }

        /// <summary>
        /// The overall ratio reported to callers is DCR itself, with no further maximum taken here.
        /// </summary>
        public override double MaxDCR => DCR;

        public List<PointLoad> PointLoads { get; private set; }


        public StrutInfo(AssemblyInfoBase hangerInfo, Element componentInstance, HangerComponent hangerComponent, string hangerAssemblyID, RayTracer rayTracer)
            : base(hangerInfo, componentInstance, hangerComponent, hangerAssemblyID)
        {
            // With calculation disabled, every numeric property except Length stays 0.0. Span and
            // point loads are still gathered below.
            if (GlobalSettings.Instance.IsCalculationEnabled)
            {
                BendingDemand = GetParameterValueAsBendingMoment(componentInstance, ParameterName.BendingDemand, false);
                BendingCapacity = GetParameterValueAsBendingMoment(componentInstance, ParameterName.BendingCapacity, false);
                BendingDCR = GetParameterValueAsDouble(componentInstance, ParameterName.BendingDCR, false);

                DCR = GetParameterValueAsDCR(componentInstance, false);

                // Deflections are kept in inches, while ApplyTo divides by 12 again when writing
                // back. A stored 0.05 ft becomes 0.6 in here and 0.05 on write.
                DeflectionDemand = GetParameterValueAsDouble(componentInstance, ParameterName.DeflectionDemand, false) * 12.0; // ft to in
                DeflectionCapacity = GetParameterValueAsDouble(componentInstance, ParameterName.DeflectionCapacity, false) * 12.0; // ft to in
                DeflectionDCR = GetParameterValueAsDouble(componentInstance, ParameterName.DeflectionDCR, false);

                DeflectionRatioDenominatorDemand = GetParameterValueAsDouble(componentInstance, ParameterName.DeflectionRatioDenominatorDemand, false);
                DeflectionRatioDenominatorCapacity = GetParameterValueAsDouble(componentInstance, ParameterName.DeflectionRatioDenominatorCapacity, false);
                DeflectionRatioDenominatorDCR = GetParameterValueAsDouble(componentInstance, ParameterName.DeflectionRatioDenominatorDCR, false);
            }

            // These defaults survive when the element is not a FamilyInstance or has no
            // SuperComponent, giving a length of 0.0 and an empty load list.
            double spanLength = 0.0;

            FamilyInstance strutFamilyInstance = componentInstance as FamilyInstance;
            List<PointLoad> pointLoadsOut = new List<PointLoad>();

            if (strutFamilyInstance is not null)
            {
                // The span and loads are read from the strut's parent element, not from the strut
                // instance.
                Element rodFamilyInstance = strutFamilyInstance.SuperComponent;

                if (rodFamilyInstance is not null)
                {
                    ParameterHelper.LookupParameterValueAsDouble(rodFamilyInstance, ParameterName.SupportSpan, false, out spanLength);

                    // The tier selects which entry of the parent's load dictionary belongs to this
                    // strut; see GetTierID.
                    int tierID = GetTierID(hangerAssemblyID);

                    Dictionary<int, List<PointLoad>> loadsDict = rodFamilyInstance.CalculateHangerGravityLoads(rayTracer, 0.0);

                    // This static flag is set whenever loads are calculated, even if no entry
                    // matches this strut's tier.
                    EngineeringReportProcessor.AppliedPointLoads = true;

                    // A tier missing from the dictionary leaves the empty list in place, not null.
                    if (loadsDict.ContainsKey(tierID))
                    {
                        pointLoadsOut = loadsDict[tierID];
                    }
                }
            }

            Length = spanLength;
            PointLoads = pointLoadsOut;
        }

        /// <summary>
        /// Each ratio starts at double.MaxValue. A non-zero demand with zero capacity therefore
        /// keeps MaxValue, which then dominates DCR. Zero demand gives 0.0 even when capacity is
        /// also zero.
        /// </summary>
        public StrutInfo(double bendingDemand, double bendingCapacity, double deflectionDemand, double deflectionCapacity,
                         double deflectionRatioDenominatorDemand, double deflectionRatioDenominatorCapacity, double strutLength)
        {
            BendingDemand = bendingDemand;
            BendingCapacity = bendingCapacity;
            BendingDCR = double.MaxValue;

            DeflectionDemand = deflectionDemand;
            DeflectionCapacity = deflectionCapacity;
            DeflectionDCR = double.MaxValue;

            DeflectionRatioDenominatorDemand = deflectionRatioDenominatorDemand;
            DeflectionRatioDenominatorCapacity = deflectionRatioDenominatorCapacity;
            DeflectionRatioDenominatorDCR = double.MaxValue;

            if (bendingDemand.Equals(0.0))
            {
                BendingDCR = 0.0;
            }
            else if (bendingCapacity != 0.0)
            {
                BendingDCR = (bendingDemand / bendingCapacity);
            }

            if (deflectionDemand.Equals(0.0))
            {
                DeflectionDCR = 0.0;
            }
            else if (deflectionCapacity != 0.0)
            {
                DeflectionDCR = deflectionDemand / deflectionCapacity;
            }

            if (deflectionRatioDenominatorDemand.Equals(0.0))
            {
                DeflectionRatioDenominatorDCR = 0.0;
            }
            else if (deflectionRatioDenominatorCapacity != 0.0)
            {
                // This ratio is capacity over demand, the reverse of the other two. Demand 240
                // against capacity 180 gives 0.75, while demand 120 gives 1.5. Demand is non-zero
                // here because the zero case was handled first.
                DeflectionRatioDenominatorDCR = deflectionRatioDenominatorCapacity / deflectionRatioDenominatorDemand;
            }

            // Worked case: bending 50/100 = 0.5, deflection 0.2/0.5 = 0.4, denominator 180/240 =
            // 0.75, so DCR = 0.75. Length comes from the argument, and no point loads are
            // attached.
            DCR = Math.Max(BendingDCR, Math.Max(DeflectionDCR, DeflectionRatioDenominatorDCR));
            Length = strutLength;
            PointLoads = new List<PointLoad>();
        }

        public override void ApplyTo(Element element, string componentId)
        {
            // Leaves the element untouched when calculation is disabled, matching the read side of
            // the element constructor.
            if (!GlobalSettings.Instance.IsCalculationEnabled)
            {
                return;
            }

            // The demand values are written under ParameterName.Bending and
            // ParameterName.Deflection, while the element constructor reads BendingDemand and
            // DeflectionDemand. The names differ between reading and writing.
            ApplyParameterBendingMomentValueTo(ParameterName.Bending, BendingDemand, element, componentId, false);
            ApplyParameterBendingMomentValueTo(ParameterName.BendingCapacity, BendingCapacity, element, componentId, false);
            ApplyParameterDoubleValueTo(ParameterName.BendingDCR, BendingDCR, element, componentId, false);

            ApplyParameterDoubleValueTo(ParameterName.Deflection, DeflectionDemand / 12.0, element, componentId, false);
            ApplyParameterDoubleValueTo(ParameterName.DeflectionCapacity, DeflectionCapacity / 12.0, element, componentId, false);
            ApplyParameterDoubleValueTo(ParameterName.DeflectionDCR, DeflectionDCR, element, componentId, false);

            ApplyParameterDoubleValueTo(ParameterName.DeflectionRatioDenominatorDemand, DeflectionRatioDenominatorDemand, element, componentId, false);
            ApplyParameterDoubleValueTo(ParameterName.DeflectionRatioDenominatorCapacity, DeflectionRatioDenominatorCapacity, element, componentId, false);
            ApplyParameterDoubleValueTo(ParameterName.DeflectionRatioDenominatorDCR, DeflectionRatioDenominatorDCR, element, componentId, false);

            ApplyParameterDoubleValueTo(ParameterName.DCR, DCR, element, componentId, false);
        }

        /// <summary>
        /// Parses the text after the first space as the tier number, and an ID with no space gives
        /// tier 1. For example, "H12 3" yields 3. If parsing fails, as with "H12 A" or "H12 2 B",
        /// int.TryParse sets the out value to 0, so the tier becomes 0.
        /// </summary>
        private int GetTierID(string hangerAssemblyID)
        {
            int tierID = 1;
            int spaceIndex = hangerAssemblyID.IndexOf(' ');

            if (spaceIndex != -1)
            {
                int.TryParse(hangerAssemblyID.Substring(spaceIndex + 1), out tierID);
            }

            return tierID;
        }
    }
}
