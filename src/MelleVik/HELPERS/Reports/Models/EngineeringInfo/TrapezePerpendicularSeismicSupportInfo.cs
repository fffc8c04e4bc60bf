/*
 * Builds the report record for a trapeze seismic support with perpendicular bracing by copying
 * calculated values from Revit element parameters into properties. The factory first runs the
 * base-class setup from the support element. It then walks the attachment's longitudinal and
 * transverse supports, routing each one's angle, brace and anchor values to the properties for its
 * position. Finally it reads the hanger's own anchor and rod values from the attachment element
 * and fixes the anchor prying factor at 1.0 rather than reading it. A value stays at its default,
 * null or 0, whenever its parameter is not found.
 */
using System.Collections.Generic;
using MelleVik.Common;
using MelleVik.MepSystems;

namespace MelleVik.HELPERS.Reports.Models.EngineeringInfo
{
    /// <summary>
    /// Instances come only from GetSeismicSupportInfo, because the constructor is private and every
    /// property declared here has a private setter.
    /// </summary>
    internal class TrapezePerpendicularSeismicSupportInfo : PerpendicularSeismicSupportInfoBase
    {
        //
        // -- CONSTRUCTORS --
        //

        private TrapezePerpendicularSeismicSupportInfo()
        {

        }

        //
        // -- FACTORY METHODS --
        //

