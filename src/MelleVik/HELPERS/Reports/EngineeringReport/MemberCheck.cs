using DocumentFormat.OpenXml.Wordprocessing;
using MelleVik.HELPERS.Reports.EngineeringReport;
using SydeNor.Data;
using SydeNor.Reporting;
using MelleVik.HELPERS.Reports;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MelleVik.HELPERS.Reports.Models.EngineeringInfo;

namespace MelleVik.HELPERS.Reports.EngineeringReport
{
    /// <summary>
    /// A class to represent Member Check Calculation properties 
    /// </summary>
    internal class MemberCheck : SectionBase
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
        /// Gets or sets the rod buckling check list.
        /// </summary>
        /// <value>
        /// The rod buckling check list.
        /// </value>
        private List<RodBucklingCheck> RodBucklingCheckList { get; set; }


        /// <summary>
        /// Gets or sets the rod tension check list.
        /// </summary>
        /// <value>
        /// The rod tension check list.
        /// </value>
        private List<RodTensionCheck> RodTensionCheckList { get; set; }

        /// <summary>
        /// Gets or sets the member buckling check list.
        /// </summary>
        /// <value>
        /// The member buckling check list.
        /// </value>
        private List<MemberBucklingCheck> MemberBucklingCheckList { get; set; }


        /// <summary>
        /// Gets or sets the member tension check list.
        /// </summary>
        /// <value>
        /// The member tension check list.
        /// </value>
        private List<MemberTensionCheck> MemberTensionCheckList { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="MemberCheck"/> class.
        /// </summary>
        /// <param name="assemblyInfo">The assembly information.</param>
        public MemberCheck(AssemblyInfoBase assemblyInfo)
        {
            PrefabId = "Prefab ID";
            RodBucklingCheckList = new List<RodBucklingCheck>();
            RodTensionCheckList = new List<RodTensionCheck>();
            MemberBucklingCheckList = new List<MemberBucklingCheck>();
            MemberTensionCheckList = new List<MemberTensionCheck>();
        }

        /// <summary>
        /// Adds a rod buckling check.
        /// </summary>
        /// <param name="rodBucklingCheck">The rod buckling check.</param>
        public void AddRodBucklingCheck(RodBucklingCheck rodBucklingCheck)
        {
            RodBucklingCheckList.Add(rodBucklingCheck);
        }

        /// <summary>
        /// Adds the rod tension check.
        /// </summary>
        /// <param name="rodTensionCheck">The rod tension check.</param>
        public void AddRodTensionCheck(RodTensionCheck rodTensionCheck)
        {
            RodTensionCheckList.Add(rodTensionCheck);
        }


        /// <summary>
        /// Adds a member buckling check.
        /// </summary>
        /// <param name="memberBucklingCheck">The member buckling check.</param>
        public void AddMemberBucklingCheck(MemberBucklingCheck memberBucklingCheck)
        {
            MemberBucklingCheckList.Add(memberBucklingCheck);
        }


        /// <summary>
        /// Adds a member tension check.
        /// </summary>
        /// <param name="memberTensionCheck">The member tension check.</param>
        public void AddMemberTensionCheck(MemberTensionCheck memberTensionCheck)
        {
            MemberTensionCheckList.Add(memberTensionCheck);
        }

        /// <summary>
        /// Build the Engineering Report section data.
        /// </summary>
        /// <returns></returns>
        public override byte[] BuildSectionData()
        {
            // The member check section is built up as bytes. It starts with the heading document,
            // and each check section is merged onto it in the list order below.
            byte[] mergedStream = null;          

            // convert template into bytes stored in stream
            var data = ReadAllBytes(GlobalSettings.Instance.EngineeringReportPath.SectionMemberCheckCalculationHeading);

            using (MemoryStream tempStream = new MemoryStream())
            {
                // write bytes to stream
                tempStream.Write(data, 0, data.Length);

                // replace tokens in the resulting document
                using (var wordDocument = DocumentFormat.OpenXml.Packaging.WordprocessingDocument.Open(tempStream, true))
                {
                    Body body = wordDocument.MainDocumentPart.Document.Body;
                    ReplaceTokenWithValue(body, "PrefabId", this, PrefabId);
                    wordDocument.Close();
                }
                // The heading bytes are taken after the document is closed, so they include the
                // replaced PrefabId.
                mergedStream = tempStream.ToArray();
            }

            // Merge all rod buckling check
            foreach (var rodCheck in RodBucklingCheckList)
            {
                // Every check's BuildSectionData result is merged with the running document, and
                // the merged bytes become the new running document. The loops run rod buckling,
                // rod tension, member buckling and then member tension, and that order sets where
                // the sections appear.
                mergedStream = MergeTool.MergeWordDocuments(rodCheck.BuildSectionData(), mergedStream);
            }

            // Merge all rod tension check
            foreach (var rodCheck in RodTensionCheckList)
            {
                mergedStream = MergeTool.MergeWordDocuments(rodCheck.BuildSectionData(), mergedStream);
            }

            // Merge all member Compression check
            foreach (var memberBucklingCheck in MemberBucklingCheckList)
            {
                // A member buckling check is merged only when the compression is positive. Zero or
                // tension members add no compression section.
                if (memberBucklingCheck.MemberCompression > 0)
                {
                    mergedStream = MergeTool.MergeWordDocuments(memberBucklingCheck.BuildSectionData(), mergedStream);
                }
            }

            // Merge all member Tension check
            foreach (var memberTensionCheck in MemberTensionCheckList)
            {
                // Member tension checks are merged with no filtering, so each one added gives a
                // section.
                mergedStream = MergeTool.MergeWordDocuments(memberTensionCheck.BuildSectionData(), mergedStream);
            }

            // When all four lists are empty, only the heading section is returned.
            return mergedStream;
        }
    }
}
