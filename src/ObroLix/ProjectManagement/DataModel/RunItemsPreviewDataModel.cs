/*
 * Builds the rows of the push preview from the FabPro items. The constructor drops null items,
 * forms the job name and checks every property. ApplyGrouping then keys each item by its values
 * for the chosen properties and turns each group into an ItemsPreviewRow. ApplyGrouping can be
 * called again with another property list; it replaces FabProObjects with a new collection rather
 * than editing it. valueOf builds the key from one property at a time, and the row copies its
 * first item's values, so both switches cover the same properties and must be kept in step.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Autodesk.Revit.DB;
using BradeLia.Controllers;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.ViewModels;
using ObroLix.HELPERS.UI.Views;

namespace ObroLix.ProjectManagement.DataModel
{
    /// <summary>
    /// The items about to be pushed, as rows of the preview: the items alike in the checked
    /// properties (all, at first) make one row with their count and total length and weight; an
    /// unchecked property is left blank.
    /// </summary>
    internal class RunItemsPreviewDataModel : IViewModel
    {
        /// <summary>
        /// The items with nulls removed; every grouping starts from this list, which nothing
        /// changes after the constructor.
        /// </summary>
        private readonly List<FabProObject> _fabProObjects;

        internal RunItemsPreviewDataModel(Document doc, IEnumerable<FabProObject> fabProObjects, string modelJobName, string modelJobNumber)
        {
            _fabProObjects = fabProObjects?.Where(x => x != null).ToList() ?? new List<FabProObject>();
            // With number "12" and name "Plant" the job name is "12 - Plant"; a null or empty
            // number leaves the name alone.
            JobName = string.IsNullOrEmpty(modelJobNumber) ? modelJobName : modelJobNumber + " - " + modelJobName;
            // One entry per property except None, each starting checked, so the first grouping
            // uses every property.
            GroupingItems = Enum.GetValues(typeof(FabProObjectProperty)).Cast<FabProObjectProperty>().Where(x => x != FabProObjectProperty.None)
                .Select(x => new MultiSelectComboboxEntry(x.ToString(), true)).ToList();
            // Passes every entry whatever its checked state; the names come from the enum's
            // ToString, so Enum.Parse maps them back.
            ApplyGrouping(doc, GroupingItems.Select(x => (FabProObjectProperty)Enum.Parse(typeof(FabProObjectProperty), x.Name)).ToList());
        }

        internal string JobName { get; }

        public List<MultiSelectComboboxEntry> GroupingItems { get; }

        public ObservableCollection<ItemsPreviewRow> FabProObjects { get => Get<ObservableCollection<ItemsPreviewRow>>(); private set => SetNotify(value); }

        /// <summary> Rows of the items grouped by properties, the largest groups first. </summary>
        internal void ApplyGrouping(Document doc, List<FabProObjectProperty> properties)
        {
            // A null list counts as no properties: every item then gets the empty key and all
            // items fall into one row, or none when there are no items.
            var grouped = properties ?? new List<FabProObjectProperty>();
            // Values are joined with the unit separator so that neighbouring values can't run
            // together into the same key, and string.Join writes null as empty, so null and empty
            // group alike. Grouping by Size only, items sized "4", "4" and "6" give two rows with
            // counts 2 and 1, the 2 first; equal counts keep the order in which their groups first
            // appear.
            FabProObjects = new ObservableCollection<ItemsPreviewRow>(_fabProObjects
                .GroupBy(x => string.Join("\u001f", grouped.Select(p => valueOf(x, p))))
                .Select(g => new ItemsPreviewRow(g.ToList(), grouped, JobName))
                .OrderByDescending(x => x.Count));
        }

        private string valueOf(FabProObject item, FabProObjectProperty property)
        {
            switch (property)
            {
                case FabProObjectProperty.Type: return item.ObjectType.GetDescription();
                // The same for every item, so grouping by it never splits a group.
                case FabProObjectProperty.JobName: return JobName;
                // Always null, so it never splits a group; the row's PackageName is null as well.
                case FabProObjectProperty.PackageName: return null;
                case FabProObjectProperty.SpoolName: return item.DrawingName;
                case FabProObjectProperty.Description: return item.Description;
                case FabProObjectProperty.MaterialName: return item.MaterialName;
                case FabProObjectProperty.Size: return item.Size;
                // Length and Weight enter the key as the text of their exact numbers, so grouping
                // by them separates items whose values differ at all, while the row still shows
                // sums.
                case FabProObjectProperty.Weight: return item.Weight?.ToString();
                case FabProObjectProperty.ServiceName: return item.ServiceName;
                case FabProObjectProperty.Insulation: return item.Insulation;
                case FabProObjectProperty.Length: return item.Length?.ToString();
                case FabProObjectProperty.EndPrep1: return item.EndPrep1;
                case FabProObjectProperty.EndPrep2: return item.EndPrep2;
                case FabProObjectProperty.EndPrep3: return item.EndPrep3;
                case FabProObjectProperty.EndPrep4: return item.EndPrep4;
                // Any other property, None included, adds an empty part to the key.
                default: return null;
            }
        }

        /// <summary> A row of the preview: the grouped properties' values, the count and the totals. </summary>
        internal class ItemsPreviewRow
        {
            internal ItemsPreviewRow(List<FabProObject> items, List<FabProObjectProperty> grouped, string jobName)
            {
                // GroupBy makes no empty group, so a row built by ApplyGrouping always has a first
                // item, and the grouped properties agree across the group, so its values stand for
                // all.
                FabProObject first = items[0];
                // A property not in the grouping gives null, shown blank, since the group's items
                // may differ in it.
                string shown(FabProObjectProperty property, string value) => grouped.Contains(property) ? value : null;
                Type = shown(FabProObjectProperty.Type, first.ObjectType.GetDescription());
                JobName = shown(FabProObjectProperty.JobName, jobName);
                SpoolName = shown(FabProObjectProperty.SpoolName, first.DrawingName);
                Description = shown(FabProObjectProperty.Description, first.Description);
                MaterialName = shown(FabProObjectProperty.MaterialName, first.MaterialName);
                Size = shown(FabProObjectProperty.Size, first.Size);
                ServiceName = shown(FabProObjectProperty.ServiceName, first.ServiceName);
                Insulation = shown(FabProObjectProperty.Insulation, first.Insulation);
                EndPrep1 = shown(FabProObjectProperty.EndPrep1, first.EndPrep1);
                EndPrep2 = shown(FabProObjectProperty.EndPrep2, first.EndPrep2);
                EndPrep3 = shown(FabProObjectProperty.EndPrep3, first.EndPrep3);
                EndPrep4 = shown(FabProObjectProperty.EndPrep4, first.EndPrep4);
                // Count, Length and Weight are filled whatever the grouping; a missing length or
                // weight adds 0.
                Count = items.Count;
                Length = items.Sum(x => x.Length ?? 0);
                Weight = items.Sum(x => x.Weight ?? 0);
            }

            public string Type { get; }
            public string JobName { get; }
            public string PackageName => null;
            public string SpoolName { get; }
            public string Description { get; }
            public string MaterialName { get; }
            public string Size { get; }
            public string ServiceName { get; }
            public string Insulation { get; }
            public string EndPrep1 { get; }
            public string EndPrep2 { get; }
            public string EndPrep3 { get; }
            public string EndPrep4 { get; }
            public int Count { get; }
            public double Length { get; }
            public double Weight { get; }
        }
    }
}
