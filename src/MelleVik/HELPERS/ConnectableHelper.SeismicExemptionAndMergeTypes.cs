using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ObroLix.Hangers;
using ObroLix.HELPERS;
using HangerWorks_OLD.ObroLix_Code;
using BradeLia.Common;
using BradeLia.Common.Enumerations;
using BradeLia.Geometry;
using BradeLia.Maths.Vectors;
using BradeLia.Revit;
using BradeLia.Revit.VectorMath;
using Newtonsoft.Json;
using NLog;
using SydeNor.MepSystems.Model;
using MelleVik.Common;
using MelleVik.HELPERS;
using MelleVik.MepSystems;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Numerics;
using System.Xml.Serialization;
using Application = Autodesk.Revit.ApplicationServices.Application;
using Plane = Autodesk.Revit.DB.Plane;

namespace MelleVik.HELPERS
{
    internal class HangerSeismicSupportInfo
    {
        public HangerAttachment HangerAttachment { get; set; }

        public HangerDefinition HangerDefinition { get; set; }
    }

    internal partial class ConnectableHelper
    {
        #region Hanger Seismic Support Exemption

        /// <summary>
        /// The hanger is not exempt if any hanger on any straight run it belongs to has a support
        /// length over 1.0, so a long support anywhere on the run removes the exemption from every
        /// hanger on it.
        /// </summary>
        private static bool IsHangerSeismicExemptForSupportLength(
            HangerDefinition hangerDefinition,
            Dictionary<HangerDefinition, HangerAttachment> hangerDefinitionToAttachmentDict,
            List<StraightRunDefinition> uniqueStraightRuns)
        {
            // A hanger on no straight run, or whose run hangers have no attachment in the
            // dictionary, stays exempt.
            bool isExempt = true;   // Default to true, as most hangers don't need supports

            // using the straight run list, look for straight run definitions that contain this hanger
            var straightRuns = uniqueStraightRuns
                .Where(r => r.Hangers.Contains(hangerDefinition));

            // iterate through each of these hangers, again to extract an HangerAttachment by finding the dictionary value
            //  -> if the support length parameter is greater than 1 in distance, this is not seismic exempt
            var hangers = straightRuns
                .SelectMany(r => r.Hangers)
                .Distinct();

            // Distinct stops a hanger shared by several runs from being checked more than once.
            foreach (var hanger in hangers)
            {
                // find the hanger attachment
                if (hangerDefinitionToAttachmentDict.ContainsKey(hanger))
                {
                    // extract the hanger attachment
                    HangerAttachment ha = hangerDefinitionToAttachmentDict[hanger];

                    // init the parameter
                    Parameter calculatedSupport1LengthParam = ParameterHelper.LookupParameter(
                        ha.Element,
                        ParameterName.CalculatedSupport1Length,
                        false);

                    // check the length of the support 1
                    if (calculatedSupport1LengthParam != null && calculatedSupport1LengthParam.AsDouble() > 1.0)
                    {
                        // Not seismic exempt, since there is a support
                        isExempt = false;
                        // One long support settles the answer, so the remaining hangers are not
                        // read.
                        break;
                    }

                    // init the parameter
                    Parameter calculatedSupport2LengthParam = ParameterHelper.LookupParameter(
                        ha.Element,
                        ParameterName.CalculatedSupport2Length,
                        false);

                    // check the length of the support 2
                    if (calculatedSupport2LengthParam != null && calculatedSupport2LengthParam.AsDouble() > 1.0)
                    {
                        // Not seismic exempt, since there is a support
                        isExempt = false;
                        // Support 2 is read only when support 1 is missing or at most 1.0.
                        break;
                    }
                }
            }

            // The comparison uses AsDouble, which gives Revit internal length units (feet), so 1.0
            // means one foot.
            return isExempt;
        }

        #endregion Hanger Seismic Support Exemption

        #region Misc Functions

        private static void DebugWriteLine(string output)
        {
        }

        #endregion Misc Functions

        #region Merge Hanger Functions

        /// <summary>
        /// Enum to describe the location of a hanger 
        /// </summary>
        internal enum HangerLocation
        {
            None,
            StraightRun,
            Terminating
        }

        /// <summary>
        /// Hanger class that is used to merge hangers that are close together based on 
        /// Revit distance tolerances
        /// </summary>
        private class MergeCheckableHanger
        {
            public BradeLia.Geometry.OverlapGroupingRectangle OverlapGroupingRectangle { get; private set; }

