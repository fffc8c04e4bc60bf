using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using SydeNor.Data;
using SydeNor.Reporting;
using MelleVik.HELPERS.Extensions;
using MelleVik.HELPERS.Reports;
using MelleVik.HELPERS.Reports.EngineeringReport;
using System;
using System.IO;
using System.Linq;

namespace MelleVik.HELPERS.Reports.EngineeringReport
{
    /// <summary>
    /// A class to represent Component Summary properties that will be converted
    /// to tokens to insert in Engineering Report.
    /// </summary>
    /// <remarks>
    /// The ComponentSummary class is a type of SectionBase when is responsible for
    /// converting properties and fields defined here into tokens which can be found
    /// in templates used to build Engineering Report.
    /// </remarks>
    internal class ComponentSummary : SectionBase
    {
        /// <summary>
        /// Gets or sets the component type.
        /// </summary>
        /// <value>
        /// The component type.
        /// </value>
        [ReportToken("[type]")]
        public ComponentType ComponentType { get; set; }

        /// <summary>
        /// Gets or sets the area.
        /// </summary>
        /// <value>
        /// The area.
        /// </value>
        [ReportToken("[area]")]
        public double Area { get; set; }

        /// <summary>
        /// Gets or sets the duct inside height.
        /// </summary>
        /// <value>
        /// The duct inside height.
        /// </value>
        [ReportToken("[duct.inside.height]")]
        public double DuctInsideHeight { get; set; }

        /// <summary>
        /// Gets or sets the duct inside width.
        /// </summary>
        /// <value>
        /// The duct inside width.
        /// </value>
        [ReportToken("[duct.inside.width]")]
        public double DuctInsideWidth { get; set; }

        /// <summary>
        /// Gets or sets the conduit diameter.
        /// </summary>
        /// <value>
        /// The diameter.
        /// </value>
        [ReportToken("[conduit.inside.diameter]")]
        public double InsideDiameter { get; set; }

        /// <summary>
        /// Gets or sets the material.
        /// </summary>
        /// <value>
        /// The material.
        /// </value>
        public String Material { get; set; }

        /// <summary>
        /// Gets or sets the moment of inertia x.
        /// </summary>
        /// <value>
        /// The moment of inertia x.
        /// </value>
        [ReportToken("[moment.of.inertia.x]")]
        public double MomentOfInertiaX { get; set; }

        /// <summary>
        /// Gets or sets the moment of inertia y.
        /// </summary>
        /// <value>
        /// The moment of inertia y.
        /// </value>
        [ReportToken("[moment.of.inertia.y]")]
        public double MomentOfInertiaY { get; set; }

        /// <summary>
        /// Gets or sets the conduit outside diameter.
        /// </summary>
        /// <value>
        /// The outside diameter.
        /// </value>
        [ReportToken("[conduit.outside.diameter]")]
        public double OutsideDiameter { get; set; }

        /// <summary>
        /// Gets or sets the pipe internal pressure.
        /// </summary>
        /// <value>
        /// The pipe internal pressure.
        /// </value>
        [ReportToken("[pipe.internal.pressure]")]
        public double PipeInternalPressure { get; set; }

        /// <summary>
        /// Gets or sets the section modulus x.
        /// </summary>
        /// <value>
        /// The section modulus x.
        /// </value>
        [ReportToken("[section.modulus.x]")]
        public double SectionModulusX { get; set; }

        /// <summary>
        /// Gets or sets the section modulus y.
        /// </summary>
        /// <value>
        /// The section modulus y.
        /// </value>
        [ReportToken("[section.modulus.y]")]
        public double SectionModulusY { get; set; }

        /// <summary>
        /// Gets or sets the size.
        /// </summary>
        /// <value>
        /// The size.
        /// </value>
        public string Size { get; set; }

        /// <summary>
        /// Gets or sets the ultimate strength.
        /// </summary>
        /// <value>
        /// The ultimate strength.
        /// </value>
        [ReportToken("[ultimate.strength]")]
        public double UltimateStrength { get; set; }

        /// <summary>
        /// Gets or sets the wall thickness.
        /// </summary>
        /// <value>
        /// The wall thickness.
        /// </value>
        [ReportToken("[wall.thickness]")]
        public double WallThickness { get; set; }

        /// <summary>
        /// Gets or sets the weight.
        /// </summary>
        /// <value>
        /// The weight.
        /// </value>
        [ReportToken("[weight]")]
        public double Weight { get; set; }

        /// <summary>
        /// Gets or sets the yield strength.
        /// </summary>
        /// <value>
        /// The yield strength.
        /// </value>
        [ReportToken("[yield.strength]")]
        public double YieldStrength { get; set; }

        /// <summary>
        /// Gets or sets the youngs modulus.
        /// </summary>
        /// <value>
        /// The youngs modulus.
        /// </value>
        [ReportToken("[youngs.modulus]")]
        public double YoungsModulus { get; set; }

        # region Seismic Calculation Specific

        /// <summary>
        /// Gets or sets the response modification factor.
        /// </summary>
        /// <value>
        /// The response modification factor.
        /// </value>
        [ReportToken("[response.modification.factor]")]
        public double ResponseModificationFactor { get; set; }

