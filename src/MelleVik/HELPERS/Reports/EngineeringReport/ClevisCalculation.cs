using DocumentFormat.OpenXml.Wordprocessing;
using SydeNor.Data;
using MelleVik.HELPERS.Extensions;
using MelleVik.HELPERS.Reports;
using MelleVik.HELPERS.Reports.EngineeringReport;
using System.IO;
using System.Linq;

namespace MelleVik.HELPERS.Reports.EngineeringReport
{
    /// <summary>
    /// A class to represent Clevis Calculation section of Engineering Report.
    /// </summary>
    /// <remarks>
    /// The ClevisCalculation class is a type of SectionBase when is responsible for
    /// converting properties and fields defined here into tokens which can be found
    /// in templates used to build Engineering Report.
    /// </remarks>
    internal class ClevisCalculation : SectionBase
    {
        /// <summary>
        /// Gets or sets the prefab identifier.
        /// </summary>
        /// <value>
        /// The prefab identifier.
        /// </value>
        [ReportToken("[prefab.id]")]
        public string PrefabId { get; set; }

        /// <summary>
        /// Gets or sets the manufacturer reference data.
        /// </summary>
        /// <value>
        /// The manufacturer reference data.
        /// </value>
        [ReportToken("[manufacturer.reference]")]
        public string ManufacturerReferenceData { get; set; }

        /// <summary>
        /// Gets or sets the manufacturer name.
        /// </summary>
        /// <value>
        /// The manufacturer name.
        /// </value>
        [ReportToken("[manufacturer]")]
        public string ManufacturerName { get; set; }

        /// <summary>
        /// Gets or sets the product identifier.
        /// </summary>
        /// <value>
        /// The product identifier.
        /// </value>
        [ReportToken("[product.id]")]
        public string ProductId { get; set; }

        /// <summary>
        /// Gets or sets the capacity.
        /// </summary>
        /// <value>
        /// The capacity.
        /// </value>
        [ReportToken("[capacity]")]
        public double Capacity { get; set; }

        /// <summary>
        /// Gets or sets the weight of the product.
        /// </summary>
        /// <value>
        /// The weight.
        /// </value>
        [ReportToken("[product.weight]")]
        public double ProductWeight { get; set; }

        /// <summary>
        /// Gets or sets the trapeze load.
        /// </summary>
        /// <value>
        /// The trapeze load.
        /// </value>
        [ReportToken("[trapeze.load]")]
        public double TrapezeLoad { get; set; }

        /// <summary>
        /// Gets or sets the design proof ratio.
        /// </summary>
        /// <value>
        /// The design proof ratio.
        /// </value>
        [ReportToken("[design.proof.ratio]")]
        public double DesignProofRatio { get; set; }

        /// <summary>
        /// Build the Engineering Report section data.
        /// </summary>
        /// <returns></returns>
        public override byte[] BuildSectionData()
        {
            // The template bytes are copied into an expandable MemoryStream because
            // WordprocessingDocument.Open with editing enabled needs a writable, resizable stream.
            // A stream built over the byte array alone could not grow when the replaced tokens
            // make the package larger.
            using (MemoryStream mergedStream = new MemoryStream())
            {
                // convert template into bytes stored in stream
                var data = ReadAllBytes(GlobalSettings.Instance.EngineeringReportPath.SectionClevisCalculation);

                // write bytes to stream
                mergedStream.Write(data, 0, data.Length);

                // replace tokens in the resulting document
                using (var wordDocument = DocumentFormat.OpenXml.Packaging.WordprocessingDocument.Open(mergedStream, true))
                {
                    // Tokens are replaced only in the main document body, so a token placed in a
                    // header, footer or text box of the clevis template stays unreplaced.
                    Body body = wordDocument.MainDocumentPart.Document.Body;
                    ReplaceTokenWithValue(body, "PrefabId", this, PrefabId);
                    ReplaceTokenWithValue(body, "ManufacturerReferenceData", this, ManufacturerReferenceData);
                    ReplaceTokenWithValue(body, "ManufacturerName", this, ManufacturerName);
                    ReplaceTokenWithValue(body, "ProductId", this, ProductId);
                    // Numeric values are written with two decimal places. For example, a capacity
                    // of 1234.5678 appears as 1234.57.
                    ReplaceTokenWithValue(body, "Capacity", this, Capacity, decimalPlaces: 2);
                    ReplaceTokenWithValue(body, "ProductWeight", this, ProductWeight, decimalPlaces: 2);
                    ReplaceTokenWithValue(body, "TrapezeLoad", this, TrapezeLoad, decimalPlaces: 2);
                    ReplaceTokenWithValue(body, "DesignProofRatio", this, DesignProofRatio, decimalPlaces: 2);
                    // Closing the document writes the edited package back into mergedStream.
                    // ToArray must come after this point, or the returned bytes still hold the
                    // unedited template.
                    wordDocument.Close();
                }
                // ToArray is called after the document is disposed but before the stream is. It
                // returns a copy, so the bytes stay valid once the using block ends.
                return mergedStream.ToArray();
            }
        }
    }
}
