using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelleVik.Common
{
    /// <summary>
    /// Element look-ups on a document (by category, class, family and type name) and the small
    /// element helpers the HangerWorks code calls on instances and types.
    /// </summary>
    public static class DocumentExtensions
    {
        /// <summary>
        /// Elements passing filter, among elementIds when given (the whole document when null);
        /// with notElementType, types are left out.
        /// </summary>
        public static IEnumerable<Element> GetElements(this Document document, ElementFilter filter, ICollection<ElementId> elementIds = null, bool notElementType = false)
            => collect(collector(document, elementIds), filter, notElementType);

        /// <summary> Elements of the category (and of elementClass when given), among elementIds when given. </summary>
        public static IEnumerable<Element> GetElements(this Document document, BuiltInCategory category, Type elementClass, ICollection<ElementId> elementIds, bool notElementType)
        {
            var collector = DocumentExtensions.collector(document, elementIds).OfCategory(category);
            if (elementClass != null)
                collector = collector.OfClass(elementClass);
            return collect(collector, null, notElementType);
        }

        /// <summary> The elements visible in the view. </summary>
        public static IEnumerable<Element> GetElementsForView(this Document document, ElementId viewId, bool notElementType)
            => collect(new FilteredElementCollector(document, viewId), null, notElementType);

        public static IEnumerable<FamilyInstance> GetFamilyInstances(this Document document, BuiltInCategory category, ElementFilter filter, bool notElementType)
            => collect(new FilteredElementCollector(document).OfCategory(category).OfClass(typeof(FamilyInstance)), filter, notElementType).Cast<FamilyInstance>();

        /// <summary> The project base point or the survey point, as category names it. </summary>
        public static BasePoint GetFirstBasePoint(this Document document, BuiltInCategory category)
            => new FilteredElementCollector(document).OfCategory(category).OfClass(typeof(BasePoint)).Cast<BasePoint>().FirstOrDefault();

        /// <summary> The types of the category whose family is familyName (exactly, or containing it when not exactMatch). </summary>
        public static IEnumerable<FamilySymbol> GetFamilySymbols(this Document document, BuiltInCategory category, string familyName, bool exactMatch)
            => document.GetFamilySymbols(category, new List<string> { familyName }, exactMatch);

        public static IEnumerable<FamilySymbol> GetFamilySymbols(this Document document, BuiltInCategory category, IEnumerable<string> familyNames, bool exactMatch)
            => new FilteredElementCollector(document).OfCategory(category).OfClass(typeof(FamilySymbol)).Cast<FamilySymbol>()
                .Where(s => familyNames.Any(n => exactMatch ? s.FamilyName == n : s.FamilyName.Contains(n)));

        public static FamilySymbol GetFirstOrDefaultFamilySymbol(this Document document, BuiltInCategory category, string familyName, string typeName)
            => document.GetFamilySymbols(category, familyName, true).FirstOrDefault(s => s.Name == typeName);

        /// <summary> The type named typeName of the family familyName, whatever its category. </summary>
        public static FamilySymbol GetFirstOrDefaultFamilySymbol(this Document document, string familyName, string typeName)
            => new FilteredElementCollector(document).OfClass(typeof(FamilySymbol)).Cast<FamilySymbol>()
                .FirstOrDefault(s => s.FamilyName == familyName && s.Name == typeName);

        public static bool DoesFamilySymbolExist(this Document document, BuiltInCategory category, string familyName, string typeName)
            => document.GetFirstOrDefaultFamilySymbol(category, familyName, typeName) != null;

        /// <summary> The title block types that sheets can be made with. </summary>
        public static IEnumerable<FamilySymbol> GetTitleBlockElements(this Document document)
            => new FilteredElementCollector(document).OfCategory(BuiltInCategory.OST_TitleBlocks).OfClass(typeof(FamilySymbol)).Cast<FamilySymbol>();

        /// <summary> The title block type of that name, or null. </summary>
        public static FamilySymbol GetFirstOrDefaultTitleBlockElement(this Document document, string titleBlockName)
            => document.GetTitleBlockElements().FirstOrDefault(t => t.Name == titleBlockName);

        public static IEnumerable<ViewSheet> GetViewSheets(this Document document)
            => new FilteredElementCollector(document).OfClass(typeof(ViewSheet)).Cast<ViewSheet>();

        /// <summary> The schedules (not templates) of the document. </summary>
        public static IEnumerable<ViewSchedule> GetViewSchedules(this Document document)
            => new FilteredElementCollector(document).OfClass(typeof(ViewSchedule)).Cast<ViewSchedule>().Where(v => !v.IsTemplate);

        public static IEnumerable<ParameterFilterElement> GetParameterFilterElements(this Document document)
            => new FilteredElementCollector(document).OfClass(typeof(ParameterFilterElement)).Cast<ParameterFilterElement>();

        public static ViewFamilyType GetFirstViewFamilyType(this Document document, ViewFamily viewFamily)
            => new FilteredElementCollector(document).OfClass(typeof(ViewFamilyType)).Cast<ViewFamilyType>().FirstOrDefault(t => t.ViewFamily == viewFamily);

        /// <summary> The 3D view (not a template) of that name, or null. </summary>
        public static View3D GetFirstOrDefaultView3D(this Document document, string viewName)
            => new FilteredElementCollector(document).OfClass(typeof(View3D)).Cast<View3D>().FirstOrDefault(v => !v.IsTemplate && v.Name == viewName);

        public static Location GetLocation(this Element element) => element.Location;

        /// <summary> The name of the instance's type. </summary>
        public static string GetFamilyTypeName(this FamilyInstance familyInstance) => familyInstance.Symbol?.Name;

        public static bool ParameterExists(this Element element, string parameterName) => element.LookupParameter(parameterName) != null;

        private static FilteredElementCollector collector(Document document, ICollection<ElementId> elementIds)
            => elementIds == null ? new FilteredElementCollector(document) : new FilteredElementCollector(document, elementIds);

        private static IEnumerable<Element> collect(FilteredElementCollector collector, ElementFilter filter, bool notElementType)
        {
            if (notElementType)
                collector = collector.WhereElementIsNotElementType();
            if (filter != null)
                collector = collector.WherePasses(filter);
            return collector.ToElements();
        }
    }
}