        /// <summary>
        /// Gets or sets the normalized component height.
        /// </summary>
        /// <value>
        /// The normalized component height.
        /// </value>
        [ReportToken("[normalized.height.z]")]
        public double NormalizedComponentHeight { get; set; }

        /// <summary>
        /// Gets or sets the component amplification factor.
        /// </summary>
        /// <value>
        /// The component amplification factor.
        /// </value>
        [ReportToken("[amplification.factor]")]
        public double ComponentAmplificationFactor { get; set; }

        /// <summary>
        /// Gets or sets the overstrength factor.
        /// </summary>
        /// <value>
        /// The overstrength factor.
        /// </value>
        [ReportToken("[over.strength.factor]")]
        public double OverStrengthFactor { get; set; }

        /// <summary>
        /// Gets or sets the component importance factor.
        /// </summary>
        /// <value>
        /// The component importance factor.
        /// </value>
        [ReportToken("[importance.factor]")]
        public double ComponentImportanceFactor { get; set; }

        /// <summary>
        /// Gets or sets the short period spectral acceleration.
        /// </summary>
        /// <value>
        /// The short period spectral acceleration.
        /// </value>
        [ReportToken("[short.period.spectral]")]
        public double ShortPeriodSpectralAcceleration { get; set; }

        #endregion

        /// <summary>
        /// Build the Engineering Report section data.
        /// </summary>
        /// <returns></returns>
        public override byte[] BuildSectionData()
        {
            // pick one of two template based on switch
            using (MemoryStream mergedStream = new MemoryStream())
            {
                // convert template into bytes stored in stream
                // grab the appropriate template based on seismic versus Non-seismic
                byte[] data = null;
                // ConsiderSeismic chooses both the template and, further down, whether the seismic
                // tokens are filled. The two checks must agree, because the seismic tokens are
                // expected only in the seismic template.
                if (ConsiderSeismic)
                {
                    data = ReadAllBytes(GlobalSettings.Instance.EngineeringReportPath.SectionComponentSummarySeismic);
                }
                else
                {
                    data = ReadAllBytes(GlobalSettings.Instance.EngineeringReportPath.SectionComponentSummary);
                }

                // write bytes to stream
                mergedStream.Write(data, 0, data.Length);

                // replace tokens in the resulting document
                using (var wordDocument = DocumentFormat.OpenXml.Packaging.WordprocessingDocument.Open(mergedStream, true))
                {
                    // The body is taken before the image swap. ReplaceFirstImagePartContents works
                    // on the part, not the body, so the order of these two steps does not matter
                    // here.
                    Body body = wordDocument.MainDocumentPart.Document.Body;

                    // Insert the image of the cross-section at the first location
                    ReplaceFirstImagePartContents(wordDocument.MainDocumentPart, GetCrossSectionImagePath());

                    // Replace Text
                    ReplaceTokenWithValue(body, "ComponentType", this, $"{ComponentType.ToString().BreakWordsAtUpperCase()} - {Material} - {Size}");

                    // Replace Tokens with values
                    ReplaceTokenWithValue(body, "Weight", this, Weight, decimalPlaces: 2);
                    // Young's modulus is written with no decimals because its value is large. For
                    // example, 29000000.4 appears as 29000000.
                    ReplaceTokenWithValue(body, "YoungsModulus", this, YoungsModulus, decimalPlaces: 0);
                    ReplaceTokenWithValue(body, "YieldStrength", this, YieldStrength, decimalPlaces: 2);
                    ReplaceTokenWithValue(body, "UltimateStrength", this, UltimateStrength, decimalPlaces: 2);

                    // The template carries rows for both pipe and duct. Each branch fills its own
                    // tokens and removes a row from the other family, so the report shows only the
                    // rows that apply.
                    switch (ComponentType)
                    {
                        case ComponentType.CircularPipe:
                        case ComponentType.SprinklerPipe:
                        case ComponentType.Conduit:
                            ReplaceTokenWithValue(body, "InsideDiameter", this, InsideDiameter, decimalPlaces: 2);
                            ReplaceTokenWithValue(body, "OutsideDiameter", this, OutsideDiameter, decimalPlaces: 2);
                            ReplaceTokenWithValue(body, "PipeInternalPressure", this, PipeInternalPressure, decimalPlaces: 2);
                            // Only the row holding DuctInsideHeight is removed. DuctInsideWidth is
                            // neither filled nor removed here, so the template must keep it in
                            // that same row, or its token will stay visible.
                            RemoveTableRowContainingToken(body, "DuctInsideHeight", this);                            
                            break;

                        case ComponentType.RoundDuct:
                        case ComponentType.RectangularDuct:
                        case ComponentType.OvalDuct:
                            ReplaceTokenWithValue(body, "DuctInsideHeight", this, DuctInsideHeight, decimalPlaces: 2);
                            ReplaceTokenWithValue(body, "DuctInsideWidth", this, DuctInsideWidth, decimalPlaces: 2);
                            // Only the row holding PipeInternalPressure is removed. InsideDiameter
                            // and OutsideDiameter are not handled on this path, so their tokens
                            // remain unless the template keeps them in that row.
                            RemoveTableRowContainingToken(body, "PipeInternalPressure", this);
                            break;                        

                        case ComponentType.CableTray:
                        case ComponentType.Unspecified:
                        // Cable tray and unspecified types fill no diameter or duct tokens and
                        // remove no rows, so those tokens stay in the document as written.
                        default:
                            break;
                    }

                    // Wall thickness keeps four decimals because it is usually a small fraction.
                    // For example, 0.15432 appears as 0.1543.
                    ReplaceTokenWithValue(body, "WallThickness", this, WallThickness, decimalPlaces: 4);
                    ReplaceTokenWithValue(body, "Area", this, Area, decimalPlaces: 2);
                    ReplaceTokenWithValue(body, "MomentOfInertiaX", this, MomentOfInertiaX, decimalPlaces: 2);
                    ReplaceTokenWithValue(body, "MomentOfInertiaY", this, MomentOfInertiaY, decimalPlaces: 2);
                    ReplaceTokenWithValue(body, "SectionModulusX", this, SectionModulusX, decimalPlaces: 2);
                    ReplaceTokenWithValue(body, "SectionModulusY", this, SectionModulusY, decimalPlaces: 2);
                    // The design method is filled after the size tokens but separately from them,
                    // because its text depends only on ComponentType.
                    SetDesignMethodText(body);

                    // Seismic tokens are filled only on the seismic path. The non-seismic template
                    // is expected not to contain them.
                    if (ConsiderSeismic)
                    {
                        ReplaceTokenWithValue(body, "ResponseModificationFactor", this, ResponseModificationFactor, decimalPlaces: 2);
                        ReplaceTokenWithValue(body, "ComponentAmplificationFactor", this, ComponentAmplificationFactor, decimalPlaces: 2);
                        ReplaceTokenWithValue(body, "ComponentImportanceFactor", this, ComponentImportanceFactor, decimalPlaces: 2);
                        ReplaceTokenWithValue(body, "NormalizedComponentHeight", this, NormalizedComponentHeight, decimalPlaces: 2);
                        ReplaceTokenWithValue(body, "OverStrengthFactor", this, OverStrengthFactor, decimalPlaces: 2);
                        // Spectral acceleration keeps three decimals. For example, 1.2345 appears
                        // as 1.235.
                        ReplaceTokenWithValue(body, "ShortPeriodSpectralAcceleration", this, ShortPeriodSpectralAcceleration, decimalPlaces: 3);
                    }

                    // Close flushes the edited package into mergedStream before ToArray reads it.
                    wordDocument.Close();
                }

                return mergedStream.ToArray();
            }
        }

