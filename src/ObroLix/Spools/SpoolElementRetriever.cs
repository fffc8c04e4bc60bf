using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using BradeLia.Common.Enumerations;
using BradeLia.Data;
using BradeLia.Revit.ElementDistillation;
using Elements;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Creation;

namespace ObroLix.Spools
{
    /// <summary>
    /// What a spool is made of, from the selection: the assembly chosen to add to (none: a new
    /// spool), and the members, each selected element taken with the nested families and the
    /// taps and olets on it that the settings ask for. An element of a category no assembly
    /// takes, or already in another spool, is not a member; a selection with no new member is
    /// invalid and says why.
    /// </summary>
    internal class SpoolElementRetriever
    {
        internal SpoolElementRetriever(Document doc, List<Element> selectedElements, CreateSpoolSettings settings)
        {
            SelectedAssemblies = selectedElements.OfType<AssemblyInstance>().ToList();
            IsNewSpool = SelectedAssemblies.Count == 0;
            AssemblyInstance target = SelectedAssemblies.FirstOrDefault();

            var candidates = new List<Element>();
            foreach (Element element in selectedElements.Where(x => !(x is AssemblyInstance)))
                foreach (Element candidate in withNested(topLevel(element), settings.NestedFamilyOption))
                {
                    candidates.Add(candidate);
                    if (settings.IncludeTapsAndOlets)
                        candidates.AddRange(tapsAndOlets(candidate));
                }

            List<Element> existing = target?.GetMemberIds().Select(doc.GetElement).Where(x => x != null).ToList() ?? new List<Element>();
            List<Element> newMembers = candidates.Where(isAssemblyCategory).Where(x => x.AssemblyInstanceId == ElementId.InvalidElementId)
                .GroupBy(x => x.Id).Select(x => x.First()).ToList();
            NewValidMemberIds = newMembers.Select(x => x.Id).ToList();
            AllValidMembers = existing.Concat(newMembers).ToList();
            AllValidMemberIds = AllValidMembers.Select(x => x.Id).ToList();

            BimProElementPool = new BIMProElementPool(doc, AllValidMembers);
            AllPotentialMembers = AllValidMemberIds.Select(x => BimProElementPool[x]).Where(x => x != null).ToList();

            if (NewValidMemberIds.Count == 0)
            {
                InvalidElementSelection = true;
                TaskDialog.Show("Create Spool", candidates.Count == 0
                    ? "Please select the parts to spool (an assembly selected with them takes them in)."
                    : "None of the selected parts can be added: they are already in a spool, or of a category an assembly can't hold.");
            }
        }

        internal bool InvalidElementSelection { get; }
        internal bool IsNewSpool { get; }
        internal List<AssemblyInstance> SelectedAssemblies { get; }
        internal List<Element> AllValidMembers { get; }
        internal ICollection<ElementId> AllValidMemberIds { get; }
        internal ICollection<ElementId> NewValidMemberIds { get; }
        internal List<ITraversable> AllPotentialMembers { get; }
        internal BIMProElementPool BimProElementPool { get; }
        internal ElementDataPool ElementDataPool => BimProElementPool.ElementDataPool;

        private static bool isAssemblyCategory(Element element)
            => element.Category != null && CategoryHelpers.AssemblyCategories.Contains((BuiltInCategory)element.Category.Id.IntegerValue);

        private static Element topLevel(Element element)
        {
            while (element is FamilyInstance instance && instance.SuperComponent != null)
                element = instance.SuperComponent;
            return element;
        }

        /// <summary> The element, then its nested families: none, those it holds directly, or the innermost ones. </summary>
        private static IEnumerable<Element> withNested(Element element, NestedFamilyOption option)
        {
            yield return element;
            if (option == NestedFamilyOption.TopLevelNestedFamilies)
                foreach (Element sub in subComponents(element))
                    yield return sub;
            else if (option == NestedFamilyOption.LowestLevelNestedFamilies)
                foreach (Element leaf in leaves(element).Where(x => x.Id != element.Id))
                    yield return leaf;
        }

        private static IEnumerable<Element> subComponents(Element element)
            => (element as FamilyInstance)?.GetSubComponentIds().Select(element.Document.GetElement).Where(x => x != null) ?? Enumerable.Empty<Element>();

        private static IEnumerable<Element> leaves(Element element)
        {
            var subs = subComponents(element).ToList();
            return subs.Count == 0 ? new[] { element } : subs.SelectMany(leaves);
        }

        /// <summary> The taps and olets joined to the element (fittings of those form types on one of its connectors). </summary>
        private static IEnumerable<Element> tapsAndOlets(Element element)
            => (element.GetConnectorManager()?.Connectors.Cast<Connector>() ?? Enumerable.Empty<Connector>())
                .Where(x => x.IsConnected).SelectMany(x => x.AllRefs.Cast<Connector>()).Select(x => x.Owner)
                .Where(x => x != null && x.Id != element.Id && isTapOrOlet(x));

        private static bool isTapOrOlet(Element element)
        {
            FormType formType = ElementIdentification.GetFormType(element, element.GetRevitElementType(), false);
            return FormTypes.FormTypeGroupByFormType.TryGetValue(formType, out FormTypeGroup group)
                && (group == FormTypeGroup.Tap || group == FormTypeGroup.AngledTap || group == FormTypeGroup.OLet || group == FormTypeGroup.OLetOrTap);
        }
    }
}