        public static TrapezePerpendicularSeismicSupportInfo GetSeismicSupportInfo(
            Dictionary<HangerComponentType, List<HangerComponent>> catalogCache,
            Autodesk.Revit.DB.Element seismicSupportElement,
            HangerAttachment hangerAttachment, 
            HangerInfo hangerInfo, 
            RayTracer rayTracer)
        {
            // The catalog cache and ray tracer are used only by the component-info step, and the
            // hanger info is stored as passed in. The brace lists and the force values all come
            // from hangerAttachment.
            var seismicSupportInfo = new TrapezePerpendicularSeismicSupportInfo();

            // Component info is gathered from the seismic support element itself, not from the
            // attachment's brace elements. The base-class setter calls that follow also read only
            // that element.
            seismicSupportInfo.AddHangerComponentInfos(catalogCache, seismicSupportElement, rayTracer);

            seismicSupportInfo.SetElementId(seismicSupportElement);
            seismicSupportInfo.SetMark(seismicSupportElement);
            seismicSupportInfo.SetPrefabID(seismicSupportElement);
            seismicSupportInfo.SetTypePrefabID(seismicSupportElement);
            seismicSupportInfo.Hanger = hangerInfo;

            // Each longitudinal support reads the same five parameter names from its own element,
            // and its SupportType then picks which of four back/front, left/right slots receives
            // them. A support whose type matches no case is skipped. Two supports with the same
            // position overwrite each other parameter by parameter, so the later one wins, and a
            // value the later one lacks keeps the earlier one.
            foreach (var longitudinalSeismicSupport in hangerAttachment.LongitudinalSeismicSupports)
            {
                // Vertical Support Angle
                var thetaParam = longitudinalSeismicSupport.Element.LookupParameter(
                    ParameterName.VerticalSupportAngle, false
                );

                // Only the index-1 brace and anchor names are read from a support element. The
                // index-2 names are used only in the hanger section further down.
                var braceCompressionParam = longitudinalSeismicSupport.Element.LookupParameter(
                    ParameterName.Support1Compression, false
                );


                var braceTensionParam = longitudinalSeismicSupport.Element.LookupParameter(
                    ParameterName.Support1Tension, false
                );

                var anchorTensionParam = longitudinalSeismicSupport.Element.LookupParameter(
                    ParameterName.Anchor1Tension, false
                );


                var anchorShearParam = longitudinalSeismicSupport.Element.LookupParameter(
                    ParameterName.Anchor1Shear, false
                );

                switch (longitudinalSeismicSupport.SupportType)
                {
                    // Example: a BackLeftLongitudinal element whose angle parameter holds 0.785
                    // and which has no tension parameter sets ThetaLongBackLeft to 0.785 and
                    // leaves BraceLongTensionBackLeft null.
                    case SeismicSupport.SupportTypes.BackLeftLongitudinal:
                        if (thetaParam != null)
                        {
                            // The angle is stored exactly as AsDouble returns it, with no
                            // conversion here, while every force value goes through AsWeightInKg.
                            seismicSupportInfo.ThetaLongBackLeft = thetaParam.AsDouble();
                        }

                        if (braceCompressionParam != null)
                        {
                            seismicSupportInfo.BraceLongCompressionBackLeft = braceCompressionParam.AsWeightInKg();
                        }

                        if (braceTensionParam != null)
                        {
                            seismicSupportInfo.BraceLongTensionBackLeft = braceTensionParam.AsWeightInKg();
                        }

                        if (anchorTensionParam != null)
                        {
                            seismicSupportInfo.AnchorLongTensionBackLeft = anchorTensionParam.AsWeightInKg();
                        }

                        if (anchorShearParam != null)
                        {
                            seismicSupportInfo.AnchorLongShearBackLeft = anchorShearParam.AsWeightInKg();
                        }
                        break;

                    case SeismicSupport.SupportTypes.BackRightLongitudinal:
                        if (thetaParam != null)
                        {
                            seismicSupportInfo.ThetaLongBackRight = thetaParam.AsDouble();
                        }

                        if (braceCompressionParam != null)
                        {
                            seismicSupportInfo.BraceLongCompressionBackRight = braceCompressionParam.AsWeightInKg();
                        }

                        if (braceTensionParam != null)
                        {
                            seismicSupportInfo.BraceLongTensionBackRight = braceTensionParam.AsWeightInKg();
                        }

                        if (anchorTensionParam != null)
                        {
                            seismicSupportInfo.AnchorLongTensionBackRight = anchorTensionParam.AsWeightInKg();
                        }

                        if (anchorShearParam != null)
                        {
                            seismicSupportInfo.AnchorLongShearBackRight = anchorShearParam.AsWeightInKg();
                        }
                        break;

                    case SeismicSupport.SupportTypes.FrontLeftLongitudinal:
                        if (thetaParam != null)
                        {
                            seismicSupportInfo.ThetaLongFrontLeft = thetaParam.AsDouble();
                        }

                        if (braceCompressionParam != null)
                        {
                            seismicSupportInfo.BraceLongCompressionFrontLeft = braceCompressionParam.AsWeightInKg();
                        }

                        if (braceTensionParam != null)
                        {
                            seismicSupportInfo.BraceLongTensionFrontLeft = braceTensionParam.AsWeightInKg();
                        }

                        if (anchorTensionParam != null)
                        {
                            seismicSupportInfo.AnchorLongTensionFrontLeft = anchorTensionParam.AsWeightInKg();
                        }

                        if (anchorShearParam != null)
                        {
                            seismicSupportInfo.AnchorLongShearFrontLeft = anchorShearParam.AsWeightInKg();
                        }
                        break;
                        
                    case SeismicSupport.SupportTypes.FrontRightLongitudinal:
                        if (thetaParam != null)
                        {
                            seismicSupportInfo.ThetaLongFrontRight = thetaParam.AsDouble();
                        }

                        if (braceCompressionParam != null)
                        {
                            seismicSupportInfo.BraceLongCompressionFrontRight = braceCompressionParam.AsWeightInKg();
                        }

                        if (braceTensionParam != null)
                        {
                            seismicSupportInfo.BraceLongTensionFrontRight = braceTensionParam.AsWeightInKg();
                        }

                        if (anchorTensionParam != null)
                        {
                            seismicSupportInfo.AnchorLongTensionFrontRight = anchorTensionParam.AsWeightInKg();
                        }

                        if (anchorShearParam != null)
                        {
                            seismicSupportInfo.AnchorLongShearFrontRight = anchorShearParam.AsWeightInKg();
                        }
                        break;
                }
            }

            // Transverse supports follow the same pattern, but only two positions exist. Their
            // values go to the Trans properties and never touch the longitudinal ones.
            foreach (var transverseSeismicSupport in hangerAttachment.TransverseSeismicSupports)
            {
                // Vertical Support Angle
                var thetaParam = transverseSeismicSupport.Element.LookupParameter(
                    ParameterName.VerticalSupportAngle, false
                );

                var braceCompressionParam = transverseSeismicSupport.Element.LookupParameter(
                    ParameterName.Support1Compression, false
                );


                var braceTensionParam = transverseSeismicSupport.Element.LookupParameter(
                    ParameterName.Support1Tension, false
                );

                var anchorTensionParam = transverseSeismicSupport.Element.LookupParameter(
                    ParameterName.Anchor1Tension, false
                );


                var anchorShearParam = transverseSeismicSupport.Element.LookupParameter(
                    ParameterName.Anchor1Shear, false
                );

                // A longitudinal or diagonal type appearing in this list matches neither case and
                // is ignored.
                switch (transverseSeismicSupport.SupportType)
                {
                    case SeismicSupport.SupportTypes.LeftTransverse:
                        if (thetaParam != null)
                        {
                            seismicSupportInfo.ThetaTransLeft = thetaParam.AsDouble();
                        }

                        if (braceCompressionParam != null)
                        {
                            seismicSupportInfo.BraceTransCompressionLeft = braceCompressionParam.AsWeightInKg();
                        }

                        if (braceTensionParam != null)
                        {
                            seismicSupportInfo.BraceTransTensionLeft = braceTensionParam.AsWeightInKg();
                        }

                        if (anchorTensionParam != null)
                        {
                            seismicSupportInfo.AnchorTransTensionLeft = anchorTensionParam.AsWeightInKg();
                        }

                        if (anchorShearParam != null)
                        {
                            seismicSupportInfo.AnchorTransShearLeft = anchorShearParam.AsWeightInKg();
                        }
                        break;
                        
                    case SeismicSupport.SupportTypes.RightTransverse:
                        if (thetaParam != null)
                        {
                            seismicSupportInfo.ThetaTransRight = thetaParam.AsDouble();
                        }

                        if (braceCompressionParam != null)
                        {
                            seismicSupportInfo.BraceTransCompressionRight = braceCompressionParam.AsWeightInKg();
                        }

                        if (braceTensionParam != null)
                        {
                            seismicSupportInfo.BraceTransTensionRight = braceTensionParam.AsWeightInKg();
                        }

                        if (anchorTensionParam != null)
                        {
                            seismicSupportInfo.AnchorTransTensionRight = anchorTensionParam.AsWeightInKg();
                        }

                        if (anchorShearParam != null)
                        {
                            seismicSupportInfo.AnchorTransShearRight = anchorShearParam.AsWeightInKg();
                        }
                        break;
                }
            }

            //
            // -- Connection Info --
            //

            seismicSupportInfo.AnchorPryingFactor = 1.0;

            // Hanger anchor tension left specifically reported in p.47 of Seismic Restraint Manual Guidelines for Mechanical, Electrical, and Plumbing Components
            var anchorTensionLeft = hangerAttachment.Element.LookupParameter(
                ParameterName.Anchor1Tension, false
            );

            // On the hanger element, index 1 maps to the left side and index 2 to the right. These
            // anchor tensions are non-nullable, so a missing parameter reports 0, not null.
            if (anchorTensionLeft != null)
            {
                seismicSupportInfo.HangerAnchorTensionLeft = anchorTensionLeft.AsWeightInKg();
            }

            // Hanger anchor tension right specifically reported in p.47 of Seismic Restraint Manual Guidelines for Mechanical, Electrical, and Plumbing Components
            var anchorTensionRight = hangerAttachment.Element.LookupParameter(
                ParameterName.Anchor2Tension, false
            );

            if (anchorTensionRight != null)
            {
                seismicSupportInfo.HangerAnchorTensionRight = anchorTensionRight.AsWeightInKg();
            }

            // Hanger Rod Compression
            var hangerRodCompressionLeft = hangerAttachment.Element.LookupParameter(
                ParameterName.Support1Compression, false
            );

            if (hangerRodCompressionLeft != null)
            {
                var compression = hangerRodCompressionLeft.AsWeightInKg();
                // Rod compression is kept only when it is positive, so a zero or negative value
                // leaves the property null. For example, 0 or -3.2 both report null, while 4.5
                // reports 4.5.
                if (compression > 0)
                {
                    seismicSupportInfo.HangerRodCompressionLeft = compression;
                }
            }

            // Hanger Rod Compression
            var hangerRodCompressionRight = hangerAttachment.Element.LookupParameter(
                ParameterName.Support2Compression, false
            );

            // The same positive-only rule applies to the right rod, read from the index-2
            // compression parameter.
            if (hangerRodCompressionRight != null)
            {
                var compression = hangerRodCompressionRight.AsWeightInKg();
                if (compression > 0)
                {
                    seismicSupportInfo.HangerRodCompressionRight = compression;
                }
            }

            // Hanger Rod Tension Left
            var hangerRodTensionLeft = hangerAttachment.Element.LookupParameter(
                ParameterName.Support1Tension, false
            );

            // Rod tension has no positive-only filter, so a zero or negative value is reported as
            // read. A missing parameter leaves the default of 0.
            if (hangerRodTensionLeft != null)
            {
                seismicSupportInfo.HangerRodTensionLeft = hangerRodTensionLeft.AsWeightInKg();
            }

            // Hanger Rod Tension Right
            var hangerRodTensionRight = hangerAttachment.Element.LookupParameter(
                ParameterName.Support2Tension, false
            );

            if (hangerRodTensionRight != null)
            {
                seismicSupportInfo.HangerRodTensionRight = hangerRodTensionRight.AsWeightInKg();
            }

            // Each call builds and returns a new instance, and nothing is cached between calls.
            return seismicSupportInfo;
        }

