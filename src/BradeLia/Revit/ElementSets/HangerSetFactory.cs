/*
 * Groups the field point and attachment family instances visible in a view under the hangers whose
 * element IDs their owner ID parameter lists. The constructor drops null hangers. GetHangerSets
 * collects the view's generic model instances of the two families once, indexes each one under
 * every owner ID parsed from its parameter, then looks up each hanger's ID and splits the matches
 * by family into a HangerSet. An instance with no readable owner ID joins no hanger.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using BradeLia.Data.KeyDefs;
using BradeLia.Revit.ElementDistillation;

namespace BradeLia.Revit.ElementSets
{
    /// <summary>
    /// Makes a <see cref="HangerSet"/> for each hanger from the field points and attachments that the
    /// view shows: a point or attachment belongs to each hanger its FP Owner ID names (a field point's
    /// may name several, separated by commas).
    /// </summary>
    public class HangerSetFactory
    {
        private const string fieldPointFamilyName = "FabPro_FieldPoint";
        private const string attachmentFamilyName = "FabPro_Attachment";

        private readonly List<Element> _hangers;
        private readonly View _view;

        public HangerSetFactory(IEnumerable<Element> hangers, View view)
        {
            // Nulls are removed here so that GetHangerSets can safely take the document from the
            // first entry.
            _hangers = hangers.Where(x => x != null).ToList();
            _view = view;
        }

        public List<HangerSet> GetHangerSets()
        {
            // With no hangers there is no document to collect from, so an empty list is returned.
            if (_hangers.Count == 0)
                return new List<HangerSet>();
            // Every hanger is matched against instances of this one document and view.
            Document doc = _hangers[0].Document;
            // An instance listing the same hanger twice, such as "12,12", is filed twice under 12.
            ILookup<int, FamilyInstance> byOwner = new FilteredElementCollector(doc, _view.Id)
                .OfClass(typeof(FamilyInstance)).OfCategory(BuiltInCategory.OST_GenericModel).Cast<FamilyInstance>()
                .Where(x => x.Symbol?.FamilyName == fieldPointFamilyName || x.Symbol?.FamilyName == attachmentFamilyName)
                .SelectMany(x => ownerIds(x).Select(id => (id, x)))
                .ToLookup(x => x.id, x => x.x);
            return _hangers.Select(hanger =>
            {
                // A missing key yields an empty sequence, so a hanger with no members still gets a
                // set with two empty lists. Distinct drops the repeats an owner list like "12,12"
                // creates.
                var members = byOwner[hanger.Id.IntegerValue].Distinct().ToList();
                return new HangerSet(hanger,
                    members.Where(x => x.Symbol.FamilyName == fieldPointFamilyName).Cast<Element>().ToList(),
                    members.Where(x => x.Symbol.FamilyName == attachmentFamilyName).Cast<Element>().ToList());
            }).ToList();
        }

        private static IEnumerable<int> ownerIds(FamilyInstance instance)
        {
            Parameter owner = BIMPro.FpOwnerId.GetPotentiallyDepricatedFamilyParameter(instance);
            // Text parameters are read as stored; other storage types are read through their
            // display string.
            string value = owner == null ? null : owner.StorageType == StorageType.String ? owner.AsString() : owner.AsValueString();
            // For example, "101, 205,x" yields 101 and 205 and skips x. A null or empty value
            // yields nothing.
            foreach (string id in (value ?? string.Empty).Split(','))
                if (int.TryParse(id.Trim(), out int ownerId))
                    yield return ownerId;
        }
    }
}
