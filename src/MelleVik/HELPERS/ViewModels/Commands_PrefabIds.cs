/*
 * Assigns shared prefab IDs to the selected hanger rows of a data grid, and points the Revit
 * selection at those rows. The command set maps labels to actions. The update action checks that
 * some columns are visible and some rows are selected, then calls ApplyGrouping inside a
 * transaction. ApplyGrouping splits the selected hangers by type, then groups them with
 * PrefabIdGrouper, whose key is read by reflection from the visible columns. Rows that match in
 * every visible column receive one generated ID.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;
using MelleVik.HELPERS.Reports.Models;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using CydeVio;
using BradeLia.Common.Attributes;
using BradeLia.UI.Extensions;
using EvteRex.Extensions;
using BradeLia.Net.Utilities;

namespace MelleVik.HELPERS.ViewModels
{
    public abstract class CommandSet_PrefabIds : CommandSet<object>
    {
        private UIDocument _uiDoc;

        public CommandSet_PrefabIds(UIDocument uiDoc, List<IManagedDataGridColumn> columnNames): this()
        {
            _uiDoc = uiDoc;
            ColumnNames = columnNames;
            Commands = new Dictionary<string, Action>
            {
                { "Select All", selectAll},
                { "Select In Model", showInModel},
                { "Update Prefab IDs", UpdatePrefabIds },
            };
        }

        private CommandSet_PrefabIds()
        {
            
        }

        private void selectAll()
        {
            // Acts as a toggle: if any selectable row is unselected, all rows become selected, and
            // only when every row is already selected are they all cleared.
            var selectables = Objects.OfType<ISelectable>().ToList();
            var selectValue = selectables.Any(x => x.IsSelected == false);
            selectables.ForEach(x => x.IsSelected = selectValue);
        }

        private void showInModel()
        {
            var elementIds = getSelectedHangerInfos().Select(p => p.Hanger.Id).ToList();
            // With nothing selected, the Revit selection and view are left untouched.
            if (elementIds.Count > 0)
            {
                _uiDoc.Selection.SetElementIds(elementIds);
                _uiDoc.ShowElements(elementIds);
            }
        }

        internal void UpdatePrefabIds()
        {
            // Only visible column headers feed the grouping key, so hiding a column lets rows that
            // differ in it share an ID.
            var visibleColumnNames = new HashSet<string>(ColumnNames.Where(p => p.IsVisible).Select(p => p.Header));
            if (visibleColumnNames.Count == 0)
            {
                TaskDialog.Show("No Columns Visible", $"No Columns Visible.{Environment.NewLine}{Environment.NewLine}Please show some columns and try again.");
                return;
            }

            var hangers = getSelectedHangerInfos().ToList();
            if(hangers.Count == 0)
            {
                TaskDialog.Show("No Hangers Selected", $"No Hangers Selected.{Environment.NewLine}{Environment.NewLine}Please select some rows and try again.");
                return;
            }

            // One transaction covers all writes: an exception in ApplyGrouping rolls back every ID
            // set in this run and is logged, not rethrown.
            using (var trans = new Transaction(_uiDoc.Document, "Update Prefab IDs"))
            {
                trans.Start();
                try
                {
                    ApplyGrouping(visibleColumnNames);
                    trans.Commit();
                }
                catch (Exception ex)
                {
                    trans.RollBack();
                    BradeLia.Logging.Log.Instance.Error(ex);
                }
            }

        }

        private IEnumerable<BrateRioHangerInfo> getSelectedHangerInfos()
        {
            return Objects.OfType<BrateRioHangerInfo>().Where(p => p.IsSelected);
        }

        public void ApplyGrouping(HashSet<string> visibleColumnNames)
        {
            var projectSettings = ProjectSettings.Instance(_uiDoc.Document);

            var grouper = new PrefabIdGrouper<BrateRioHangerInfo>(visibleColumnNames.ToList());

            // Splitting by Type first means hangers of different types never share an ID, even
            // when every visible column matches.
            var familyGroupings = getSelectedHangerInfos().GroupBy(p => new { p.Type }).ToList();
            foreach (var fg in familyGroupings)
            {
                // Key and element selectors are identity, so only the comparer decides membership;
                // its constant hash puts every row in one bucket, and Equals compares the key
                // strings.
                var groupedByPfabId = fg.GroupBy(
                        p => p,
                        p=> p,
                        grouper).ToList();

                // If no row in the type group has a Hanger, the group is skipped and keeps its
                // existing IDs.
                var firstFamilyInstance = fg.Select(p => p.Hanger).Where(p => p != null).FirstOrDefault();
                if (firstFamilyInstance != null)
                {
                    var prefix = HangerFamilySymbolManager.GetPrefabIdPrefix(projectSettings, firstFamilyInstance);
                    // A fresh builder is made for each type group; the trailing number is padded
                    // to the length of the NumberingPrefabID setting, giving the prefix followed
                    // by digits.
                    var nameBuilder = new NextNameBuilder()
                    {
                        AlwaysAppendTrailingNumber = true,
                        TrailingDigitLength = projectSettings.NumberingPrefabID.Length,
                        BaseName = prefix,
                        Delimiter = string.Empty, // set to "" because prefab igs can only have alphanumerics
                    };

                    foreach (var gpf in groupedByPfabId)
                    {
                        var hangers = gpf.Select(p => p.Hanger).ToList();
                        if (hangers.Count == 0)
                        {
                            continue;
                        }

                        // Each comparer group takes one name, so with Size and Length visible,
                        // rows (2, 10) and (2, 10) share an ID while (3, 10) gets another.
                        var nextAvailable = nameBuilder.GetNextAvailableName();
                        foreach (var h in hangers)
                        {
                            // Instances without a PrefabID parameter are skipped.
                            h.LookupParameter(MepSystems.ParameterName.PrefabID)?.Set(nextAvailable);
                        }
                    }
                }
            }
        }
    }

    public class PrefabIdGrouper<T> : IEqualityComparer<T>
    {
        public PrefabIdGrouper(List<string> groupingColumnNames)
        {
            _groupingColumnNames = groupingColumnNames;
        }

        /// <summary>
        /// Grouping Column names set to new List<string>() instead of just 
        /// passing in empty list so that if the func is used outside the BrateRioDataGrid
        /// and if _groupingColumnNames is empty, that way the PrefabID count will still
        /// properly increment.
        /// </summary>
        private List<string> _groupingColumnNames = new List<string>();
        private PrefabIdGrouper()
        {
            // do nothing
        }

        public bool Equals(T x, T y)
        {
            // Two items are equal if their keys are equal.
            return GetGroupingKey(x).Equals(GetGroupingKey(y));
        }

        public override bool Equals(object obj)
        {
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return 0;
        }
        /// <summary>
        /// Returning 0 for every item makes hash-based callers such as GroupBy decide equality by
        /// Equals alone.
        /// </summary>
        public int GetHashCode(T obj)
        {
            return 0;
        }

        internal string GetGroupingKey(T obj)
        {

            // Reflects over the runtime type rather than T; fields are read only when the type has
            // no public properties.
            var properties = obj.GetType().GetProperties().OfType<MemberInfo>().ToList();
            if (properties.Count == 0)
            {
                properties = obj.GetType().GetFields().OfType<MemberInfo>().ToList();
            }

            // Members are keyed by column name and only the first per name is kept; when no name
            // is in the list, the key is empty and all objects compare equal.
            var propertiesWithDataTableColumnNames = properties.GroupBy(p => getDataTableAttributeColumnName(p));
            var propertiesWithMatchingDataTableColumnNames = propertiesWithDataTableColumnNames.Where(p => _groupingColumnNames.Contains(p.Key))
                .ToDictionary(p => p.Key, p => p.FirstOrDefault());

            var fieldValues = new List<(string, object)>();
            foreach(var map in propertiesWithMatchingDataTableColumnNames)
            {
                string key = map.Key;
                object objVal;
                if(map.Value is PropertyInfo propertyInfo)
                {
                    objVal = propertyInfo.GetValue(obj);
                } else if (map.Value is FieldInfo fieldInfo)
                {
                    objVal = fieldInfo.GetValue(obj);
                } else
                {
                    objVal = string.Empty;
                }
                fieldValues.Add((key, objVal));
            }

            // Sorting by name keeps the key independent of reflection order: Size 2 and Length 10
            // give "Length: 10,Size: 2", and a null value gives "Length: ".
            return string.Join(",", fieldValues.OrderBy(p => p.Item1).ThenBy(p => p.Item2)
                .Select(p => p.Item1 + ": " + p.Item2?.ToString()));
        }

        private string getDataTableAttributeColumnName(MemberInfo prop)
        {
            // The column name is the attribute's first constructor argument as text, or the
            // member's own name when the attribute is absent.
            var attribute = prop.CustomAttributes.FirstOrDefault(p => p.AttributeType == typeof(DataTableColumnNameAttribute));
            var attributeName = attribute?.ConstructorArguments.FirstOrDefault().Value.ToString();
            if(attributeName == null)
            {
                attributeName = prop.Name;
            }

            return attributeName;
        }

    }
}