        /// <summary>
        /// A null in any of these means no support with that position was in the attachment's
        /// lists, its type matched no case, or its element lacked the parameter.
        /// </summary>
        public double? ThetaLongBackLeft { get; private set; } = null;
        public double? ThetaLongBackRight { get; private set; } = null;
        public double? ThetaLongFrontLeft { get; private set; } = null;
        public double? ThetaLongFrontRight { get; private set; } = null;
        public double? BraceLongCompressionBackLeft { get; private set; } = null;
        public double? BraceLongCompressionBackRight { get; private set; } = null;
        public double? BraceLongCompressionFrontLeft { get; private set; } = null;
        public double? BraceLongCompressionFrontRight { get; private set; } = null;
        public double? BraceLongTensionBackLeft { get; private set; } = null;
        public double? BraceLongTensionBackRight { get; private set; } = null;
        public double? BraceLongTensionFrontLeft { get; private set; } = null;
        public double? BraceLongTensionFrontRight { get; private set; } = null;
        public double? AnchorLongTensionBackLeft { get; private set; } = null;
        public double? AnchorLongTensionBackRight { get; private set; } = null;
        public double? AnchorLongTensionFrontLeft { get; private set; } = null;
        public double? AnchorLongTensionFrontRight { get; private set; } = null;
        public double? AnchorLongShearBackLeft { get; private set; } = null;
        public double? AnchorLongShearBackRight { get; private set; } = null;
        public double? AnchorLongShearFrontLeft { get; private set; } = null;
        public double? AnchorLongShearFrontRight { get; private set; } = null;
        public double? AnchorTransTensionLeft { get; private set; } = null;
        public double? AnchorTransTensionRight { get; private set; } = null;
        public double? AnchorTransShearLeft { get; private set; } = null;
        public double? AnchorTransShearRight { get; private set; } = null;

        /// <summary>
        /// Unlike the brace values, the hanger anchor and rod tensions are non-nullable and start
        /// at 0, so a report cannot tell an absent parameter from a real zero. Only rod compression
        /// uses null.
        /// </summary>
        public double HangerAnchorTensionLeft { get; private set; } = 0;
        public double HangerAnchorTensionRight { get; private set; } = 0;
        public double? HangerRodCompressionLeft { get; private set; } = null;
        public double? HangerRodCompressionRight { get; private set; } = null;
        public double HangerRodTensionLeft { get; private set; } = 0;
        public double HangerRodTensionRight { get; private set; } = 0;
    }
}
