/*
 * Builds the report model for a perpendicular seismic brace on a hanger that is not a Strut.
 * GetSeismicSupportInfo first reads the brace element's own sub-components and identity and links
 * the owning HangerInfo. It then reads force and angle parameters from every longitudinal and
 * transverse support on the hanger attachment and sorts them into back, front, left and right
 * slots by support type. Finally it records hanger-level anchor tension and rod forces from the
 * attachment element itself. Missing parameters leave the nullable values null, so a report can
 * tell an absent side from a zero.
 */
using Autodesk.Revit.DB;
using MelleVik.Common;
using MelleVik.MepSystems;
using System.Collections.Generic;

namespace MelleVik.HELPERS.Reports.Models.EngineeringInfo
{
    internal class SinglePerpendicularSeismicSupportInfo : PerpendicularSeismicSupportInfoBase
    {
        /// <summary>
        /// Private; instances come only from GetSeismicSupportInfo.
        /// </summary>
        private SinglePerpendicularSeismicSupportInfo()
        {
        }

        /// <summary>
        /// The brace values describe the whole attachment, not seismicSupportElement alone. Each
        /// support info built for the same attachment reads the same supports and ends up with the
        /// same directional values. hangerInfo may still be incomplete when passed in; only the
        /// reference is stored.
        /// </summary>
        public static SinglePerpendicularSeismicSupportInfo GetSeismicSupportInfo(Dictionary<HangerComponentType, List<HangerComponent>> catalogCache, Element seismicSupportElement, HangerAttachment hangerAttachment, HangerInfo hangerInfo, RayTracer rayTracer)
        {
            var singlePerpendicularSeismicSupportInfo = new SinglePerpendicularSeismicSupportInfo();

            singlePerpendicularSeismicSupportInfo.AddHangerComponentInfos(catalogCache, seismicSupportElement, rayTracer);

            singlePerpendicularSeismicSupportInfo.SetElementId(seismicSupportElement);
            singlePerpendicularSeismicSupportInfo.SetMark(seismicSupportElement);
            singlePerpendicularSeismicSupportInfo.SetPrefabID(seismicSupportElement);
            singlePerpendicularSeismicSupportInfo.SetTypePrefabID(seismicSupportElement);

            // Stored as a reference, so systems and component infos added to the hanger later are
            // visible through Hanger.
            singlePerpendicularSeismicSupportInfo.Hanger = hangerInfo;

            // When two supports share a type, the later one overwrites the earlier: two
            // FrontLongitudinal supports leave the second one's values in the Front properties.
            // Support types other than back and front longitudinal are ignored here.
            foreach (var seismicSupport in hangerAttachment.LongitudinalSeismicSupports)
            {
                // All five parameters are looked up before the switch so both cases share them.
                // Any parameter that is absent comes back null and leaves its property untouched.
                var verticalSupportAngle = seismicSupport.Element.LookupParameter(ParameterName.VerticalSupportAngle, false);

                var support1Compression = seismicSupport.Element.LookupParameter(ParameterName.Support1Compression, false);
                var support1Tension = seismicSupport.Element.LookupParameter(ParameterName.Support1Tension, false);

                var anchor1Tension = seismicSupport.Element.LookupParameter(ParameterName.Anchor1Tension, false);
                var anchor1Shear = seismicSupport.Element.LookupParameter(ParameterName.Anchor1Shear, false);

                switch (seismicSupport.SupportType)
                {
                    case MepSystems.SeismicSupport.SupportTypes.BackLongitudinal:

                        if (verticalSupportAngle is not null)
                        {
                            // The angle is read with AsDouble, so it stays in Revit internal
                            // units, while forces go through AsWeightInKg.
                            singlePerpendicularSeismicSupportInfo.ThetaLongBack = verticalSupportAngle.AsDouble();
                        }

                        if (support1Compression is not null)
                        {
                            singlePerpendicularSeismicSupportInfo.BraceLongCompressionBack = support1Compression.AsWeightInKg();
                        }

                        if (support1Tension is not null)
                        {
                            singlePerpendicularSeismicSupportInfo.BraceLongTensionBack = support1Tension.AsWeightInKg();
                        }

                        if (anchor1Tension is not null)
                        {
                            singlePerpendicularSeismicSupportInfo.AnchorTensionBack = anchor1Tension.AsWeightInKg();
                        }

                        if (anchor1Shear is not null)
                        {
                            singlePerpendicularSeismicSupportInfo.AnchorShearBack = anchor1Shear.AsWeightInKg();
                        }
                        break;

                    case MepSystems.SeismicSupport.SupportTypes.FrontLongitudinal:

                        if (verticalSupportAngle is not null)
                        {
                            singlePerpendicularSeismicSupportInfo.ThetaLongFront = verticalSupportAngle.AsDouble();
                        }

                        if (support1Compression is not null)
                        {
                            singlePerpendicularSeismicSupportInfo.BraceLongCompressionFront = support1Compression.AsWeightInKg();
                        }

                        if (support1Tension is not null)
                        {
                            singlePerpendicularSeismicSupportInfo.BraceLongTensionFront = support1Tension.AsWeightInKg();
                        }

                        if (anchor1Tension is not null)
                        {
                            singlePerpendicularSeismicSupportInfo.AnchorTensionFront = anchor1Tension.AsWeightInKg();
                        }

                        if (anchor1Shear is not null)
                        {
                            singlePerpendicularSeismicSupportInfo.AnchorShearFront = anchor1Shear.AsWeightInKg();
                        }
                        break;
                }
            }

            // Transverse supports fill the inherited left and right brace and angle properties
            // plus this class's left and right anchor values. Only LeftTransverse and
            // RightTransverse are handled.
            foreach (var seismicSupport in hangerAttachment.TransverseSeismicSupports)
            {
                var verticalSupportAngle = seismicSupport.Element.LookupParameter(ParameterName.VerticalSupportAngle, false);

                var support1Compression = seismicSupport.Element.LookupParameter(ParameterName.Support1Compression, false);
                var support1Tension = seismicSupport.Element.LookupParameter(ParameterName.Support1Tension, false);

                var anchor1Tension = seismicSupport.Element.LookupParameter(ParameterName.Anchor1Tension, false);
                var anchor1Shear = seismicSupport.Element.LookupParameter(ParameterName.Anchor1Shear, false);

                switch (seismicSupport.SupportType)
                {
                    case MepSystems.SeismicSupport.SupportTypes.LeftTransverse:

                        if (verticalSupportAngle is not null)
                        {
                            singlePerpendicularSeismicSupportInfo.ThetaTransLeft = verticalSupportAngle.AsDouble();
                        }

                        if (support1Compression is not null)
                        {
                            singlePerpendicularSeismicSupportInfo.BraceTransCompressionLeft = support1Compression.AsWeightInKg();
                        }

                        if (support1Tension is not null)
                        {
                            singlePerpendicularSeismicSupportInfo.BraceTransTensionLeft = support1Tension.AsWeightInKg();
                        }

                        if (anchor1Tension is not null)
                        {
                            singlePerpendicularSeismicSupportInfo.AnchorTensionLeft = anchor1Tension.AsWeightInKg();
                        }

                        if (anchor1Shear is not null)
                        {
                            singlePerpendicularSeismicSupportInfo.AnchorShearLeft = anchor1Shear.AsWeightInKg();
                        }
                        break;

                    case MepSystems.SeismicSupport.SupportTypes.RightTransverse:

                        if (verticalSupportAngle is not null)
                        {
                            singlePerpendicularSeismicSupportInfo.ThetaTransRight = verticalSupportAngle.AsDouble();
                        }

                        if (support1Compression is not null)
                        {
                            singlePerpendicularSeismicSupportInfo.BraceTransCompressionRight = support1Compression.AsWeightInKg();
                        }

                        if (support1Tension is not null)
                        {
                            singlePerpendicularSeismicSupportInfo.BraceTransTensionRight = support1Tension.AsWeightInKg();
                        }

                        if (anchor1Tension is not null)
                        {
                            singlePerpendicularSeismicSupportInfo.AnchorTensionRight = anchor1Tension.AsWeightInKg();
                        }

                        if (anchor1Shear is not null)
                        {
                            singlePerpendicularSeismicSupportInfo.AnchorShearRight = anchor1Shear.AsWeightInKg();
                        }
                        break;
                }
            }

            // Fixed at 1 for this brace type, regardless of any parameter.
            singlePerpendicularSeismicSupportInfo.AnchorPryingFactor = 1d;

            // Hanger-level values come from the attachment element, not from any support element.
            var hangerAnchor1Tension = hangerAttachment.Element.LookupParameter(ParameterName.Anchor1Tension, false);

            // HangerAnchorTension is not nullable, so a missing parameter leaves it at 0.
            if (hangerAnchor1Tension is not null)
            {
                singlePerpendicularSeismicSupportInfo.HangerAnchorTension = hangerAnchor1Tension.AsWeightInKg();
            }

            var hangerSupport1Compression = hangerAttachment.Element.LookupParameter(ParameterName.Support1Compression, false);

            if (hangerSupport1Compression is not null)
            {
                var compressionWeight = hangerSupport1Compression.AsWeightInKg();

                // Only positive compression is stored. A value of 0 or less leaves
                // HangerRodCompression null, so 0 never appears there.
                if (compressionWeight > 0)
                {
                    singlePerpendicularSeismicSupportInfo.HangerRodCompression = compressionWeight;
                }
            }

            var hangerSupport1Tension = hangerAttachment.Element.LookupParameter(ParameterName.Support1Tension, false);

            // As with anchor tension, a missing parameter leaves HangerRodTension at 0.
            if (hangerSupport1Tension is not null)
            {
                singlePerpendicularSeismicSupportInfo.HangerRodTension = hangerSupport1Tension.AsWeightInKg();
            }

            return singlePerpendicularSeismicSupportInfo;
        }

