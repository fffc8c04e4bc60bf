/*
 * Builds the engineering-report record for one seismic support that uses a single splayed bracing
 * arrangement. The static factory fills the record in a fixed sequence. It first gathers component
 * infos and identifiers from the support element and attaches the hanger info. It then copies
 * angle and force readings from each splayed brace of the hanger attachment into the matching
 * corner slots of the base class. Last, it reads anchor and rod forces from the hanger
 * attachment's own element. Every property has a non-public setter, so these values only change
 * inside this factory or the base classes.
 */
using Autodesk.Revit.DB;
using SydeNor.Data;
using MelleVik.Common;
using MelleVik.HELPERS.Models;
using MelleVik.MepSystems;
using System.Collections.Generic;

namespace MelleVik.HELPERS.Reports.Models.EngineeringInfo
{
    internal class SingleSplayedSeismicSupportInfo : SplayedSeismicSupportInfoBase
    {
        /// <summary>
        /// Private so that instances come only from GetSeismicSupportInfo, which fills in every
        /// value before returning.
        /// </summary>
        private SingleSplayedSeismicSupportInfo() { }
        /// <summary>
        /// Assembles the record from the catalog cache, support element, hanger attachment, hanger
        /// info and ray tracer. A parameter that the lookups do not find leaves its property
        /// unchanged: null for the nullable corner and compression values, 0.0 for the non-nullable
        /// hanger tensions.
        /// </summary>
        public static SingleSplayedSeismicSupportInfo GetSeismicSupportInfo(Dictionary<HangerComponentType, List<HangerComponent>> catalogCache,
                                                                            Element seismicSupportElement,
                                                                            HangerAttachment hangerAttachment,
                                                                            HangerInfo hangerInfo,
                                                                            RayTracer rayTracer)
        {
            SingleSplayedSeismicSupportInfo singleSplayedSeismicSupportInfo = new SingleSplayedSeismicSupportInfo();

            // The catalog cache and ray tracer are used only by this call; everything after it
            // reads element parameters directly.
            singleSplayedSeismicSupportInfo.AddHangerComponentInfos(catalogCache, seismicSupportElement, rayTracer);
            singleSplayedSeismicSupportInfo.SetElementId(seismicSupportElement);
            singleSplayedSeismicSupportInfo.SetMark(seismicSupportElement);
            singleSplayedSeismicSupportInfo.SetPrefabID(seismicSupportElement);
            singleSplayedSeismicSupportInfo.SetTypePrefabID(seismicSupportElement);

            singleSplayedSeismicSupportInfo.Hanger = hangerInfo;

            // Reused for the three hanger-element lookups after the brace loop.
            Parameter p;

            // All five parameters are looked up on every brace before its type is known. The type
            // then picks which corner receives them. If two braces report the same SupportType,
            // the later one overwrites only the values it actually has.
            foreach (SeismicSupport seismicSupport in hangerAttachment.SplayedSeismicSupports)
            {
                Parameter thetaVertical = ParameterHelper.LookupParameter(seismicSupport.Element,
                                                                          ParameterName.VerticalSupportAngle,
                                                                          false);
                Parameter support1Compression = ParameterHelper.LookupParameter(seismicSupport.Element,
                                                                                ParameterName.Support1Compression,
                                                                                false);
                Parameter support1Tension = ParameterHelper.LookupParameter(seismicSupport.Element,
                                                                            ParameterName.Support1Tension,
                                                                            false);
                Parameter anchor1Tension = ParameterHelper.LookupParameter(seismicSupport.Element,
                                                                           ParameterName.Anchor1Tension,
                                                                           false);
                Parameter anchor1Shear = ParameterHelper.LookupParameter(seismicSupport.Element,
                                                                         ParameterName.Anchor1Shear,
                                                                         false);

                // The parameter names are the same for every brace, and only SupportType decides
                // the corner. For example, Support1Tension on a FrontRightDiagonal brace lands in
                // BraceDiagTensionFrontRight. Support types other than these four cases are
                // skipped silently, and no ThetaHorz value is set anywhere in this method.
                switch (seismicSupport.SupportType)
                {
                    case SeismicSupport.SupportTypes.BackLeftDiagonal:

                        if (thetaVertical is not null)
                            singleSplayedSeismicSupportInfo.ThetaVertBackLeft = thetaVertical.AsDouble();
                        if (support1Compression is not null)
                            singleSplayedSeismicSupportInfo.BraceDiagCompressionBackLeft = support1Compression.AsWeightInKg();
                        if (support1Tension is not null)
                            singleSplayedSeismicSupportInfo.BraceDiagTensionBackLeft = support1Tension.AsWeightInKg();
                        if (anchor1Tension is not null)
                            singleSplayedSeismicSupportInfo.AnchorDiagTensionBackLeft = anchor1Tension.AsWeightInKg();
                        if (anchor1Shear is not null)
                            singleSplayedSeismicSupportInfo.AnchorDiagShearBackLeft = anchor1Shear.AsWeightInKg();

                        break;
                    case SeismicSupport.SupportTypes.BackRightDiagonal:

                        if (thetaVertical is not null)
                            singleSplayedSeismicSupportInfo.ThetaVertBackRight = thetaVertical.AsDouble();
                        if (support1Compression is not null)
                            singleSplayedSeismicSupportInfo.BraceDiagCompressionBackRight = support1Compression.AsWeightInKg();
                        if (support1Tension is not null)
                            singleSplayedSeismicSupportInfo.BraceDiagTensionBackRight = support1Tension.AsWeightInKg();
                        if (anchor1Tension is not null)
                            singleSplayedSeismicSupportInfo.AnchorDiagTensionBackRight = anchor1Tension.AsWeightInKg();
                        if (anchor1Shear is not null)
                            singleSplayedSeismicSupportInfo.AnchorDiagShearBackRight = anchor1Shear.AsWeightInKg();

                        break;
                    case SeismicSupport.SupportTypes.FrontLeftDiagonal:

                        if (thetaVertical is not null)
                            singleSplayedSeismicSupportInfo.ThetaVertFrontLeft = thetaVertical.AsDouble();
                        if (support1Compression is not null)
                            singleSplayedSeismicSupportInfo.BraceDiagCompressionFrontLeft = support1Compression.AsWeightInKg();
                        if (support1Tension is not null)
                            singleSplayedSeismicSupportInfo.BraceDiagTensionFrontLeft = support1Tension.AsWeightInKg();
                        if (anchor1Tension is not null)
                            singleSplayedSeismicSupportInfo.AnchorDiagTensionFrontLeft = anchor1Tension.AsWeightInKg();
                        if (anchor1Shear is not null)
                            singleSplayedSeismicSupportInfo.AnchorDiagShearFrontLeft = anchor1Shear.AsWeightInKg();

                        break;
                    case SeismicSupport.SupportTypes.FrontRightDiagonal:

                        if (thetaVertical is not null)
                            singleSplayedSeismicSupportInfo.ThetaVertFrontRight = thetaVertical.AsDouble();
                        if (support1Compression is not null)
                            singleSplayedSeismicSupportInfo.BraceDiagCompressionFrontRight = support1Compression.AsWeightInKg();
                        if (support1Tension is not null)
                            singleSplayedSeismicSupportInfo.BraceDiagTensionFrontRight = support1Tension.AsWeightInKg();
                        if (anchor1Tension is not null)
                            singleSplayedSeismicSupportInfo.AnchorDiagTensionFrontRight = anchor1Tension.AsWeightInKg();
                        if (anchor1Shear is not null)
                            singleSplayedSeismicSupportInfo.AnchorDiagShearFrontRight = anchor1Shear.AsWeightInKg();

                        break;
                }
            }

            // Set to the constant 1.0 whatever the input elements hold.
            singleSplayedSeismicSupportInfo.AnchorPryingFactor = 1.0;

            // The hanger values come from the attachment element itself, not from its braces. They
            // reuse the same parameter names as the brace forces.
            p = ParameterHelper.LookupParameter(hangerAttachment.Element, ParameterName.Anchor1Tension, false);
            if (p is not null)
            {
                singleSplayedSeismicSupportInfo.HangerAnchorTension = p.AsWeightInKg();
            }

            // Compression is stored only when it is strictly positive. A reading of 0.0 or -3.5
            // leaves HangerRodCompression null, which is why this property, unlike the two
            // tensions, is nullable.
            p = ParameterHelper.LookupParameter(hangerAttachment.Element, ParameterName.Support1Compression, false);
            if (p is not null)
            {
                double rodCompressionValue = p.AsWeightInKg();
                if (rodCompressionValue > 0.0)
                {
                    singleSplayedSeismicSupportInfo.HangerRodCompression = rodCompressionValue;
                }
            }

            // Tension is stored exactly as read, including zero or negative values, with no
            // positivity filter.
            p = ParameterHelper.LookupParameter(hangerAttachment.Element, ParameterName.Support1Tension, false);
            if (p is not null)
            {
                singleSplayedSeismicSupportInfo.HangerRodTension = p.AsWeightInKg();
            }

            return singleSplayedSeismicSupportInfo;
        }

        /// <summary>
        /// Stays 0.0 when the hanger element has no Anchor1Tension parameter, so a missing value
        /// and a true zero look the same.
        /// </summary>
        public double HangerAnchorTension { get; private set; }
        /// <summary>
        /// Null means either no Support1Compression parameter was found or its value was not above
        /// zero.
        /// </summary>
        public double? HangerRodCompression { get; private set; }
        /// <summary>
        /// Like HangerAnchorTension, this defaults to 0.0 when the parameter is missing.
        /// </summary>
        public double HangerRodTension { get; private set; }
    }
}
