/*
 * Reads hangers from a Revit model into report rows, each with the rod and bearer cuts it needs.
 * HangerReport builds the map of FabPro attachments to their owners once, then reads each hanger
 * into a HangerReportItem. Values come from fabrication dimensions where the hanger has them and
 * from named parameters otherwise. Each item keeps its own cuts, and HangerRodAndBearerReport only
 * flattens those lists, so it has to be built from a HangerReport that is already filled.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using BradeLia.Maths.Units;
using static BradeLia.Data.KeyDefs.BIMPro;

namespace ObroLix.Hangers.Views
{
    /// <summary> One hanger of the hanger report, as read from the model. </summary>
    public class HangerReportItem
    {
        public int ElementID { get; set; }
        public string HangerName { get; set; }
        public string Mark { get; set; }
        public string SpoolName { get; set; }
        public string Description { get; set; }
        public string Size { get; set; }
        public string MaterialName { get; set; }
        public string ServiceName { get; set; }
        public string GroupName { get; set; }
        public string FPServiceColor { get; set; }
        public string RodDiameter { get; set; }
        public int RodCount { get; set; }
        public string PipeElevation { get; set; }
        public string AncillaryList { get; set; }
        public string FabricationDimensionData { get; set; }
        public string AttachmentsData { get; set; }
        public string Notes { get; set; }
        public string Comments { get; set; }
        /// <summary> The hanger's rods and bearer cut lengths. </summary>
        internal List<HangerCutView> Cuts { get; } = new List<HangerCutView>();

        /// <summary>
        /// The hanger's values: its names and marks from its parameters, its service and spool
        /// (fabrication hangers), its rods (the "Rod Length" dimensions or parameters, with the rod
        /// size) and its bearer (the "Bearer Length" dimension or parameter), and the attachments
        /// that name it as owner.
        /// </summary>
        internal static HangerReportItem Read(Element hanger, Dictionary<string, List<FamilyInstance>> attachments)
        {
            var fabricationPart = hanger as FabricationPart;
            // Hangers that aren't fabrication parts get an empty map, so every dimension lookup
            // below falls through to their parameters.
            Dictionary<string, double> dimensions = fabricationPart?.GetDimensions().ToDictionary(x => x.Name, x => fabricationPart.GetDimensionValue(x))
                                                    ?? new Dictionary<string, double>();
            // For a fabrication hanger this value is never null, so a hanger with no rod dimension
            // gets 0 and its parameters are not read. Other hangers try the instance's "Rod
            // Diameter", then their type's, then 0. The value is in decimal feet.
            double rodSize = fabricationPart?.GetRodSizeValue(LengthUnits.DecimalFeet)[LengthUnits.DecimalFeet] ?? number(hanger, "Rod Diameter") ?? number(hanger.Document.GetElement(hanger.GetTypeId()), "Rod Diameter") ?? 0;
            // Each dimension whose name starts with "Rod Length" counts as one rod; when there are
            // none, the single "Rod Length" parameter stands in. Lengths of 0 or less are dropped:
            // dimensions of 2.5 and 0 give one rod, and a hanger with neither dimensions nor
            // parameter gives none, so RodCount is 0.
            List<double> rodLengths = dimensions.Where(x => x.Key.StartsWith("Rod Length")).Select(x => x.Value)
                .DefaultIfEmpty(number(hanger, "Rod Length") ?? 0).Where(x => x > 0).ToList();
            // The dimension wins over the parameter. A bearer that is missing, or has no length
            // value, gives 0, and then no bearer cut is added.
            double bearerLength = dimensions.TryGetValue("Bearer Length", out double bearer) ? bearer : number(hanger, "Bearer Length") ?? 0;

            // Attachments are looked up in the owner map by the hanger's id as text, and each is
            // listed by its attachment id, or by its name when it has none. A null map or a
            // missing entry leaves the text empty.
            var item = new HangerReportItem
            {
                ElementID = hanger.Id.IntegerValue,
                HangerName = hanger.get_Parameter(FpHangerName.GUID)?.AsString() ?? string.Empty,
                Mark = hanger.get_Parameter(BuiltInParameter.ALL_MODEL_MARK)?.AsString() ?? string.Empty,
                SpoolName = fabricationPart?.SpoolName ?? text(hanger, "Spool Name"),
                Description = hanger.get_Parameter(FpDescription.GUID)?.AsString() ?? hanger.Name,
                Size = text(hanger, "Size"),
                MaterialName = hanger.get_Parameter(FpMaterialName.GUID)?.AsString() ?? text(hanger, "Material"),
                ServiceName = fabricationPart?.ServiceName ?? text(hanger, "Service Name"),
                GroupName = text(hanger, "Group Name"),
                FPServiceColor = text(hanger, "Service Color"),
                RodDiameter = rodSize > 0 ? new Length(rodSize, LengthUnits.FractionalInches, false).DisplayValue : string.Empty,
                RodCount = rodLengths.Count,
                PipeElevation = text(hanger, "Pipe Elevation"),
                AncillaryList = text(hanger, "Ancillaries"),
                FabricationDimensionData = string.Join("; ", dimensions.Select(x => x.Key + " = " + new Length(x.Value, LengthUnits.FractionalFootInches, false).DisplayValue)),
                AttachmentsData = attachments != null && attachments.TryGetValue(hanger.Id.ToString(), out var owned)
                    ? string.Join("; ", owned.Select(x => x.get_Parameter(FpAttachmentId.GUID)?.AsString() ?? x.Name)) : string.Empty,
                Notes = text(hanger, "Notes"),
                Comments = text(hanger, "Comments"),
            };
            // Every rod cut shares this size text, which is the same text RodDiameter holds.
            string rodSizeText = rodSize > 0 ? new Length(rodSize, LengthUnits.FractionalInches, false).DisplayValue : string.Empty;
            item.Cuts.AddRange(rodLengths.Select(x => new HangerCutView(item, "Rod", rodSizeText, new Length(x, LengthUnits.FractionalFootInches, false))));
            // The bearer's size is the hanger's own Size text, not a rod size.
            if (bearerLength > 0)
                item.Cuts.Add(new HangerCutView(item, "Bearer", item.Size, new Length(bearerLength, LengthUnits.FractionalFootInches, false)));
            return item;
        }

        /// <summary>
        /// A missing or valueless parameter reads as empty. Text parameters give their string;
        /// other parameters give their value as Revit formats it, with units.
        /// </summary>
        private static string text(Element element, string name)
        {
            Parameter parameter = element.LookupParameter(name);
            if (parameter == null || !parameter.HasValue)
                return string.Empty;
            return (parameter.StorageType == StorageType.String ? parameter.AsString() : parameter.AsValueString()) ?? string.Empty;
        }

        /// <summary>
        /// Only parameters stored as doubles count. A text parameter of the same name gives null,
        /// so callers move on to their next source.
        /// </summary>
        private static double? number(Element element, string name)
        {
            Parameter parameter = element.LookupParameter(name);
            return parameter != null && parameter.HasValue && parameter.StorageType == StorageType.Double ? parameter.AsDouble() : (double?)null;
        }
    }

    /// <summary> The hangers of the report, one row each. </summary>
    public class HangerReport
    {
        public List<HangerReportItem> Report { get; } = new List<HangerReportItem>();

        /// <summary> The report of the hangers, with the FabPro attachments that belong to them. </summary>
        public HangerReport(Document doc, IEnumerable<Element> hangers)
        {
            // Built once and passed to every row, so the attachment search runs only once per
            // report.
            var attachments = HELPERS.Families.FamilyUtils.GetFamiliesToOwnerMap(doc, "FabPro_Attachment");
            Report.AddRange(hangers.Select(x => HangerReportItem.Read(x, attachments)));
        }
    }

    /// <summary> The rods and bearers cut for the report's hangers. </summary>
    public class HangerRodAndBearerReport
    {
        public List<HangerCutView> RodsAndBearers { get; } = new List<HangerCutView>();

        public HangerRodAndBearerReport(HangerReport hangerReport)
        {
            // Cuts come out hanger by hanger in report order, each hanger's rods before its
            // bearer.
            RodsAndBearers.AddRange(hangerReport.Report.SelectMany(x => x.Cuts));
        }
    }
}
