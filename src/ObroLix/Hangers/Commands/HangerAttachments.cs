using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using BradeLia.Maths.Units;
using BradeLia.Revit.ElementDistillation;
using ObroLix.HELPERS;
using KeyDefs = BradeLia.Data.KeyDefs;

namespace ObroLix.Hangers.Commands
{
    /// <summary>
    /// Hanger Attachments: places an attachment (anchor), an instance of the FabPro_Attachment
    /// generic model, at each rod connector of the selected fabrication hangers (those of the
    /// active view when nothing is selected). Each attachment names its hanger (FP Owner ID) and
    /// connector (FP Attachment ID, "hangerId-connectorId") and takes the rod's diameter, so the
    /// attachment updater keeps it with the hanger; connectors that already have their attachment
    /// get none.
    /// </summary>
    internal class HangerAttachments
    {
        internal const string FamilyName = "FabPro_Attachment";
        private const string _title = "Hanger Attachments";

        private readonly IBradeliaCommand_Revit _command;

        public HangerAttachments(IBradeliaCommand_Revit command)
        {
            _command = command;
        }

        public Result RunMethod()
        {
            Document doc = _command.Doc;
            FamilySymbol symbol = FindSymbol(doc);
            if (symbol == null)
            {
                TaskDialog.Show(_title, $"Load the {FamilyName} family to place hanger attachments.");
                return Result.Cancelled;
            }
            List<FabricationPart> hangers = GetHangers(_command.ActiveUIDoc);
            if (hangers.Count == 0)
            {
                TaskDialog.Show(_title, "No fabrication hangers are selected or in the active view.");
                return Result.Cancelled;
            }
            int placed;
            using (Transaction transaction = new Transaction(doc, "Place Hanger Attachments"))
            {
                transaction.Start();
                placed = PlaceAttachments(doc, symbol, hangers);
                transaction.Commit();
            }
            TaskDialog.Show(_title, $"{placed} attachment(s) placed on {hangers.Count} hanger(s).");
            return placed > 0 ? Result.Succeeded : Result.Cancelled;
        }

        /// <summary> The first type of the attachment family; null when the family is not loaded. </summary>
        internal static FamilySymbol FindSymbol(Document doc)
        {
            return new FilteredElementCollector(doc).OfClass(typeof(FamilySymbol)).Cast<FamilySymbol>()
                .FirstOrDefault(x => x.FamilyName == FamilyName);
        }

        /// <summary> The selected fabrication hangers, or those of the active view when nothing is selected. </summary>
        internal static List<FabricationPart> GetHangers(UIDocument uiDoc)
        {
            Document doc = uiDoc.Document;
            ICollection<ElementId> selected = uiDoc.Selection.GetElementIds();
            IEnumerable<Element> elements = selected.Count > 0
                ? selected.Select(doc.GetElement)
                : new FilteredElementCollector(doc, uiDoc.ActiveView.Id).OfCategory(BuiltInCategory.OST_FabricationHangers).WhereElementIsNotElementType().ToElements();
            return elements.OfType<FabricationPart>().Where(isHanger).ToList();
        }

        private static bool isHanger(FabricationPart part)
            => part.Category?.Id.IntegerValue == (int)BuiltInCategory.OST_FabricationHangers;

        /// <summary> The attachment id of a hanger's connector: "hangerId-connectorId". </summary>
        internal static string GetAttachmentId(ElementId hangerId, int connectorId) => $"{hangerId.IntegerValue}-{connectorId}";

        /// <summary>
        /// Places the attachments of the hangers' rod connectors that have none yet, and returns
        /// how many were placed. Needs an open transaction.
        /// </summary>
        internal static int PlaceAttachments(Document doc, FamilySymbol symbol, IEnumerable<FabricationPart> hangers)
        {
            HashSet<string> existing = new HashSet<string>(HangerHelpers.GetHangerAttachments(doc, null).Keys);
            if (!symbol.IsActive)
                symbol.Activate();
            int placed = 0;
            foreach (FabricationPart hanger in hangers)
            {
                double rodDiameter = hanger.GetRodSizeValue(LengthUnits.FractionalFootInches)?[LengthUnits.DecimalFeet] ?? 0;
                foreach (Connector connector in hanger.GetConnectorsSortedById(true, false))
                {
                    string attachmentId = GetAttachmentId(hanger.Id, connector.Id);
                    if (!existing.Add(attachmentId))
                        continue;
                    FamilyInstance attachment = doc.Create.NewFamilyInstance(connector.Origin, symbol, StructuralType.NonStructural);
                    KeyDefs.BIMPro.FpOwnerId.GetPotentiallyDepricatedFamilyParameter(attachment)?.Set(hanger.Id.IntegerValue.ToString());
                    KeyDefs.BIMPro.FpAttachmentId.GetPotentiallyDepricatedFamilyParameter(attachment)?.Set(attachmentId);
                    if (rodDiameter > 0)
                        KeyDefs.BIMPro.FpAttachmentDiameter.GetPotentiallyDepricatedFamilyParameter(attachment)?.Set(rodDiameter);
                    placed++;
                }
            }
            return placed;
        }
    }
}
