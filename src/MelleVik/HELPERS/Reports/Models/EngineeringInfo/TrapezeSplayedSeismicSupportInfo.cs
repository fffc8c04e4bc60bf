/*
 * Builds the report record for a trapeze seismic support with splayed bracing, following the same
 * steps as the perpendicular variant but with a single list of diagonal braces. The factory runs
 * the base-class setup from the support element, then routes each splayed support's angle, brace
 * and anchor values to one of four diagonal positions. It then reads the hanger anchor and rod
 * values from the attachment element. Missing parameters leave nullable values null and the others
 * at 0, and the anchor prying factor is fixed at 1.0.
 */
using System.Collections.Generic;
using MelleVik.Common;
using MelleVik.MepSystems;

namespace MelleVik.HELPERS.Reports.Models.EngineeringInfo
{
    /// <summary>
    /// The diagonal Theta, Brace and Anchor properties set below are not declared in this class, so
    /// they come from the base type; only the hanger values are declared here.
    /// </summary>
    internal class TrapezeSplayedSeismicSupportInfo : SplayedSeismicSupportInfoBase
    {
        //
        // -- CONSTRUCTORS --
        //

        private TrapezeSplayedSeismicSupportInfo()
        {
            
        }

        //
        // -- FACTORY METHODS --
        //