        /// <summary>
        /// Gets the cross section image.
        /// </summary>
        /// <returns></returns>
        private string GetCrossSectionImagePath()
        {
            // The image paths must match the row handling in BuildSectionData: all three round
            // types share the circular-pipe picture.
            switch (ComponentType)
            {
                case ComponentType.CircularPipe:
                case ComponentType.SprinklerPipe:
                case ComponentType.Conduit:
                    return GlobalSettings.Instance.EngineeringReportPath.ImageComponentCrossSectionCircularPipe;
                case ComponentType.RoundDuct:
                    return GlobalSettings.Instance.EngineeringReportPath.ImageComponentCrossSectionCircularDuct;
                case ComponentType.RectangularDuct:
                    return GlobalSettings.Instance.EngineeringReportPath.ImageComponentCrossSectionRectangularDuct;
                case ComponentType.OvalDuct:
                    return GlobalSettings.Instance.EngineeringReportPath.ImageComponentCrossSectionFlatOvalDuct;
                case ComponentType.CableTray:
                    return GlobalSettings.Instance.EngineeringReportPath.ImageComponentCrossSectionCableTray;                
                case ComponentType.Unspecified:
                default:
                    // An empty path is returned for unspecified or unknown types. What
                    // ReplaceFirstImagePartContents does with an empty path depends on that
                    // method.
                    return string.Empty;
            }
        }

        /// <summary>
        /// Sets the design method text.
        /// </summary>
        /// <param name="body">The body.</param>
        private void SetDesignMethodText(Body body)
        {
            // Conduit, cable tray and unspecified types leave the message empty, so the design
            // method token is replaced with nothing rather than left in place.
            string msg = string.Empty;
            switch (ComponentType)
            {
                case ComponentType.CircularPipe:
                    msg = "ASME B31.9";
                    break;
                case ComponentType.SprinklerPipe:
                    msg = "NFPA 13";
                    break;
                case ComponentType.RoundDuct:
                case ComponentType.RectangularDuct:
                case ComponentType.OvalDuct:
                    msg = "SMACNA HVAC Duct Construction Standards";
                    break;
                case ComponentType.Conduit:                    
                case ComponentType.CableTray:
                case ComponentType.Unspecified:
                default:
                    break;
            }

            // Replace text with values
            ReplaceTextWithValue(body, "[design.method]", msg, true);
        }
    }
}
