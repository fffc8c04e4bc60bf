/*
 * Produces the seismic force calculation section of the engineering report as Word document bytes.
 * BuildSectionData reads the configured template, copies it into an expandable MemoryStream and
 * opens it for editing. It then replaces the placeholder of each of the eight acceleration
 * properties with its value at two decimals, using the base class's double overload. The edited
 * package is written back to the stream when the document closes, and the stream's bytes are
 * returned.
 */
using DocumentFormat.OpenXml.Packaging;
using System.IO;

namespace MelleVik.HELPERS.Reports.EngineeringReport
{
    internal class SeismicForceCalculation : SectionBase
    {
        /// <summary>
        /// Each ReportToken attribute holds the placeholder text for its property; BuildSectionData
        /// passes nameof the property so the base class can find the attribute by reflection, and a
        /// rename stays consistent.
        /// </summary>
        [ReportToken("[asd.horz.fp.wp.acceleration]")]
        public double AsdHorizontalFpWpAcceleration { get; set; }

        [ReportToken("[asd.vert.fp.wp.acceleration]")]
        public double AsdVerticalFpWpAcceleration { get; set; }

        [ReportToken("[horz.fp.wp.acceleration]")]
        public double HorizontalFpWpAcceleration { get; set; }

        [ReportToken("[horz.fpmax.wp.acceleration]")]
        public double HorizontalFpmaxWpAcceleration { get; set; }

        [ReportToken("[horz.fpmin.wp.acceleration]")]
        public double HorizontalFpMinWpAcceleration { get; set; }

        [ReportToken("[fp.wp.acceleration.min.max.limits]")]
        public double HorizontalFpWpAccelerationMinMaxLimits { get; set; }

        [ReportToken("[horz.fpanchor.wp.acceleration]")]
        public double HorizontalFpanchorWpAcceleration { get; set; }

        [ReportToken("[vert.fp.wp.acceleration]")]
        public double VerticalFpWpAcceleration { get; set; }

        public override byte[] BuildSectionData()
        {
            // Starting from an empty MemoryStream keeps it resizable, which the package needs when
            // it saves edits larger than the template.
            using (var memoryStream = new MemoryStream())
            {
                byte[] stream = ReadAllBytes(SydeNor.Data.GlobalSettings.Instance.EngineeringReportPath.SectionSeismicForceCalculation);

                // Add this stream to the memory stream and open as word doc
                memoryStream.Write(stream, 0, stream.Length);
                using (var wordprocessingDocument = WordprocessingDocument.Open(memoryStream, true))
                {
                    var fileBody = wordprocessingDocument.MainDocumentPart.Document.Body;

                    // A value of double.MaxValue prints as NA, and a token that does not appear in
                    // the template simply leaves nothing to replace.
                    ReplaceTokenWithValue(fileBody, nameof(AsdHorizontalFpWpAcceleration), this, AsdHorizontalFpWpAcceleration);
                    ReplaceTokenWithValue(fileBody, nameof(AsdVerticalFpWpAcceleration), this, AsdVerticalFpWpAcceleration);
                    ReplaceTokenWithValue(fileBody, nameof(HorizontalFpWpAcceleration), this, HorizontalFpWpAcceleration);
                    ReplaceTokenWithValue(fileBody, nameof(HorizontalFpmaxWpAcceleration), this, HorizontalFpmaxWpAcceleration);
                    ReplaceTokenWithValue(fileBody, nameof(HorizontalFpMinWpAcceleration), this, HorizontalFpMinWpAcceleration);
                    ReplaceTokenWithValue(fileBody, nameof(HorizontalFpWpAccelerationMinMaxLimits), this, HorizontalFpWpAccelerationMinMaxLimits);
                    ReplaceTokenWithValue(fileBody, nameof(HorizontalFpanchorWpAcceleration), this, HorizontalFpanchorWpAcceleration);
                    ReplaceTokenWithValue(fileBody, nameof(VerticalFpWpAcceleration), this, VerticalFpWpAcceleration);

                    // Closing saves the changes into memoryStream, so ToArray below returns the
                    // edited document rather than the template.
                    wordprocessingDocument.Close();
                }

                return memoryStream.ToArray();
            }
        }
    }
}
