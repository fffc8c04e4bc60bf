/*
 * Counts hanger and seismic support family instances in the document and posts the counts together
 * with project information. RunMethod calls the static PostBraterioData on the command's document.
 * That method collects the relevant family names, groups matching generic model instances by
 * family name and instance name, and sums two cut-length parameters per group. It sends the result
 * only when at least one group exists.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI;
using BradeLia.Logging;
using BradeLia.Logging.Analytics;
using BradeLia.Revit.Ribbon;
using SydeNor.MepSystems.Model;
using MelleVik.MepSystems;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;
using Document = Autodesk.Revit.DB.Document;
using ProjectSettings = MelleVik.HELPERS.Reports.Models.ProjectSettings;
using ObroLix.HELPERS;


namespace MelleVik.Commands
{
    public class GetBrateRioContentCounts : IHangerWorksCommand
    {
        internal override BradeLiaButton Button { get; }

        private protected override Result RunMethod()
        {
            PostBraterioData(Doc);

            return Result.Succeeded;
        }


        public static void PostBraterioData(Document Doc)
        {
            // Get all families that pertain to hangers and seismic supports
            List<string> root = HWFamilyName.GetAllHangerAndSeismicSupportNestedComponentFamilyNames();
            List<string> nest = HWFamilyName.GetAllHangerAndSeismicSupportFamilyNames();

            // Union drops names that appear in both lists, so each family name is tested once.
            IEnumerable<string> _allFamilies = root.Union(nest);

            (string, string, string) extraProjectInfo = (
                Doc.ProjectInformation.Number + "|" +
                    Doc.ProjectInformation.Name + "|" +
                    Doc.ProjectInformation.Status + "|" +
                    Doc.ProjectInformation.IssueDate,
                Doc.ProjectInformation.ClientName + "|" +
                    Doc.ProjectInformation.OrganizationName + "|" +
                    Doc.ProjectInformation.OrganizationDescription,
                Doc.ProjectInformation.BuildingName + "|" +
                    Doc.ProjectInformation.Address +
                       $"|{Doc.ProjectInformation.Location}"
            );

            // Convert to a Dictionary like (FamilyName, InstanceName) => (Count, Length)
            Dictionary<(string, string), (int, double)> projectInstances = new FilteredElementCollector(Doc)
                .OfCategory(BuiltInCategory.OST_GenericModel)
                .OfType<FamilyInstance>()
                .Where(x => _allFamilies.Contains(x.Symbol.FamilyName))
                .GroupBy(
                    x => (x.Symbol.FamilyName, x.Name),
                    x => x
                )
                .ToDictionary(
                    key => key.Key,
                    value => (value.Count(),
                            value.Sum(x => x.LookupParameter(ParameterName.Support1CutLength)?.AsDouble() ?? 0d) +
                            value.Sum(x => x.LookupParameter(ParameterName.AttachmentCutLength)?.AsDouble() ?? 0d))
                );

            // Each group maps to a pair: the instance count, and Support1CutLength plus
            // AttachmentCutLength summed in internal units, with a missing parameter counted as 0.
            // Example: three instances with support lengths 2, 2 and 3 and no attachment length
            // give (3, 7). When the dictionary is empty, nothing is posted.
            if (projectInstances.Any())
            {
                // The three project info strings join their fields with "|", and are sent along
                // with the document title and the application's version number.
                ChurnZeroClient.PostBrateRioItemData(extraProjectInfo, projectInstances, Doc.Title, Doc.Application.VersionNumber);
            }
        }
    }
}
