/*
 * Gives one selected family instance the next free prefab ID among all Generic Model family
 * instances whose Name matches its symbol's name. Run requires exactly one selected element that
 * is a FamilyInstance and returns Cancelled otherwise. IncrementPrefabId is static, so other code
 * can renumber an instance without going through Run.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using BradeLia.Net.Utilities;
using MelleVik.Common;
using MelleVik.MepSystems;
using System.Linq;

namespace MelleVik.Commands
{
    internal class RenumberHanger
    {
        internal Result Run(Document doc, UIDocument activeUIDoc)
        {
            var selectedIds = activeUIDoc.Selection.GetElementIds();
            if (selectedIds.Count != 1)
            {
                return Result.Cancelled;
            }
            var selectedInstance = doc.GetElement(selectedIds.First()) as FamilyInstance;
            if (selectedInstance == null)
            {
                return Result.Cancelled;
            }
            IncrementPrefabId(selectedInstance, doc);
            return Result.Succeeded;
        }

        internal static void IncrementPrefabId(FamilyInstance currentElement, Document doc)
        {
            // The match is by name only, and the collector includes the current element, so its
            // own existing ID counts among the taken names.
            var hangers = new FilteredElementCollector(doc)
                .OfCategory(BuiltInCategory.OST_GenericModel)
                .OfType<FamilyInstance>()
                .Where(x => x.Name == currentElement.Symbol.Name)
                .ToList();

            // Instances without the parameter contribute null. The query is lazy and is evaluated
            // when the next name is computed.
            var pfIdList = hangers
                .Select(x => x.LookupParameter(ParameterName.PrefabID)?.AsString());

            var pfid = pfIdList.GetNextAvailableName();

            using (Transaction trans = new Transaction(doc, "Renumber Hanger"))
            {
                trans.Start();

                Parameter pfIdParam = ParameterHelper.LookupParameter(currentElement, ParameterName.PrefabID);

                // If the element lacks the parameter, nothing is written, but the empty
                // transaction is still committed.
                if (pfIdParam != null)
                {
                    ParameterHelper.SetParameterValueWithRetry(pfIdParam, pfid, 4);
                }

                trans.Commit();
            }

        }
    }
}