            /// <summary>
            /// Both point lists come from the same connectables, ordered from one outer edge to the
            /// other. The first and last points are therefore the extremes that later size the
            /// grouping rectangle.
            /// </summary>
            public MergeCheckableHanger(HangerDefinition hangerDefinition, double slopeTolerance)
                : this()
            {
                HangerDefinition = hangerDefinition;

                // Tier grouping is dropped here because the footprint covers every connectable on
                // the hanger, whatever its tier.
                var conns = hangerDefinition.ConnectablesByTierDict.Values
                    .SelectMany(p => p)
                    .OfType<ConnectableBase>()
                    .ToList();

                // Work out hanger width/height
                var elementsAndInsulation = conns.Select(p => (p.Element, p.IsInsulationEnabled()));

                OuterWidthPoints = HangerHelpers.GetOuterPoints(elementsAndInsulation.ToList(), HangerDefinition.Location, OuterPointsCalcOption.Width);
                double hangerWidth = OuterWidthPoints.FirstOrDefault().DistanceTo(OuterWidthPoints.LastOrDefault());

                OuterHeightPoints = HangerHelpers.GetOuterPoints(elementsAndInsulation.ToList(), HangerDefinition.Location, OuterPointsCalcOption.Height);
                double hangerHeight = OuterHeightPoints.FirstOrDefault().DistanceTo(OuterHeightPoints.LastOrDefault());

                // Location becomes the origin of the projection plane used in
                // SetOverlapGroupingRectangle.
                Location = HangerDefinition.Location;
            }

            /// <summary>
            /// The parameterless constructor leaves Location and HangerDefinition null.
            /// SetOverlapGroupingRectangle needs Location and filled point lists before it is
            /// called.
            /// </summary>
            public MergeCheckableHanger()
            {
            }

            public List<XYZ> OuterWidthPoints { get; set; } = new List<XYZ>();

            public List<XYZ> OuterHeightPoints { get; set; } = new List<XYZ>();

            public double HorizontalMax { get; set; }

            public double VerticalMax { get; set; }

            public XYZ Location { get; set; }

            public HangerDefinition HangerDefinition { get; set; }

            /// <summary>
            /// Two wrappers are equal when their definitions share an ID, so hangers can be
            /// deduplicated in sets and dictionaries. Two wrappers with no definition are also
            /// equal, because both IDs are null.
            /// </summary>
            public override bool Equals(object obj)
            {
                return obj is MergeCheckableHanger hanger &&
                       HangerDefinition?.ID == hanger.HangerDefinition?.ID;
            }

            public override int GetHashCode()
            {
                // The fixed seed keeps wrappers without a definition on one hash value, which
                // matches Equals treating them as equal.
                int hashCode = 1213502048;
                if (HangerDefinition != null)
                {
                    hashCode += HangerDefinition.ID.GetHashCode();
                }

                return hashCode;
            }

            /// <summary>
            /// The plane is normal to the run direction and passes through the hanger, so projected
            /// points give in-plane coordinates of the footprint across the run. The overlap
            /// rectangle is rebuilt on every call, so it holds the values from the most recent
            /// direction and tolerances.
            /// </summary>
            public void SetOverlapGroupingRectangle(XYZ direction, double horizontalTolerance, double verticalTolerance)
            {
                // Create the overlap rectangle
                var plane = BradeLia.Revit.VectorMath.PlaneExtensions.AsNumericsPlane(Plane.CreateByNormalAndOrigin(direction, Location));

                var top = PlaneFunctions.ProjectInto(plane, OuterHeightPoints.FirstOrDefault().AsVector3()).Y;
                var bottom = PlaneFunctions.ProjectInto(plane, OuterHeightPoints.LastOrDefault().AsVector3()).Y;
                var right = PlaneFunctions.ProjectInto(plane, OuterWidthPoints.LastOrDefault().AsVector3()).X;
                var left = PlaneFunctions.ProjectInto(plane, OuterWidthPoints.FirstOrDefault().AsVector3()).X;

                // The tolerances are narrowed to float for the rectangle type (the projected
                // coordinates are float already), so very small differences can be lost.
                OverlapGroupingRectangle =
                    new OverlapGroupingRectangle(top, bottom, right, left, (float)verticalTolerance, (float)horizontalTolerance);
            }
        }

        #endregion Merge Hanger Functions
    }
}
