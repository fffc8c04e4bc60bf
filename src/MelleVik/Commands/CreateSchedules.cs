/*
 * Rebuilds a fixed set of sixteen Revit schedules in a document inside one transaction. Any
 * existing schedule whose trimmed name matches one of the names, ignoring case, is deleted first,
 * and then each name is created again. Run walks the name list in order, and createSchedule maps
 * each name to a builder method. Each builder describes its columns as ScheduleFieldDefinition
 * items and passes them to ScheduleBuilder.TryCreateSchedule with the Generic Model category and a
 * static callback. The callback then adds the hidden filter column, sort groups, itemizing and
 * grand totals. The name constants are shared by the list in Run, the switch in createSchedule and
 * the builders, so a new schedule must be added in all three places.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using MelleVik.Common;
using MelleVik.HELPERS.Extensions;
using MelleVik.MepSystems;

namespace MelleVik.Commands
{
    /// <summary>
    /// Has no instance fields. The constants below are both the names given to the new schedules
    /// and the keys that createSchedule switches on, so one string ties deletion, dispatch and
    /// creation together.
    /// </summary>
    public class CreateSchedules 
    {
        /// <summary>
        /// Each name is compared with existing schedule names in GetViewSchedulesToDelete, and each
        /// must stay a const because createSchedule uses it as a case label. If a value changes,
        /// schedules saved under the old name no longer match and are left in the document on the
        /// next run.
        /// </summary>
        private const string AnchorCountScheduleName = "BRATERIO Anchor Count";
        private const string RodBOMScheduleName = "BRATERIO Rod BOM";
        private const string StrutBOMScheduleName = "BRATERIO Strut BOM";
        private const string AnchorEngineeringScheduleName = "BRATERIO Engineering";
        private const string HangerCountScheduleName = "BRATERIO Hanger Count";
        private const string SeismicSupportCountScheduleName = "BRATERIO Seismic Support Count";
        private const string SingleHangerBomScheduleName = "BRATERIO Single Hanger BOM";
        private const string DoubleHangerBomScheduleName = "BRATERIO Double Hanger BOM";
        private const string DoubleStrapHangerBomScheduleName = "BRATERIO Double Strap Hanger BOM";
        /// <summary>
        /// The five trapeze names all go to createTrapezeBomSchedule. They differ only in the tier
        /// count passed with them, which picks the extra attachment columns and the Type Comments
        /// filter value.
        /// </summary>
        private const string Trapeze1BomScheduleName = "BRATERIO Trapeze 1 Tier BOM";
        private const string Trapeze2BomScheduleName = "BRATERIO Trapeze 2 Tier BOM";
        private const string Trapeze3BomScheduleName = "BRATERIO Trapeze 3 Tier BOM";
        private const string Trapeze4BomScheduleName = "BRATERIO Trapeze 4 Tier BOM";
        private const string Trapeze5BomScheduleName = "BRATERIO Trapeze 5 Tier BOM";
        private const string SeismicSupportScheduleName = "BRATERIO Seismic Support BOM";
        /// <summary>
        /// This name is handled exactly like the others even though its text does not share their
        /// prefix. Deletion compares whole names, not prefixes, so it is still matched.
        /// </summary>
        private const string GrippleSeismicKitScheduleName = "Gripple Seismic Kit BOM";
        /// <summary>
        /// Returns Succeeded once the loop and the commit call finish, and Failed when any
        /// exception escapes deletion, creation or commit. A single builder that returns null does
        /// not fail the command; that name is only recorded in the missing list.
        /// </summary>
        internal Result Run(Document doc)
        {
            // The list order is the order in which schedules are created and names are added to
            // the result lists. The same list decides which existing schedules
            // GetViewSchedulesToDelete picks up.
            var newScheduleNamesWithBrateRio = new List<string>
            {
                AnchorCountScheduleName,
                RodBOMScheduleName,
                StrutBOMScheduleName,
                AnchorEngineeringScheduleName,
                HangerCountScheduleName,
                SeismicSupportCountScheduleName,
                SingleHangerBomScheduleName,
                DoubleHangerBomScheduleName,
                DoubleStrapHangerBomScheduleName,
                Trapeze1BomScheduleName,
                Trapeze2BomScheduleName,
                Trapeze3BomScheduleName,
                Trapeze4BomScheduleName,
                Trapeze5BomScheduleName,
                SeismicSupportScheduleName,
                GrippleSeismicKitScheduleName
            };

            try
            {
                // Matching schedules are gathered before the transaction starts. This step only
                // reads the document, and Revit allows reads outside a transaction.
                var schedulesToDelete = GetViewSchedulesToDelete(doc, newScheduleNamesWithBrateRio);

                // Each processed name lands in exactly one of these two lists, depending on
                // whether its builder returned a schedule or null.
                var addedSchedules = new List<string>();
                var missingFieldSchedules = new List<string>();

                // Deletion and creation share one transaction. If an exception interrupts before
                // commit, the using block disposes the started, uncommitted transaction, Revit
                // rolls it back, and the deleted schedules come back.
                using (var transaction = new Transaction(doc))
                {
                    transaction.Start("BRATERIO HangerWorks - Create Schedules");

                    // Old schedules are removed before any new one is made, so a new schedule is
                    // not created next to an existing view with the same name. Revit requires view
                    // names to be unique.
                    doc.Delete(schedulesToDelete.Select(sch => sch.Id).ToList());
                    foreach (var newScheduleName in newScheduleNamesWithBrateRio)
                    {
                        // An unexpected name makes createSchedule throw. That stops the loop,
                        // skips the commit and lands in the general catch below.
                        var schedule = createSchedule(doc, newScheduleName);
                        // A null result is the only signal used to sort names. Any non-null
                        // schedule counts as added, whatever filters its callback managed to
                        // apply.
                        if (schedule != null) addedSchedules.Add(newScheduleName);
                        else missingFieldSchedules.Add(newScheduleName);
                    }

                    // Reached only after every name has been processed. An exception inside the
                    // loop skips this call, so the transaction is disposed without it.
                    transaction.CommitAndLog();
                }
            }
            catch (KeyNotFoundException keyException)
            {
                // Handled the same way as every other exception. It must stay ahead of the general
                // catch, because C# rejects a catch for a derived exception type placed after a
                // catch for its base type.
                return Result.Failed;
            }
            catch (Exception exception)
            {
                // Also receives the ArgumentOutOfRangeException from createSchedule and any error
                // raised by the Revit API during deletion or schedule creation. By the time this
                // returns, the using block has already disposed the transaction.
                return Result.Failed;
            }

            // Reached only when nothing threw. Names whose builder returned null still end in
            // Succeeded.
            return Result.Succeeded;
        }

        /// <summary>
        /// Builds summary text from the two result lists. For example, with added = [A, B] and
        /// missing = [C], the result is the added heading, a blank line, "A\nB", then "\n\n", the
        /// missing heading, a blank line and "C". With both lists empty it returns an empty string.
        /// </summary>
        private string BuildSummaryMessage(List<string> addedSchedules, List<string> missingFieldSchedules)
        {
            var message = "";

            // build schedules added section of dialog
            if (addedSchedules.Count > 0)
                message = "The following schedule(s) were added to the project:\n\n" + string.Join("\n", addedSchedules.ToArray());

            // build schedules missing support fields section of dialog
            if (missingFieldSchedules.Count > 0)
            {
                // The blank-line separator is added only when the added section exists. When
                // nothing was added, the text starts directly with the missing heading instead of
                // two empty lines.
                var separator = message.Length > 0 ? "\n\n" : "";
                message = message + separator + "The following schedule(s) were not added to the project because hangers needed for the schedule were not found in the project:\n\n" + string.Join("\n", missingFieldSchedules.ToArray());
            }


            return message;
        }

        /// <summary>
        /// Dispatches on an exact, case-sensitive match against the constants. Unlike the deletion
        /// lookup, it does not trim or ignore case. The five trapeze cases share one builder and
        /// pass their own name and tier count, 1 to 5.
        /// </summary>
        private ViewSchedule createSchedule(Document doc, string scheduleName)
        {
            switch (scheduleName)
            {
                case AnchorCountScheduleName:
                    return createAnchorCountSchedule(doc);
                case RodBOMScheduleName:
                    return createRodBOMSchedule(doc);
                case StrutBOMScheduleName:
                    return createStrutBOMSchedule(doc);
                case AnchorEngineeringScheduleName:
                    return createAnchorEngineeringSchedule(doc);
                case HangerCountScheduleName:
                    return createHangerCountSchedule(doc);
                case SeismicSupportCountScheduleName:
                    return createSeismicSupportCountSchedule(doc);
                case SingleHangerBomScheduleName:
                    return createSingleHangerBomSchedule(doc);
                case DoubleHangerBomScheduleName:
                    return createDoubleHangerBomSchedule(doc);
                case DoubleStrapHangerBomScheduleName:
                    return createDoubleStrapHangerBomSchedule(doc);
                case Trapeze1BomScheduleName:
                    return createTrapezeBomSchedule(doc, Trapeze1BomScheduleName, 1);
                case Trapeze2BomScheduleName:
                    return createTrapezeBomSchedule(doc, Trapeze2BomScheduleName, 2);
                case Trapeze3BomScheduleName:
                    return createTrapezeBomSchedule(doc, Trapeze3BomScheduleName, 3);
                case Trapeze4BomScheduleName:
                    return createTrapezeBomSchedule(doc, Trapeze4BomScheduleName, 4);
                case Trapeze5BomScheduleName:
                    return createTrapezeBomSchedule(doc, Trapeze5BomScheduleName, 5);
                case SeismicSupportScheduleName:
                    return createSeismicSupportSchedule(doc);
                case GrippleSeismicKitScheduleName:
                    return createGrippleSeismicKitSchedule(doc);
            }
            // Any name outside the sixteen cases falls through to here. Run turns the exception
            // into Failed and rolls back the whole run.
            throw new ArgumentOutOfRangeException("Unexpected schedule name: " + scheduleName);
        }

        /// <summary>
        /// For example, an existing schedule named "  braterio rod bom " is trimmed to "braterio
        /// rod bom". That equals RodBOMScheduleName when case is ignored, so it is deleted. A
        /// schedule named with an extra suffix such as " (2)" does not match and is kept. Only the
        /// existing name is trimmed, and every schedule is checked against every name.
        /// </summary>
        private List<ViewSchedule> GetViewSchedulesToDelete(Document doc, List<string> scheduleNames)
        {
            return doc.GetViewSchedules().Where(sch => scheduleNames.Any(other => sch.Name.Trim().Equals(other, StringComparison.InvariantCultureIgnoreCase))).ToList();
        }

        /// <summary>
        /// Four columns: Count, Family, Type and Manufacturer. Manufacturer is included only so the
        /// callback can hide it and filter on it. The filter value argument is string.Empty because
        /// this callback ignores its typeCommentsFilterValue parameter and uses a fixed string.
        /// </summary>
        private ViewSchedule createAnchorCountSchedule(Document doc)
        {
            var name = AnchorCountScheduleName;
            // FieldIndex runs 0 to 3 in list order. ColumnWidth is stored per definition for
            // ScheduleBuilder to apply.
            var fields = new List<ScheduleFieldDefinition>(new ScheduleFieldDefinition[]
            {
                new ScheduleFieldDefinition{ParameterName = "Count", FieldIndex=0, ColumnWidth= 1},
                new ScheduleFieldDefinition{ParameterName = "Family", FieldIndex=1, ColumnWidth= 2.17},
                new ScheduleFieldDefinition{ParameterName = "Type", FieldIndex=2, ColumnWidth= 1.75},
                new ScheduleFieldDefinition{ParameterName = "Manufacturer", FieldIndex=3, ColumnWidth= 1}
            });
            var fieldMap = new Dictionary<ScheduleFieldDefinition, ScheduleField>();

            // Hands the name, two empty string arguments, the Generic Model category, the field
            // list, an empty filter value and the finishing callback to ScheduleBuilder. Its
            // return value, a schedule or null, is passed straight back to createSchedule.
            return new ScheduleBuilder(doc)
                ?.TryCreateSchedule(name, string.Empty, string.Empty, BuiltInCategory.OST_GenericModel, fields,  string.Empty,
                    applyAnchorCountGroupsAndFilters);
        }

        /// <summary>
        /// Hides Manufacturer and keeps only rows matching one fixed manufacturer value. It then
        /// groups by Type without headers, turns off itemizing so each type becomes one row whose
        /// Count is the number of matching elements, and adds a titled grand total with count.
        /// First throws if the field list lacks a name. A definition missing from fieldMap returns
        /// early and leaves the earlier steps in place, such as the filter without the grouping.
        /// </summary>
        private static void applyAnchorCountGroupsAndFilters(List<ScheduleFieldDefinition> fields, Dictionary<ScheduleFieldDefinition, ScheduleField> fieldMap, ViewSchedule schedule, string name, string typeCommentsFilterValue)
        {
            // Either argument being null means no layout is applied. The schedule is then left
            // with only the columns the builder created.
            if (schedule != null && fieldMap != null)
            {
                var manufacturerDef = fields.First(x => x.ParameterName == "Manufacturer");
                if (!fieldMap.ContainsKey(manufacturerDef))
                    return;
                var ManufacturerField = fieldMap[manufacturerDef];
                // Hiding the column keeps its value off the sheet while the filter can still test
                // it.
                ManufacturerField.IsHidden = true;
                // Equal keeps only elements whose manufacturer text matches this literal. Elements
                // with any other value, including an empty one, drop out of the schedule.
                var manufacturerFilter = new ScheduleFilter(ManufacturerField.FieldId, ScheduleFilterType.Equal, "BrateRio® Anchors & Fasteners");
                schedule.Definition.AddFilter(manufacturerFilter);

                var typeDef = fields.First(x => x.ParameterName == "Type");
                if (!fieldMap.ContainsKey(typeDef))
                    return;
                var TypeField = fieldMap[typeDef];
                // Ascending on Type, so rows are ordered and merged by type name. With ShowHeader
                // false, no group header rows appear between types.
                var TypeSortGroup = new ScheduleSortGroupField(TypeField.FieldId, ScheduleSortOrder.Ascending);
                TypeSortGroup.ShowHeader = false;
                schedule.Definition.AddSortGroupField(TypeSortGroup);

                // These four settings come last. An early return above leaves the schedule
                // itemized and without grand totals.
                schedule.Definition.IsItemized = false;
                schedule.Definition.ShowGrandTotal = true;
                schedule.Definition.ShowGrandTotalCount = true;
                schedule.Definition.ShowGrandTotalTitle = true;
            }
        }

        /// <summary>
        /// Three columns: the Type to group by, Type Comments to filter on, and the support cut
        /// length to be summed.
        /// </summary>
        private ViewSchedule createRodBOMSchedule(Document doc)
        {
            var name = RodBOMScheduleName;
            var fields = new List<ScheduleFieldDefinition>(new ScheduleFieldDefinition[]
            {
                new ScheduleFieldDefinition{ParameterName = "Type", FieldIndex=0, ColumnWidth= 2},
                new ScheduleFieldDefinition{ParameterName = "Type Comments", FieldIndex=1, ColumnWidth= 1},
                new ScheduleFieldDefinition{ParameterName = "Support 1 Cut Length", FieldIndex=2, ColumnWidth= 1.5}
            });
            var fieldMap = new Dictionary<ScheduleFieldDefinition, ScheduleField>();

            return new ScheduleBuilder(doc)
                ?.TryCreateSchedule(name, string.Empty, string.Empty, BuiltInCategory.OST_GenericModel, fields,  string.Empty,
                    applyRodBOMFiltersAndGroups);
        }

        /// <summary>
        /// Keeps only elements whose Type Comments equals the fixed rod value, groups them by Type,
        /// and shows the cut length as a per-type total. For example, two rods of one type cut to
        /// 2' and 3' give one row with Total Length 5'. The Type Comments value is hardcoded, so
        /// the typeCommentsFilterValue argument is ignored.
        /// </summary>
        private static void applyRodBOMFiltersAndGroups(List<ScheduleFieldDefinition> fields, Dictionary<ScheduleFieldDefinition, ScheduleField> fieldMap, ViewSchedule schedule, string name, string typeCommentsFilterValue)
        {
            if (schedule != null && fieldMap != null)
            {
                var typeCommentsDef = fields.First(x => x.ParameterName == "Type Comments");
                if (!fieldMap.ContainsKey(typeCommentsDef))
                    return;
                var typeCommentsField = fieldMap[typeCommentsDef];
                // Type Comments only selects the rows; hiding it leaves Type and Total Length as
                // the visible columns, plus anything ScheduleBuilder adds.
                typeCommentsField.IsHidden = true;
                var typeCommentsFilter = new ScheduleFilter(typeCommentsField.FieldId, ScheduleFilterType.Equal, "HW Threaded Rod");
                schedule.Definition.AddFilter(typeCommentsFilter);


                var typeDef = fields.First(x => x.ParameterName == "Type");
                if (!fieldMap.ContainsKey(typeDef))
                    return;
                var typeField = fieldMap[typeDef];
                var typeSortGroup = new ScheduleSortGroupField(typeField.FieldId, ScheduleSortOrder.Ascending);
                // Type is the only sort group. This is what non-itemized mode uses to merge rows
                // of the same type into one.
                schedule.Definition.AddSortGroupField(typeSortGroup);

                var lengthDef = fields.First(x => x.ParameterName == "Support 1 Cut Length");
                if (!fieldMap.ContainsKey(lengthDef))
                    return;
                var lengthField = fieldMap[lengthDef];
                // Totals makes the column show the sum of the lengths in each merged row rather
                // than a single element's value. The heading is renamed to match.
                lengthField.DisplayType = ScheduleFieldDisplayType.Totals;
                lengthField.ColumnHeading = "Total Length";

                // Only itemizing is switched off here. No grand total flags are set, unlike in the
                // count schedules.
                schedule.Definition.IsItemized = false;
            }
        }

        /// <summary>
        /// Same three-column shape as the rod schedule, but with Attachment Cut Length as the
        /// summed value.
        /// </summary>
        private ViewSchedule createStrutBOMSchedule(Document doc)
        {
            var name = StrutBOMScheduleName;
            var fields = new List<ScheduleFieldDefinition>(new ScheduleFieldDefinition[]
           {
                new ScheduleFieldDefinition{ParameterName = "Type", FieldIndex=0, ColumnWidth= 2},
                new ScheduleFieldDefinition{ParameterName = "Type Comments", FieldIndex=1, ColumnWidth= 1},
                new ScheduleFieldDefinition{ParameterName = "Attachment Cut Length", FieldIndex=2, ColumnWidth= 1.5}
           });
            var fieldMap = new Dictionary<ScheduleFieldDefinition, ScheduleField>();

            return new ScheduleBuilder(doc)
                ?.TryCreateSchedule(name, string.Empty, string.Empty, BuiltInCategory.OST_GenericModel, fields,  string.Empty,
                    applyStrutBOMFiltersAndGroups);
        }

        /// <summary>
        /// Follows the same steps as applyRodBOMFiltersAndGroups. It filters on the channel strut
        /// Type Comments value and totals Attachment Cut Length, so each strut type gets one row
        /// with its combined length.
        /// </summary>
        private static void applyStrutBOMFiltersAndGroups(List<ScheduleFieldDefinition> fields, Dictionary<ScheduleFieldDefinition, ScheduleField> fieldMap, ViewSchedule schedule, string name, string typeCommentsFilterValue)
        {
            if (schedule != null && fieldMap != null)
            {
                var typeCommentsDef = fields.First(x => x.ParameterName == "Type Comments");
                if (!fieldMap.ContainsKey(typeCommentsDef))
                    return;
                var typeCommentsField = fieldMap[typeCommentsDef];
                typeCommentsField.IsHidden = true;
                var typeCommentsFilter = new ScheduleFilter(typeCommentsField.FieldId, ScheduleFilterType.Equal, "HW Channel Strut");
                schedule.Definition.AddFilter(typeCommentsFilter);


                var typeDef = fields.First(x => x.ParameterName == "Type");
                var typeField = fieldMap[typeDef];
                var typeSortGroup = new ScheduleSortGroupField(typeField.FieldId, ScheduleSortOrder.Ascending);
                schedule.Definition.AddSortGroupField(typeSortGroup);

                var lengthDef = fields.First(x => x.ParameterName == "Attachment Cut Length");
                if (!fieldMap.ContainsKey(lengthDef))
                    return;
                var lengthField = fieldMap[lengthDef];
                lengthField.DisplayType = ScheduleFieldDisplayType.Totals;
                lengthField.ColumnHeading = "Total Length";

                schedule.Definition.IsItemized = false;
            }
        }

        /// <summary>
        /// Eleven columns: PrefabID, Mark and gravity load, followed by the anchor, anchor tension,
        /// support tension and support compression for sides 1 and 2. Every column name comes from
        /// ParameterName, and the filter value argument is empty.
        /// </summary>
        private ViewSchedule createAnchorEngineeringSchedule(Document doc)
        {
            var name = AnchorEngineeringScheduleName;
            var fields = new List<ScheduleFieldDefinition>(new ScheduleFieldDefinition[]
           {
                new ScheduleFieldDefinition{ParameterName = ParameterName.PrefabID, FieldIndex=0, ColumnWidth= 1.5},
                new ScheduleFieldDefinition{ParameterName = ParameterName.Mark, FieldIndex=1, ColumnWidth= 1.0},
                new ScheduleFieldDefinition{ParameterName = ParameterName.GravityLoad, FieldIndex=2, ColumnWidth= 1.0},
                new ScheduleFieldDefinition{ParameterName = ParameterName.Anchor1, FieldIndex=3, ColumnWidth= 3.3},
                new ScheduleFieldDefinition{ParameterName = ParameterName.Anchor1Tension, FieldIndex=4, ColumnWidth= 1.2},
                new ScheduleFieldDefinition{ParameterName = ParameterName.Support1Tension, FieldIndex=5, ColumnWidth= 1.3},
                new ScheduleFieldDefinition{ParameterName = ParameterName.Support1Compression, FieldIndex=6, ColumnWidth= 1.3},
                new ScheduleFieldDefinition{ParameterName = ParameterName.Anchor2, FieldIndex=7, ColumnWidth= 3.3},
                new ScheduleFieldDefinition{ParameterName = ParameterName.Anchor2Tension, FieldIndex=8, ColumnWidth= 1.2},
                new ScheduleFieldDefinition{ParameterName = ParameterName.Support2Tension, FieldIndex=9, ColumnWidth= 1.3},
                new ScheduleFieldDefinition{ParameterName = ParameterName.Support2Compression, FieldIndex=10, ColumnWidth= 1.3}
           });
            var fieldMap = new Dictionary<ScheduleFieldDefinition, ScheduleField>();

            return new ScheduleBuilder(doc)
                ?.TryCreateSchedule(name, string.Empty, string.Empty, BuiltInCategory.OST_GenericModel, fields,  string.Empty,
                    applyAnchorEngineeringGroupsAndFilters);
        }

        /// <summary>
        /// Drops rows whose gravity load is not above zero, then sorts by gravity load and by
        /// PrefabID, both without headers. Itemizing is kept on, so every element stays on its own
        /// row. For example, loads 12, 0 and 5 produce two rows, 5 before 12, and the element with
        /// 0 is gone.
        /// </summary>
        private static void applyAnchorEngineeringGroupsAndFilters(List<ScheduleFieldDefinition> fields, Dictionary<ScheduleFieldDefinition, ScheduleField> fieldMap, ViewSchedule schedule, string name, string typeCommentsFilterValue)
        {
            if (schedule != null && fieldMap != null)
            {
                var gravityLoadDef = fields.First(x => x.ParameterName == ParameterName.GravityLoad);
                if (!fieldMap.ContainsKey(gravityLoadDef))
                    return;
                var gravityLoadField = fieldMap[gravityLoadDef];
                // GreaterThan 0.0 removes zero and negative loads. This drops elements whose
                // gravity load was never filled in with a positive value.
                var gravityLoadFilter = new ScheduleFilter(gravityLoadField.FieldId, ScheduleFilterType.GreaterThan, 0.0);
                schedule.Definition.AddFilter(gravityLoadFilter);

                var gravityLoadSortGroup = new ScheduleSortGroupField(gravityLoadField.FieldId, ScheduleSortOrder.Ascending);
                gravityLoadSortGroup.ShowHeader = false;
                schedule.Definition.AddSortGroupField(gravityLoadSortGroup);

                // Added after the gravity load sort, so PrefabID only orders rows that share the
                // same gravity load.
                var prefabIdDef = fields.First(x => x.ParameterName == ParameterName.PrefabID);
                if (!fieldMap.ContainsKey(prefabIdDef))
                    return;
                var prefabIdField = fieldMap[prefabIdDef];
                var prefabIdSortGroup = new ScheduleSortGroupField(prefabIdField.FieldId, ScheduleSortOrder.Ascending);
                prefabIdSortGroup.ShowHeader = false;
                schedule.Definition.AddSortGroupField(prefabIdSortGroup);

                // True is set explicitly because this schedule lists each element's own values.
                // Merging rows would hide the per-hanger figures.
                schedule.Definition.IsItemized = true;
            }
        }

        /// <summary>
        /// Six columns: Count, PrefabID, hanger cost, shop labor, field labor and weight. The cost
        /// column does double duty as the filter field in the callback.
        /// </summary>
        private ViewSchedule createHangerCountSchedule(Document doc)
        {
            var name = HangerCountScheduleName;
            var fields = new List<ScheduleFieldDefinition>(new ScheduleFieldDefinition[]
            {
                new ScheduleFieldDefinition{ ParameterName = "Count", FieldIndex = 0, ColumnWidth= 1.0},
                new ScheduleFieldDefinition{ ParameterName = ParameterName.PrefabID, FieldIndex = 1, ColumnWidth= 1.5},
                new ScheduleFieldDefinition{ParameterName = ParameterName.HangerCost, FieldIndex=2, ColumnWidth= 1.0},
                new ScheduleFieldDefinition{ParameterName = ParameterName.ShopLabor, FieldIndex=3, ColumnWidth= 1.0},
                new ScheduleFieldDefinition{ParameterName = ParameterName.FieldLabor, FieldIndex=4, ColumnWidth= 1.0},
                new ScheduleFieldDefinition{ParameterName = ParameterName.Weight, FieldIndex=5, ColumnWidth= 1.0}
            });
            var fieldMap = new Dictionary<ScheduleFieldDefinition, ScheduleField>();

            return new ScheduleBuilder(doc)
                ?.TryCreateSchedule(name, string.Empty, string.Empty, BuiltInCategory.OST_GenericModel, fields,  string.Empty,
                    applyHangerCountGroupsAndFilters);
        }

        /// <summary>
        /// Keeps only rows with a hanger cost above zero, groups by PrefabID without headers,
        /// merges rows per PrefabID and adds a titled grand total with count. For example, three
        /// costed elements with PrefabID A form one row with Count 3, and an element with cost 0 is
        /// excluded.
        /// </summary>
        private static void applyHangerCountGroupsAndFilters(List<ScheduleFieldDefinition> fields, Dictionary<ScheduleFieldDefinition, ScheduleField> fieldMap, ViewSchedule schedule, string name, string typeCommentsFilterValue)
        {
            if (schedule != null && fieldMap != null)
            {
                var hangerCostDef = fields.First(x => x.ParameterName == ParameterName.HangerCost);
                if (!fieldMap.ContainsKey(hangerCostDef))
                    return;
                var hangerCostField = fieldMap[hangerCostDef];
                // The cost column stays visible. It is filtered on but, unlike the Type Comments
                // columns elsewhere, not hidden.
                var hangerCostFilter = new ScheduleFilter(hangerCostField.FieldId, ScheduleFilterType.GreaterThan, 0.0);
                schedule.Definition.AddFilter(hangerCostFilter);

                var prefabIdDef = fields.First(x => x.ParameterName == ParameterName.PrefabID);
                if (!fieldMap.ContainsKey(prefabIdDef))
                    return;
                var prefabIdField = fieldMap[prefabIdDef];
                var prefabIdSortGroup = new ScheduleSortGroupField(prefabIdField.FieldId, ScheduleSortOrder.Ascending);
                prefabIdSortGroup.ShowHeader = false;
                schedule.Definition.AddSortGroupField(prefabIdSortGroup);

                // Non-itemized mode with the PrefabID group gives one row per PrefabID. The grand
                // total rows then add up the whole schedule with a title and count.
                schedule.Definition.IsItemized = false;
                schedule.Definition.ShowGrandTotal = true;
                schedule.Definition.ShowGrandTotalCount = true;
                schedule.Definition.ShowGrandTotalTitle = true;
            }
        }

        /// <summary>
        /// Four columns: Count, PrefabID, weight and Type Comments. Type Comments is the hidden
        /// filter column.
        /// </summary>
        private ViewSchedule createSeismicSupportCountSchedule(Document doc)
        {
            var name = SeismicSupportCountScheduleName;
            var fields = new List<ScheduleFieldDefinition>(new ScheduleFieldDefinition[]
            {
                new ScheduleFieldDefinition{ ParameterName = "Count", FieldIndex = 0, ColumnWidth= 1.0},
                new ScheduleFieldDefinition{ ParameterName = ParameterName.PrefabID, FieldIndex = 1, ColumnWidth= 1.5},
                new ScheduleFieldDefinition{ParameterName = ParameterName.Weight, FieldIndex=5, ColumnWidth= 1.0},
                new ScheduleFieldDefinition{ParameterName = ParameterName.TypeComments, FieldIndex=2, ColumnWidth= 1.0}
            });
            var fieldMap = new Dictionary<ScheduleFieldDefinition, ScheduleField>();

            return new ScheduleBuilder(doc)
                ?.TryCreateSchedule(name, string.Empty, string.Empty, BuiltInCategory.OST_GenericModel, fields,  string.Empty,
                    applySeismicSupportCountGroupsAndFilters);
        }

        /// <summary>
        /// Filters on the same Type Comments value as applySeismicSupportGroupsAndFilters, so both
        /// schedules select the same elements. This one counts them per PrefabID with a grand
        /// total, while the other lists their hardware.
        /// </summary>
        private static void applySeismicSupportCountGroupsAndFilters(List<ScheduleFieldDefinition> fields, Dictionary<ScheduleFieldDefinition, ScheduleField> fieldMap, ViewSchedule schedule, string name, string typeCommentsFilterValue)
        {
            if (schedule != null && fieldMap != null)
            {
                var typeCommentsDef = fields.First(x => x.ParameterName == ParameterName.TypeComments);
                if (!fieldMap.ContainsKey(typeCommentsDef))
                    return;
                var typeCommentsField = fieldMap[typeCommentsDef];
                // Hidden, so only Count, PrefabID and weight show. The rows are still restricted
                // by this column's value.
                typeCommentsField.IsHidden = true;
                var typeCommentsFilter = new ScheduleFilter(typeCommentsField.FieldId, ScheduleFilterType.Equal, "BRATERIO Seismic Support");
                schedule.Definition.AddFilter(typeCommentsFilter);

                var prefabIdDef = fields.First(x => x.ParameterName == ParameterName.PrefabID);
                if (!fieldMap.ContainsKey(prefabIdDef))
                    return;
                var prefabIdField = fieldMap[prefabIdDef];
                var prefabIdSortGroup = new ScheduleSortGroupField(prefabIdField.FieldId, ScheduleSortOrder.Ascending);
                prefabIdSortGroup.ShowHeader = false;
                schedule.Definition.AddSortGroupField(prefabIdSortGroup);

                schedule.Definition.IsItemized = false;
                schedule.Definition.ShowGrandTotal = true;
                schedule.Definition.ShowGrandTotalCount = true;
                schedule.Definition.ShowGrandTotalTitle = true;
            }
        }

        /// <summary>
        /// Side-1 bill of materials: anchor, support cut length, support, stiffener, body and
        /// coupling quantities, attachment, seismic supports and the Type Comments filter column.
        /// </summary>
        private ViewSchedule createSingleHangerBomSchedule(Document doc)
        {
            var name = SingleHangerBomScheduleName;
            var fields = new List<ScheduleFieldDefinition>(new ScheduleFieldDefinition[]
           {
                new ScheduleFieldDefinition{ ParameterName = "Count", FieldIndex=0, ColumnWidth= 1.0},
                new ScheduleFieldDefinition{ParameterName = ParameterName.PrefabID, FieldIndex=1, ColumnWidth= 1.5},
                new ScheduleFieldDefinition{ParameterName = ParameterName.Anchor1, FieldIndex=2, ColumnWidth= 3.3},
                new ScheduleFieldDefinition{ParameterName = ParameterName.Support1CutLength, FieldIndex=3, ColumnWidth= 1.3},
                new ScheduleFieldDefinition{ParameterName = ParameterName.Support1, FieldIndex=4, ColumnWidth= 3.3},
                new ScheduleFieldDefinition{ParameterName = ParameterName.StiffenerQuantity1, FieldIndex=5, ColumnWidth= 1.5},
                new ScheduleFieldDefinition{ParameterName = ParameterName.BodyQuantity1, FieldIndex=6, ColumnWidth= 1.5},
                new ScheduleFieldDefinition{ParameterName = ParameterName.CouplingQuantity1, FieldIndex=7, ColumnWidth= 1.5},
                new ScheduleFieldDefinition{ParameterName = ParameterName.Attachment1, FieldIndex=8, ColumnWidth= 3.3},
                new ScheduleFieldDefinition{ParameterName = ParameterName.SeismicSupports, FieldIndex=9, ColumnWidth= 3.3},
                new ScheduleFieldDefinition{ParameterName = ParameterName.TypeComments, FieldIndex=10, ColumnWidth= 1.0}
           });
            var fieldMap = new Dictionary<ScheduleFieldDefinition, ScheduleField>();

            return new ScheduleBuilder(doc)
                ?.TryCreateSchedule(name, string.Empty, string.Empty, BuiltInCategory.OST_GenericModel, fields,  string.Empty,
                    applySingleHangerBomGroupsAndFilters);
        }

        /// <summary>
        /// Keeps only elements whose Type Comments equals this schedule's fixed value, then
        /// collapses them per PrefabID with a titled grand total and count. Each hanger BOM
        /// callback has the same shape; only the literal filter value differs.
        /// </summary>
        private static void applySingleHangerBomGroupsAndFilters(List<ScheduleFieldDefinition> fields, Dictionary<ScheduleFieldDefinition, ScheduleField> fieldMap, ViewSchedule schedule, string name, string typeCommentsFilterValue)
        {
            if (schedule != null && fieldMap != null)
            {
                var typeCommentsDef = fields.First(x => x.ParameterName == ParameterName.TypeComments);
                if (!fieldMap.ContainsKey(typeCommentsDef))
                    return;
                var typeCommentsField = fieldMap[typeCommentsDef];
                typeCommentsField.IsHidden = true;
                // An exact Equal match. An element is listed only when its Type Comments text is
                // identical to this literal.
                var typeCommentsFilter = new ScheduleFilter(typeCommentsField.FieldId, ScheduleFilterType.Equal, "BRATERIO SVS");
                schedule.Definition.AddFilter(typeCommentsFilter);

                var prefabIdDef = fields.First(x => x.ParameterName == ParameterName.PrefabID);
                if (!fieldMap.ContainsKey(prefabIdDef))
                    return;
                var prefabIdField = fieldMap[prefabIdDef];
                var prefabIdSortGroup = new ScheduleSortGroupField(prefabIdField.FieldId, ScheduleSortOrder.Ascending);
                prefabIdSortGroup.ShowHeader = false;
                schedule.Definition.AddSortGroupField(prefabIdSortGroup);

                schedule.Definition.IsItemized = false;
                schedule.Definition.ShowGrandTotal = true;
                schedule.Definition.ShowGrandTotalCount = true;
                schedule.Definition.ShowGrandTotalTitle = true;
            }
        }

        /// <summary>
        /// Repeats the side-1 columns for side 2: anchor, cut length, support, stiffener, body and
        /// coupling quantities. Attachment, seismic supports and Type Comments follow, for
        /// seventeen columns in all.
        /// </summary>
        private ViewSchedule createDoubleHangerBomSchedule(Document doc)
        {
            var name = DoubleHangerBomScheduleName;
            var fields = new List<ScheduleFieldDefinition>(new ScheduleFieldDefinition[]
            {
                new ScheduleFieldDefinition{ParameterName = "Count", FieldIndex=0, ColumnWidth= 1.0},
                new ScheduleFieldDefinition{ParameterName = ParameterName.PrefabID, FieldIndex=1, ColumnWidth= 1.5},
                new ScheduleFieldDefinition{ParameterName = ParameterName.Anchor1, FieldIndex=2, ColumnWidth= 3.3},
                new ScheduleFieldDefinition{ParameterName = ParameterName.Support1CutLength, FieldIndex=3, ColumnWidth= 1.3},
                new ScheduleFieldDefinition{ParameterName = ParameterName.Support1, FieldIndex=4, ColumnWidth= 3.3},
                new ScheduleFieldDefinition{ParameterName = ParameterName.StiffenerQuantity1, FieldIndex=5, ColumnWidth= 1.5},
                new ScheduleFieldDefinition{ParameterName = ParameterName.BodyQuantity1, FieldIndex=6, ColumnWidth= 1.5},
                new ScheduleFieldDefinition{ParameterName = ParameterName.CouplingQuantity1, FieldIndex=7, ColumnWidth= 1.5},
                new ScheduleFieldDefinition{ParameterName = ParameterName.Anchor2, FieldIndex=8, ColumnWidth= 3.3},
                new ScheduleFieldDefinition{ParameterName = ParameterName.Support2CutLength, FieldIndex=9, ColumnWidth= 1.3},
                new ScheduleFieldDefinition{ParameterName = ParameterName.Support2, FieldIndex=10, ColumnWidth= 3.3},
                new ScheduleFieldDefinition{ParameterName = ParameterName.StiffenerQuantity2, FieldIndex=11, ColumnWidth= 1.5},
                new ScheduleFieldDefinition{ParameterName = ParameterName.BodyQuantity2, FieldIndex=12, ColumnWidth= 1.5},
                new ScheduleFieldDefinition{ParameterName = ParameterName.CouplingQuantity2, FieldIndex=13, ColumnWidth= 1.5},
                new ScheduleFieldDefinition{ParameterName = ParameterName.Attachment1, FieldIndex=14, ColumnWidth= 3.3},
                new ScheduleFieldDefinition{ParameterName = ParameterName.SeismicSupports, FieldIndex=15, ColumnWidth= 3.3},
                new ScheduleFieldDefinition{ParameterName = ParameterName.TypeComments, FieldIndex=16, ColumnWidth= 1.0}
            });
            var fieldMap = new Dictionary<ScheduleFieldDefinition, ScheduleField>();

            return new ScheduleBuilder(doc)
                ?.TryCreateSchedule(name, string.Empty, string.Empty, BuiltInCategory.OST_GenericModel, fields,  string.Empty,
                    applyDoubleHangerBomGroupsAndFilters);
        }

        /// <summary>
        /// Same steps as the single hanger callback, with the double hanger Type Comments literal
        /// as the filter. Each PrefabID becomes one counted row.
        /// </summary>
        private static void applyDoubleHangerBomGroupsAndFilters(List<ScheduleFieldDefinition> fields, Dictionary<ScheduleFieldDefinition, ScheduleField> fieldMap, ViewSchedule schedule, string name, string typeCommentsFilterValue)
        {
            if (schedule != null && fieldMap != null)
            {
                var typeCommentsDef = fields.First(x => x.ParameterName == ParameterName.TypeComments);
                if (!fieldMap.ContainsKey(typeCommentsDef))
                    return;
                var typeCommentsField = fieldMap[typeCommentsDef];
                typeCommentsField.IsHidden = true;
                // This literal separates this schedule's elements from the single hanger and strap
                // elements, which are all in the same Generic Model category.
                var typeCommentsFilter = new ScheduleFilter(typeCommentsField.FieldId, ScheduleFilterType.Equal, "BRATERIO DVS");
                schedule.Definition.AddFilter(typeCommentsFilter);

                var prefabIdDef = fields.First(x => x.ParameterName == ParameterName.PrefabID);
                if (!fieldMap.ContainsKey(prefabIdDef))
                    return;
                var prefabIdField = fieldMap[prefabIdDef];
                var prefabIdSortGroup = new ScheduleSortGroupField(prefabIdField.FieldId, ScheduleSortOrder.Ascending);
                prefabIdSortGroup.ShowHeader = false;
                schedule.Definition.AddSortGroupField(prefabIdSortGroup);

                schedule.Definition.IsItemized = false;
                schedule.Definition.ShowGrandTotal = true;
                schedule.Definition.ShowGrandTotalCount = true;
                schedule.Definition.ShowGrandTotalTitle = true;
            }
        }

        /// <summary>
        /// Two anchors and one support, then three strap cut length columns: strap 1, strap 2 and
        /// an overall strap length. Type Comments comes last as the filter column.
        /// </summary>
        private ViewSchedule createDoubleStrapHangerBomSchedule(Document doc)
        {
            var name = DoubleStrapHangerBomScheduleName;
            var fields = new List<ScheduleFieldDefinition>(new ScheduleFieldDefinition[]
            {
                new ScheduleFieldDefinition{ParameterName = "Count", FieldIndex=0, ColumnWidth= 1.0},
                new ScheduleFieldDefinition{ParameterName = ParameterName.PrefabID, FieldIndex=1, ColumnWidth= 1.5},
                new ScheduleFieldDefinition{ParameterName = ParameterName.Anchor1, FieldIndex=2, ColumnWidth= 3.3},
                new ScheduleFieldDefinition{ParameterName = ParameterName.Anchor2, FieldIndex=3, ColumnWidth= 3.3},
                new ScheduleFieldDefinition{ParameterName = ParameterName.Support1, FieldIndex=4, ColumnWidth= 3.3},
                new ScheduleFieldDefinition{ParameterName = ParameterName.Strap1CutLength, FieldIndex=5, ColumnWidth= 1.3},
                new ScheduleFieldDefinition{ParameterName = ParameterName.Strap2CutLength, FieldIndex=6, ColumnWidth= 1.3},
                new ScheduleFieldDefinition{ParameterName = ParameterName.StrapCutLength, FieldIndex=7, ColumnWidth= 1.3},
                new ScheduleFieldDefinition{ParameterName = ParameterName.TypeComments, FieldIndex=8, ColumnWidth= 1.3}
            });
            var fieldMap = new Dictionary<ScheduleFieldDefinition, ScheduleField>();

            return new ScheduleBuilder(doc)
                ?.TryCreateSchedule(name, string.Empty, string.Empty, BuiltInCategory.OST_GenericModel, fields,  string.Empty,
                    applyDoubleStrapHangerBomGroupsAndFilters);
        }

        /// <summary>
        /// Filters on the double strap Type Comments literal and collapses rows per PrefabID with a
        /// titled grand total and count.
        /// </summary>
        private static void applyDoubleStrapHangerBomGroupsAndFilters(List<ScheduleFieldDefinition> fields, Dictionary<ScheduleFieldDefinition, ScheduleField> fieldMap, ViewSchedule schedule, string name, string typeCommentsFilterValue)
        {
            if (schedule != null && fieldMap != null)
            {
                var typeCommentsDef = fields.First(x => x.ParameterName == ParameterName.TypeComments);
                if (!fieldMap.ContainsKey(typeCommentsDef))
                    return;
                var typeCommentsField = fieldMap[typeCommentsDef];
                typeCommentsField.IsHidden = true;
                var typeCommentsFilter = new ScheduleFilter(typeCommentsField.FieldId, ScheduleFilterType.Equal, "BRATERIO DST");
                schedule.Definition.AddFilter(typeCommentsFilter);

                var prefabIdDef = fields.First(x => x.ParameterName == ParameterName.PrefabID);
                if (!fieldMap.ContainsKey(prefabIdDef))
                    return;
                var prefabIdField = fieldMap[prefabIdDef];
                var prefabIdSortGroup = new ScheduleSortGroupField(prefabIdField.FieldId, ScheduleSortOrder.Ascending);
                prefabIdSortGroup.ShowHeader = false;
                schedule.Definition.AddSortGroupField(prefabIdSortGroup);

                schedule.Definition.IsItemized = false;
                schedule.Definition.ShowGrandTotal = true;
                schedule.Definition.ShowGrandTotalCount = true;
                schedule.Definition.ShowGrandTotalTitle = true;
            }
        }

        /// <summary>
        /// Builds the seventeen shared columns, appends one attachment column per tier, and chooses
        /// the Type Comments value from the tier count. This is the only builder that passes a
        /// non-empty filter value into TryCreateSchedule, and its callback reads that value instead
        /// of a literal.
        /// </summary>
        private ViewSchedule createTrapezeBomSchedule(Document doc, string scheduleName, int numTiers)
        {
            var name = scheduleName;
            var fields = new List<ScheduleFieldDefinition>(new ScheduleFieldDefinition[]
            {
                new ScheduleFieldDefinition{ParameterName = "Count", FieldIndex=0, ColumnWidth= 1.0},
                new ScheduleFieldDefinition{ParameterName = ParameterName.PrefabID, FieldIndex=1, ColumnWidth= 1.5},
                new ScheduleFieldDefinition{ParameterName = ParameterName.Anchor1, FieldIndex=2, ColumnWidth= 3.3},
                new ScheduleFieldDefinition{ParameterName = ParameterName.Support1CutLength, FieldIndex=3, ColumnWidth= 1.3},
                new ScheduleFieldDefinition{ParameterName = ParameterName.Support1, FieldIndex=4, ColumnWidth= 2.3},
                new ScheduleFieldDefinition{ParameterName = ParameterName.StiffenerQuantity1, FieldIndex=5, ColumnWidth= 1.5},
                new ScheduleFieldDefinition{ParameterName = ParameterName.BodyQuantity1, FieldIndex=6, ColumnWidth= 1.5},
                new ScheduleFieldDefinition{ParameterName = ParameterName.CouplingQuantity1, FieldIndex=7, ColumnWidth= 1.5},
                new ScheduleFieldDefinition{ParameterName = ParameterName.Anchor2, FieldIndex=8, ColumnWidth= 3.3},
                new ScheduleFieldDefinition{ParameterName = ParameterName.Support2CutLength, FieldIndex=9, ColumnWidth= 1.3},
                new ScheduleFieldDefinition{ParameterName = ParameterName.Support2, FieldIndex=10, ColumnWidth= 2.3},
                new ScheduleFieldDefinition{ParameterName = ParameterName.StiffenerQuantity2, FieldIndex=11, ColumnWidth= 1.5},
                new ScheduleFieldDefinition{ParameterName = ParameterName.BodyQuantity2, FieldIndex=12, ColumnWidth= 1.5},
                new ScheduleFieldDefinition{ParameterName = ParameterName.CouplingQuantity2, FieldIndex=13, ColumnWidth= 1.5},
                new ScheduleFieldDefinition{ParameterName = ParameterName.AttachmentCutLength, FieldIndex=14, ColumnWidth= 1.3},
                new ScheduleFieldDefinition{ParameterName = ParameterName.SeismicSupports, FieldIndex=15, ColumnWidth= 3.3},
                new ScheduleFieldDefinition{ParameterName = ParameterName.TypeComments, FieldIndex=16, ColumnWidth= 1.0}
            });

            // For example, with numTiers 3 the loop appends the attachment parameter names for
            // tiers 3, 2 and 1, in that order, with FieldIndex 10, 11 and 12. The list then holds
            // twenty definitions.
            int index = 10;
            for (int i = numTiers; i > 0; i--)
            {
                // Each column takes the name ParameterName.GetAttachmentParameterName returns for
                // tier i, with a width of 2.5.
                fields.Add(new ScheduleFieldDefinition { ParameterName = ParameterName.GetAttachmentParameterName(i), FieldIndex = index, ColumnWidth = 2.5 });
                index += 1;
            }
            // The initial value equals the tier-1 value and is kept for any count outside 1 to 5.
            // createSchedule only ever passes 1 to 5.
            var typeCommentsFilterValue = "BRATERIO RT-01";
            switch (numTiers)
            {
                case 1: typeCommentsFilterValue = "BRATERIO RT-01"; break;
                case 2: typeCommentsFilterValue = "BRATERIO RT-02"; break;
                case 3: typeCommentsFilterValue = "BRATERIO RT-03"; break;
                case 4: typeCommentsFilterValue = "BRATERIO RT-04"; break;
                case 5: typeCommentsFilterValue = "BRATERIO RT-05"; break;
            }

            var fieldMap = new Dictionary<ScheduleFieldDefinition, ScheduleField>();

            // typeCommentsFilterValue is passed here so the shared callback can tell the five
            // trapeze schedules apart.
            return new ScheduleBuilder(doc)
                ?.TryCreateSchedule(name, string.Empty, string.Empty, BuiltInCategory.OST_GenericModel, fields,  typeCommentsFilterValue,
                    applyTrapezeBomGroupsAndFilters);
        }

        /// <summary>
        /// One callback serves all five trapeze schedules because the filter value arrives as a
        /// parameter. The steps are the same as the hanger BOM callbacks: a hidden Type Comments
        /// filter, a PrefabID group, merged rows and a titled grand total with count.
        /// </summary>
        private static void applyTrapezeBomGroupsAndFilters(List<ScheduleFieldDefinition> fields, Dictionary<ScheduleFieldDefinition, ScheduleField> fieldMap, ViewSchedule schedule, string name, string typeCommentsFilterValue)
        {
            if (schedule != null && fieldMap != null)
            {
                var typeCommentsDef = fields.First(x => x.ParameterName == ParameterName.TypeComments);
                if (!fieldMap.ContainsKey(typeCommentsDef))
                    return;
                var typeCommentsField = fieldMap[typeCommentsDef];
                typeCommentsField.IsHidden = true;
                // With numTiers 2, for example, only elements whose Type Comments equals the
                // tier-2 value chosen in createTrapezeBomSchedule remain.
                var typeCommentsFilter = new ScheduleFilter(typeCommentsField.FieldId, ScheduleFilterType.Equal, typeCommentsFilterValue);
                schedule.Definition.AddFilter(typeCommentsFilter);

                var prefabIdDef = fields.First(x => x.ParameterName == ParameterName.PrefabID);
                if (!fieldMap.ContainsKey(prefabIdDef))
                    return;
                var prefabIdField = fieldMap[prefabIdDef];
                var prefabIdSortGroup = new ScheduleSortGroupField(prefabIdField.FieldId, ScheduleSortOrder.Ascending);
                prefabIdSortGroup.ShowHeader = false;
                schedule.Definition.AddSortGroupField(prefabIdSortGroup);

                schedule.Definition.IsItemized = false;
                schedule.Definition.ShowGrandTotal = true;
                schedule.Definition.ShowGrandTotalCount = true;
                schedule.Definition.ShowGrandTotalTitle = true;
            }
        }

        /// <summary>
        /// Columns for the anchor, the upper hardware type, the support cut length and support, and
        /// the lower hardware type. Type Comments is the filter column.
        /// </summary>
        private ViewSchedule createSeismicSupportSchedule(Document doc)
        {
            var name = SeismicSupportScheduleName;
            var fields = new List<ScheduleFieldDefinition>(new ScheduleFieldDefinition[]
           {
                new ScheduleFieldDefinition{ ParameterName = "Count", FieldIndex=0, ColumnWidth= 1.0},
                new ScheduleFieldDefinition{ParameterName = ParameterName.PrefabID, FieldIndex=1, ColumnWidth= 1.5},
                new ScheduleFieldDefinition{ParameterName = ParameterName.Anchor1, FieldIndex=2, ColumnWidth= 3.3},
                new ScheduleFieldDefinition{ParameterName = ParameterName.UpperHardwareType, FieldIndex=3, ColumnWidth= 2.5},
                new ScheduleFieldDefinition{ParameterName = ParameterName.Support1CutLength, FieldIndex=4, ColumnWidth= 1.3},
                new ScheduleFieldDefinition{ParameterName = ParameterName.Support1, FieldIndex=5, ColumnWidth= 2.5},
                new ScheduleFieldDefinition{ParameterName = ParameterName.LowerHardwareType, FieldIndex=6, ColumnWidth= 2.5},
                new ScheduleFieldDefinition{ParameterName = ParameterName.TypeComments, FieldIndex=7, ColumnWidth= 1.0}
           });
            var fieldMap = new Dictionary<ScheduleFieldDefinition, ScheduleField>();

            return new ScheduleBuilder(doc)
                ?.TryCreateSchedule(name, string.Empty, string.Empty, BuiltInCategory.OST_GenericModel, fields,  string.Empty,
                    applySeismicSupportGroupsAndFilters);
        }

        /// <summary>
        /// Uses the same Type Comments literal as applySeismicSupportCountGroupsAndFilters and the
        /// same PrefabID grouping and totals. This schedule therefore lists the hardware for
        /// exactly the elements counted there.
        /// </summary>
        private static void applySeismicSupportGroupsAndFilters(List<ScheduleFieldDefinition> fields, Dictionary<ScheduleFieldDefinition, ScheduleField> fieldMap, ViewSchedule schedule, string name, string typeCommentsFilterValue)
        {
            if (schedule != null && fieldMap != null)
            {
                var typeCommentsDef = fields.First(x => x.ParameterName == ParameterName.TypeComments);
                if (!fieldMap.ContainsKey(typeCommentsDef))
                    return;
                var typeCommentsField = fieldMap[typeCommentsDef];
                typeCommentsField.IsHidden = true;
                var typeCommentsFilter = new ScheduleFilter(typeCommentsField.FieldId, ScheduleFilterType.Equal, "BRATERIO Seismic Support");
                schedule.Definition.AddFilter(typeCommentsFilter);

                var prefabIdDef = fields.First(x => x.ParameterName == ParameterName.PrefabID);
                if (!fieldMap.ContainsKey(prefabIdDef))
                    return;
                var prefabIdField = fieldMap[prefabIdDef];
                var prefabIdSortGroup = new ScheduleSortGroupField(prefabIdField.FieldId, ScheduleSortOrder.Ascending);
                prefabIdSortGroup.ShowHeader = false;
                schedule.Definition.AddSortGroupField(prefabIdSortGroup);

                schedule.Definition.IsItemized = false;
                schedule.Definition.ShowGrandTotal = true;
                schedule.Definition.ShowGrandTotalCount = true;
                schedule.Definition.ShowGrandTotalTitle = true;
            }
        }

        /// <summary>
        /// The shortest bill of materials: Count, PrefabID, anchor, product code and Type Comments.
        /// The filter value argument is empty because the callback uses its own literal.
        /// </summary>
        private ViewSchedule createGrippleSeismicKitSchedule(Document doc)
        {
            var name = GrippleSeismicKitScheduleName;
            var fields = new List<ScheduleFieldDefinition>(new ScheduleFieldDefinition[]
           {
                new ScheduleFieldDefinition{ ParameterName = "Count", FieldIndex=0, ColumnWidth= 1.0},
                new ScheduleFieldDefinition{ParameterName = ParameterName.PrefabID, FieldIndex=1, ColumnWidth= 1.5},
                new ScheduleFieldDefinition{ParameterName = ParameterName.Anchor1, FieldIndex=2, ColumnWidth= 3.3},
                new ScheduleFieldDefinition{ParameterName = ParameterName.GrippleProductCode, FieldIndex=3, ColumnWidth= 1.5},
                new ScheduleFieldDefinition{ParameterName = ParameterName.TypeComments, FieldIndex=4, ColumnWidth= 1.0}
           });
            var fieldMap = new Dictionary<ScheduleFieldDefinition, ScheduleField>();

            return new ScheduleBuilder(doc)
                ?.TryCreateSchedule(name, string.Empty, string.Empty, BuiltInCategory.OST_GenericModel, fields,  string.Empty,
                    applyGrippleSeismicKitGroupsAndFilters);
        }

        /// <summary>
        /// Keeps only elements whose Type Comments equals the seismic kit literal, merges them per
        /// PrefabID without headers, and adds a titled grand total with count. The steps are the
        /// same as the other BOM callbacks.
        /// </summary>
        private static void applyGrippleSeismicKitGroupsAndFilters(List<ScheduleFieldDefinition> fields, Dictionary<ScheduleFieldDefinition, ScheduleField> fieldMap, ViewSchedule schedule, string name, string typeCommentsFilterValue)
        {
            if (schedule != null && fieldMap != null)
            {
                var typeCommentsDef = fields.First(x => x.ParameterName == ParameterName.TypeComments);
                if (!fieldMap.ContainsKey(typeCommentsDef))
                    return;
                var typeCommentsField = fieldMap[typeCommentsDef];
                typeCommentsField.IsHidden = true;
                // This literal differs from the seismic support value, so kit elements and seismic
                // support elements do not appear in each other's schedules.
                var typeCommentsFilter = new ScheduleFilter(typeCommentsField.FieldId, ScheduleFilterType.Equal, "Gripple Seismic Kit");
                schedule.Definition.AddFilter(typeCommentsFilter);

                var prefabIdDef = fields.First(x => x.ParameterName == ParameterName.PrefabID);
                if (!fieldMap.ContainsKey(prefabIdDef))
                    return;
                var prefabIdField = fieldMap[prefabIdDef];
                var prefabIdSortGroup = new ScheduleSortGroupField(prefabIdField.FieldId, ScheduleSortOrder.Ascending);
                prefabIdSortGroup.ShowHeader = false;
                schedule.Definition.AddSortGroupField(prefabIdSortGroup);

                // Non-itemized mode with the PrefabID group yields one row per PrefabID. Count
                // shows how many kits share it, and the grand total rows give the overall number.
                schedule.Definition.IsItemized = false;
                schedule.Definition.ShowGrandTotal = true;
                schedule.Definition.ShowGrandTotalCount = true;
                schedule.Definition.ShowGrandTotalTitle = true;
            }
        }
    }
}
