using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using ObroLix.HELPERS.Creation;

namespace ObroLix.HELPERS
{
    /// <summary>
    /// The elements a command works on: the user's selection, or every element of the active view
    /// when nothing is selected; and their BIMProElements.
    /// </summary>
    internal static class Selections
    {
        /// <param name="includeAssemblyMembers">a selected assembly stands for its members</param>
        /// <param name="includeSubComponents">keep the family instances nested in other families</param>
        internal static List<Element> GetSelectedOrActiveViewElements(UIDocument uiDoc, bool includeAssemblyMembers, bool includeSubComponents)
        {
            Document doc = uiDoc.Document;
            List<Element> elements = uiDoc.Selection.GetElementIds().Select(x => doc.GetElement(x)).Where(x => x != null).ToList();
            if (elements.Count == 0 && uiDoc.ActiveView != null)
                elements = new FilteredElementCollector(doc, uiDoc.ActiveView.Id).WhereElementIsNotElementType().ToList();

            var result = new List<Element>();
            var ids = new HashSet<ElementId>();
            foreach (Element element in elements)
            {
                IEnumerable<Element> members = includeAssemblyMembers && element is AssemblyInstance assembly
                    ? assembly.GetMemberIds().Select(x => doc.GetElement(x)).Where(x => x != null)
                    : new[] { element };
                foreach (Element member in members)
                {
                    if (!includeSubComponents && member is FamilyInstance fi && fi.SuperComponent != null)
                        continue;
                    if (ids.Add(member.Id))
                        result.Add(member);
                }
            }
            return result;
        }

        /// <summary>
        /// The element of pool that stands for element: a nested family instance is taken as the
        /// family instance it sits in (the outermost), unless includeSubComponents. Null when the
        /// pool can't read it.
        /// </summary>
        internal static BIMProElement_Revit GetBIMProElement(BIMProElementPool pool, Element element, bool includeSubComponents)
        {
            if (element == null)
                return null;
            if (!includeSubComponents)
            {
                while (element is FamilyInstance fi && fi.SuperComponent != null)
                    element = fi.SuperComponent;
            }
            return pool[element.Id] as BIMProElement_Revit;
        }

        /// <summary> Lets the user pick only elements the pool can read as BIMProElements. </summary>
        internal class BIMProElementFilter : ISelectionFilter
        {
            private readonly BIMProElementPool _pool;

            internal BIMProElementFilter(BIMProElementPool pool)
            {
                _pool = pool;
            }

            public bool AllowElement(Element elem) => GetBIMProElement(_pool, elem, true) != null;

            public bool AllowReference(Reference reference, XYZ position) => false;
        }
    }
}