        /// <summary>
        /// Anchor shear per direction. Back and Front come from longitudinal supports and Left and
        /// Right from transverse ones. Each stays null until a support of that type with the
        /// Anchor1Shear parameter is read.
        /// </summary>
        public double? AnchorShearBack
        {
            get;
            private set;
        }

        public double? AnchorShearFront
        {
            get;
            private set;
        }

        public double? AnchorShearLeft
        {
            get;
            private set;
        }

        public double? AnchorShearRight
        {
            get;
            private set;
        }

        /// <summary>
        /// Anchor tension per direction, filled from Anchor1Tension under the same rules as the
        /// shear values.
        /// </summary>
        public double? AnchorTensionBack
        {
            get;
            private set;
        }

        public double? AnchorTensionFront
        {
            get;
            private set;
        }

        public double? AnchorTensionLeft
        {
            get;
            private set;
        }

        public double? AnchorTensionRight
        {
            get;
            private set;
        }

        /// <summary>
        /// Longitudinal brace forces read from Support1Compression and Support1Tension; the
        /// transverse ones are in the base class.
        /// </summary>
        public double? BraceLongCompressionBack
        {
            get;
            private set;
        }

        public double? BraceLongCompressionFront
        {
            get;
            private set;
        }

        public double? BraceLongTensionBack
        {
            get;
            private set;
        }

        public double? BraceLongTensionFront
        {
            get;
            private set;
        }

        /// <summary>
        /// Not nullable: 0 means either a zero reading or no Anchor1Tension parameter on the
        /// attachment.
        /// </summary>
        public double HangerAnchorTension
        {
            get;
            private set;
        }

        /// <summary>
        /// Null unless the attachment's Support1Compression is above 0.
        /// </summary>
        public double? HangerRodCompression
        {
            get;
            private set;
        }

        public double HangerRodTension
        {
            get;
            private set;
        }

        /// <summary>
        /// Vertical support angle of the back and front longitudinal braces. It stays null when
        /// there is no such brace or no parameter.
        /// </summary>
        public double? ThetaLongBack
        {
            get;
            private set;
        }

        public double? ThetaLongFront
        {
            get;
            private set;
        }
    }
}
