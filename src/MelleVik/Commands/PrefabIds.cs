/*
 * Assigns prefab IDs to hangers and seismic supports so that items which match in every relevant
 * schedule column share one ID. Run takes Generic Model family instances from the selection or
 * active view that count as hangers or seismic supports, and loads their parameters into an
 * ElementDataPool. It groups them first by Type display value, then by a comma-joined string of
 * the values in the project's visible prefab ID schedule columns. updatePrefabIds gives each inner
 * group the next name from a namer created per type. All writes happen in one transaction, which
 * is rolled back and logged on any exception. PreFabIdExtensions turns schedule column captions
 * into key definitions.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ObroLix.HELPERS.Application;
using ObroLix.HELPERS.Creation;
using BradeLia.Data;
using KeyDefs = BradeLia.Data.KeyDefs;
using BradeLia.Logging;
using BradeLia.Net.Utilities;
using MelleVik.HELPERS.Reports.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using static ObroLix.HELPERS.Selections;

namespace MelleVik.Commands
{
    public class PrefabIds
    {
        internal Result Run(Document doc, UIDocument activeUIDoc)
        {
            var projectSettings = ProjectSettings.Instance(doc);

            // The null check on Category must come before the Id comparison, since elements
            // without a category would otherwise throw; OfType then drops anything that passed the
            // filters but is not a FamilyInstance.
            var selection = GetSelectedOrActiveViewElements(activeUIDoc, true, false)
                .Where(p => p.Category != null && p.Category.Id.IntegerValue == (int)BuiltInCategory.OST_GenericModel)
                .Where(p => MepSystems.HangerAttachment.IsAHanger(p) || MepSystems.HangerAttachment.IsASeismic(p))  // Hangers & Seismic Supports only
                .OfType<FamilyInstance>()
                .ToList();

            var elementData = new ElementDataPool(doc, ElementDataPool.Include.Parameters, selection);

            // Prefab ID is left out because it is the value being written: including it would
            // split otherwise identical items by their old IDs. Type is left out because it is
            // already the outer grouping key.
            var scheduleColumns = projectSettings.VisiblePrefabIdColumnNames
                .Where(x => x != "Prefab ID" && x != "Type")
                .ToList();
            // Captions with no entry in the column map are dropped, so they take no part in
            // grouping.
            var keyDefinitionsToCollect = scheduleColumns.GetKeyDefinitions();

            // Example with the columns Family and Comments: two hangers of one type with values
            // ("Rod", "") both get the key "Rod," and share an ID, while a third with ("Rod", "x")
            // gets "Rod,x" and its own ID.
            var objectsGroupedByType = elementData.Objects
                .GroupBy(x => x.GetProperty(KeyDefs.BuiltInRevit.Type)?.DisplayValue)
                .ToDictionary(x => x.Key, y => y.GroupBy(z => propertiesString(z, keyDefinitionsToCollect)).Select(x => x.ToList()).ToList());

            // One transaction wraps every parameter write, so the IDs for all types are committed
            // together or not at all.
            using (Transaction transaction = new Transaction(doc, "Update Prefab IDs"))
            {
                transaction.Start();
                try
                {
                    updatePrefabIds(projectSettings, objectsGroupedByType);

                    transaction.Commit();
                }
                catch (Exception ex)
                {
                    // The rollback undoes any IDs already set for earlier groups; the exception is
                    // only logged, and Run still reports Succeeded.
                    transaction.RollBack();
                    Log.Instance.Error(ex);
                }
            }

            return Result.Succeeded;
        }

        private void updatePrefabIds(ProjectSettings projectSettings, Dictionary<string, List<List<ItemDataSet>>> typesGroupedBySize)
        {
            foreach (var typeGroup in typesGroupedBySize)
            {
                // A fresh namer per type restarts the numbering for each type. The trailing digit
                // length is the character count of NumberingPrefabID, for example 4 for "0001".
                var newPrefabNamer = new NextNameBuilder()
                {
                    AlwaysAppendTrailingNumber = true,
                    TrailingDigitLength = projectSettings.NumberingPrefabID.Length,
                    BaseName = typeGroup.Key,
                    Delimiter = projectSettings.SeparatorPrefabID
                };

                foreach (var sizeGroup in typeGroup.Value)
                {
                    // One name is drawn per inner group, and every item in that group receives it.
                    var nextName = newPrefabNamer.GetNextAvailableName();
                    foreach (var itemDataSet in sizeGroup)
                    {
                        // Items without a PrefabID property are skipped silently by the
                        // null-conditional call.
                        itemDataSet.GetProperty(KeyDefs.HangerWorks.PrefabID)?.SetModelValue(nextName, false);
                    }
                }
            }
        }

        /// <summary>
        /// Values follow the order of keyDefinitionsToCollect, and string.Join writes a missing
        /// property's null as empty text, so A, missing, C gives "A,,C".
        /// </summary>
        private string propertiesString(ItemDataSet itemDataSet, List<KeyDefinition> keyDefinitionsToCollect)
        {
            return string.Join(",", keyDefinitionsToCollect.Select(x => itemDataSet.GetProperty(x)?.DisplayValue));
        }
    }

    static class PreFabIdExtensions
    {
        /// <summary>
        /// Keys must match the column captions exactly, using the default case-sensitive comparer.
        /// The "Type" entry is never reached from Run, which removes that column first.
        /// </summary>
        private static Dictionary<string, KeyDefinition> schedulColumnToKeyDefinitionMap = new Dictionary<string, KeyDefinition>()
        {
            {"Family", KeyDefs.BuiltInRevit.Family },
            {"Type", KeyDefs.BuiltInRevit.Type },
            {"Schedule Level", KeyDefs.BuiltInRevit.ScheduleLevel },
            {"Comments", KeyDefs.BuiltInRevit.Comments },
            {"Attachment 1 Elevation", KeyDefs.HangerWorks.Attachment1Elevation },
            {"Attachment 2 Elevation", KeyDefs.HangerWorks.Attachment2Elevation },
            {"Attachment 3 Elevation", KeyDefs.HangerWorks.Attachment3Elevation },
            {"Attachment 4 Elevation", KeyDefs.HangerWorks.Attachment4Elevation },
            {"Attachment 5 Elevation", KeyDefs.HangerWorks.Attachment5Elevation },
            {"Anchor 1 Elevation", KeyDefs.HangerWorks.Anchor1Elevation },
            {"Anchor 2 Elevation", KeyDefs.HangerWorks.Anchor2Elevation },
            {"Strap 1 Cut Length", KeyDefs.HangerWorks.Strap1CutLength },
            {"Strap 2 Cut Length", KeyDefs.HangerWorks.Strap2CutLength },
            {"Strap Cut Length", KeyDefs.HangerWorks.StrapCutLength },
            {"Support 1 Cut Length", KeyDefs.HangerWorks.Support1CutLength },
            {"Support 2 Cut Length", KeyDefs.HangerWorks.Support2CutLength },
            {"Support 1 Stiffener Quantity", KeyDefs.HangerWorks.StiffenerQuantity1 },
            {"Support 2 Stiffener Quantity", KeyDefs.HangerWorks.StiffenerQuantity2 },
            {"Support 1 Body Quantity", KeyDefs.HangerWorks.BodyQuantity1 },
            {"Support 2 Body Quantity", KeyDefs.HangerWorks.BodyQuantity2 },
            {"Support 1 Coupling Quantity", KeyDefs.HangerWorks.CouplingQuantity1 },
            {"Support 2 Coupling Quantity", KeyDefs.HangerWorks.CouplingQuantity2 },
            {"Support Span", KeyDefs.HangerWorks.SupportSpan },
            {"Seismic Supports", KeyDefs.HangerWorks.SeismicSupports },
        };


        /// <summary>
        /// Keeps the order of the input columns, drops captions absent from the map, and repeats a
        /// definition if its caption appears twice.
        /// </summary>
        internal static List<KeyDefinition> GetKeyDefinitions(this List<string> scheduleColumns)
        {
            return scheduleColumns.Where(x => schedulColumnToKeyDefinitionMap.ContainsKey(x))
                .Select(x => schedulColumnToKeyDefinitionMap[x]).ToList();
        }
    }
}