        public static TrapezeSplayedSeismicSupportInfo GetSeismicSupportInfo(
            Dictionary<HangerComponentType, List<HangerComponent>> catalogCache,
            Autodesk.Revit.DB.Element seismicSupportElement, 
            HangerAttachment hangerAttachment, 
            HangerInfo hangerInfo, 
            RayTracer rayTracer)
        {
            // The catalog cache and ray tracer are only forwarded to the component-info step, and
            // the hanger info is stored as given. All force values are read from hangerAttachment
            // and its splayed supports.
            var seismicSupportInfo = new TrapezeSplayedSeismicSupportInfo();

            seismicSupportInfo.AddHangerComponentInfos(catalogCache, seismicSupportElement, rayTracer);
            
            seismicSupportInfo.SetElementId(seismicSupportElement);
            seismicSupportInfo.SetMark(seismicSupportElement);
            seismicSupportInfo.SetPrefabID(seismicSupportElement);
            seismicSupportInfo.SetTypePrefabID(seismicSupportElement);
            seismicSupportInfo.Hanger = hangerInfo;

            // Each splayed support's SupportType picks one of four diagonal slots, and a type
            // matching no case is skipped. Two supports sharing a slot overwrite each other
            // parameter by parameter, so the later one wins wherever it has the parameter.
            foreach (var splayedSeismicSupport in hangerAttachment.SplayedSeismicSupports)
            {
                // Vertical Support Angle
                var thetaParam = splayedSeismicSupport.Element.LookupParameter(
                    ParameterName.VerticalSupportAngle, false
                );

                // Only index-1 brace and anchor names are read from each splayed support element.
                // The index-2 names are read only from the hanger element below.
                var braceCompressionParam = splayedSeismicSupport.Element.LookupParameter(
                    ParameterName.Support1Compression, false
                );
                

                var braceTensionParam = splayedSeismicSupport.Element.LookupParameter(
                    ParameterName.Support1Tension, false
                );
                
                var anchorTensionParam = splayedSeismicSupport.Element.LookupParameter(
                    ParameterName.Anchor1Tension, false
                );
                

                var anchorShearParam = splayedSeismicSupport.Element.LookupParameter(
                    ParameterName.Anchor1Shear, false
                );

                switch (splayedSeismicSupport.SupportType)
                {
                    case SeismicSupport.SupportTypes.BackLeftDiagonal:
                        if (thetaParam != null)
                        {
                            // Example: a BackLeftDiagonal element whose angle parameter holds 0.52
                            // and that lacks Anchor1Shear sets ThetaVertBackLeft to 0.52 and
                            // leaves AnchorDiagShearBackLeft at whatever value it already had. The
                            // angle is stored without conversion, while forces go through
                            // AsWeightInKg.
                            seismicSupportInfo.ThetaVertBackLeft = thetaParam.AsDouble();
                        }

                        if (braceCompressionParam != null)
                        {
                            seismicSupportInfo.BraceDiagCompressionBackLeft = braceCompressionParam.AsWeightInKg();
                        }

                        if (braceTensionParam != null)
                        {
                            seismicSupportInfo.BraceDiagTensionBackLeft = braceTensionParam.AsWeightInKg();
                        }

                        if (anchorTensionParam != null)
                        {
                            seismicSupportInfo.AnchorDiagTensionBackLeft = anchorTensionParam.AsWeightInKg();
                        }

                        if (anchorShearParam != null)
                        {
                            seismicSupportInfo.AnchorDiagShearBackLeft = anchorShearParam.AsWeightInKg();
                        }
                        break;

                    case SeismicSupport.SupportTypes.BackRightDiagonal:
                        if (thetaParam != null)
                        {
                            seismicSupportInfo.ThetaVertBackRight = thetaParam.AsDouble();
                        }

                        if (braceCompressionParam != null)
                        {
                            seismicSupportInfo.BraceDiagCompressionBackRight = braceCompressionParam.AsWeightInKg();
                        }

                        if (braceTensionParam != null)
                        {
                            seismicSupportInfo.BraceDiagTensionBackRight = braceTensionParam.AsWeightInKg();
                        }

                        if (anchorTensionParam != null)
                        {
                            seismicSupportInfo.AnchorDiagTensionBackRight = anchorTensionParam.AsWeightInKg();
                        }

                        if (anchorShearParam != null)
                        {
                            seismicSupportInfo.AnchorDiagShearBackRight = anchorShearParam.AsWeightInKg();
                        }
                        break;

                    case SeismicSupport.SupportTypes.FrontLeftDiagonal:
                        if (thetaParam != null)
                        {
                            seismicSupportInfo.ThetaVertFrontLeft = thetaParam.AsDouble();
                        }

                        if (braceCompressionParam != null)
                        {
                            seismicSupportInfo.BraceDiagCompressionFrontLeft = braceCompressionParam.AsWeightInKg();
                        }

                        if (braceTensionParam != null)
                        {
                            seismicSupportInfo.BraceDiagTensionFrontLeft = braceTensionParam.AsWeightInKg();
                        }

                        if (anchorTensionParam != null)
                        {
                            seismicSupportInfo.AnchorDiagTensionFrontLeft = anchorTensionParam.AsWeightInKg();
                        }

                        if (anchorShearParam != null)
                        {
                            seismicSupportInfo.AnchorDiagShearFrontLeft = anchorShearParam.AsWeightInKg();
                        }
                        break;
                        
                    case SeismicSupport.SupportTypes.FrontRightDiagonal:
                        if (thetaParam != null)
                        {
                            seismicSupportInfo.ThetaVertFrontRight = thetaParam.AsDouble();
                        }

                        if (braceCompressionParam != null)
                        {
                            seismicSupportInfo.BraceDiagCompressionFrontRight = braceCompressionParam.AsWeightInKg();
                        }

                        if (braceTensionParam != null)
                        {
                            seismicSupportInfo.BraceDiagTensionFrontRight = braceTensionParam.AsWeightInKg();
                        }

                        if (anchorTensionParam != null)
                        {
                            seismicSupportInfo.AnchorDiagTensionFrontRight = anchorTensionParam.AsWeightInKg();
                        }

                        if (anchorShearParam != null)
                        {
                            seismicSupportInfo.AnchorDiagShearFrontRight = anchorShearParam.AsWeightInKg();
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

            // Index 1 on the hanger element is reported as left and index 2 as right. The property
            // is non-nullable, so a missing parameter reports 0.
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
                // Compression is stored only when it is positive. A value of 0 or -2.0 leaves
                // HangerRodCompressionLeft null, while 3.1 is stored as 3.1.
                var compression = hangerRodCompressionLeft.AsWeightInKg();
                if (compression > 0)
                {
                    seismicSupportInfo.HangerRodCompressionLeft = compression;
                }
            }

            // Hanger Rod Compression
            var hangerRodCompressionRight = hangerAttachment.Element.LookupParameter(
                ParameterName.Support2Compression, false
            );

            if (hangerRodCompressionRight != null)
            {
                // The same positive-only rule applies to the right rod, using the index-2
                // compression parameter.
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

            // Tension has no positive-only filter, so whatever AsWeightInKg returns is stored. An
            // absent parameter leaves 0.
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

            // A fresh instance is returned on every call, and nothing is shared between calls.
            return seismicSupportInfo;
        }

        /// <summary>
        /// The anchor and rod tensions default to 0 and cannot be null, so an absent parameter
        /// looks the same as a true zero. Only rod compression uses null, covering both absent and
        /// non-positive values.
        /// </summary>
        public double HangerAnchorTensionLeft { get; private set; } = 0;
        public double HangerAnchorTensionRight { get; private set; } = 0;
        public double? HangerRodCompressionLeft { get; private set; } = null;
        public double? HangerRodCompressionRight { get; private set; } = null;
        public double HangerRodTensionLeft { get; private set; } = 0;
        public double HangerRodTensionRight { get; private set; } = 0;
    }
}
