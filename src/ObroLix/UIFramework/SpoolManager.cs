using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using BradeLia.Revit.PropertyData;
using BradeLia.Revit.PropertyData.PropertyDefinitions.Parameters;
using ObroLix.Spools;
using Revit_Core.Extensions;
using ChangeType = ObroLix.Spools.ChangeType;

namespace ObroLix.UIFramework
{
    /// <summary>
    /// The spool manager's changes to a spool (assembly): its name, area and the paths of its PDF
    /// and MAJ file, kept in the spool's parameters. Each needs an open transaction.
    /// </summary>
    public static class SpoolManager
    {
        public static void ChangeArea(AssemblyInstance assembly, string area) => write(PropDefs.BIMPro.m_area, assembly, area);

        public static void ChangePdfPath(AssemblyInstance assembly, string pdfPath) => write(PropDefs.BIMPro.m_pdf_file, assembly, pdfPath);

        public static void ChangeMAJPath(AssemblyInstance assembly, string majPath) => write(PropDefs.BIMPro.m_maj_path, assembly, majPath);

        /// <summary>
        /// Names the spool and its members (fabrication parts' spool names and the spool name
        /// parameter of the others); with renameSheet its sheet takes the name as its number too.
        /// </summary>
        public static void ChangeSpoolName(AssemblyInstance assembly, string name, bool renameSheet)
        {
            ViewSheet sheet = renameSheet
                ? SpoolHelpers_Revit.GetSpoolViewSheet(assembly, new FilteredElementCollector(assembly.Document).OfClass(typeof(ViewSheet)).Cast<ViewSheet>())
                : null;
            assembly.AssemblyTypeName = name;
            assembly.SetAssemblyFabPartSpoolNames(name);
            assembly.SetAssemblyMemberSpoolNameParameters(name);
            if (sheet != null && sheet.SheetNumber != name)
                sheet.SheetNumber = name;
        }

        /// <summary> The spool's own views (assembly views, sheets aside). </summary>
        public static List<View> GetViewsToDelete(Document doc, AssemblyInstance assembly, ViewFrames_Revit.Sheets.SpoolSheetSettings settings)
            => new FilteredElementCollector(doc).OfClass(typeof(View)).Cast<View>()
                .Where(x => !(x is ViewSheet) && !x.IsTemplate && x.AssociatedAssemblyInstanceId == assembly.Id).ToList();

        /// <summary> The spool's sheet; null when it has none. </summary>
        public static ViewSheet GetSheetToDelete(AssemblyInstance assembly)
            => SpoolHelpers_Revit.GetSpoolViewSheet(assembly, new FilteredElementCollector(assembly.Document).OfClass(typeof(ViewSheet)).Cast<ViewSheet>());

        /// <summary> Closes the open views among viewIds (Revit deletes no open view); the last open view stays open. </summary>
        public static void CloseViewsForDeletion(Autodesk.Revit.UI.UIDocument uiDoc, IEnumerable<ElementId> viewIds)
        {
            var ids = new HashSet<ElementId>(viewIds);
            foreach (Autodesk.Revit.UI.UIView view in uiDoc.GetOpenUIViews().Where(x => ids.Contains(x.ViewId)))
                view.Close();
        }

        /// <summary> Deletes the spool's views, and with them what was placed in them (tags, dimensions, notes). Needs an open transaction. </summary>
        public static void DeleteSpoolViewsAndInsertedElements(Document doc, AssemblyInstance assembly, ViewFrames_Revit.Sheets.SpoolSheetSettings settings)
        {
            List<ElementId> views = GetViewsToDelete(doc, assembly, settings).Select(x => x.Id).ToList();
            if (views.Count > 0)
                doc.Delete(views);
        }

        /// <summary> Deletes the spool's sheet, if it has one. Needs an open transaction. </summary>
        public static void DeleteSpoolSheet(Document doc, AssemblyInstance assembly)
        {
            ViewSheet sheet = GetSheetToDelete(assembly);
            if (sheet != null)
                doc.Delete(sheet.Id);
        }

        private static void write(SharedParameterDefinition definition, Element element, string value)
            => definition.WriteValue(element, definition.RetrieveProperty(element), value);
    }

    /// <summary> The names the spools of a model use. </summary>
    public static class SpoolNameData
    {
        /// <summary> Whether another spool of the model is named name (letter case aside). </summary>
        public static bool IsSpoolNameInUse(Document doc, AssemblyInstance assembly, string name)
            => SpoolHelpers_Revit.GetModelAssemblies(doc).Any(x => x.Id != assembly?.Id && string.Equals(x.AssemblyTypeName, name, System.StringComparison.OrdinalIgnoreCase));
    }

    /// <summary> A change the spool manager makes to a spool, with the value it sets. </summary>
    internal class SpoolManagerChange
    {
        public SpoolManagerChange(AssemblyInstance assembly, ChangeType changeType)
        {
            Assembly = assembly;
            ChangeType = changeType;
            OldValue = changeType == ChangeType.NameChange ? assembly?.AssemblyTypeName : null;
        }

        public AssemblyInstance Assembly { get; }
        public ChangeType ChangeType { get; }
        public string OldValue { get; }
        public string NewValue { get; set; }
    }
}
