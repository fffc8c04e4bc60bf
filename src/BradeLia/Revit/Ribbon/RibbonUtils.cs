using System.Collections.Generic;
using System.Linq;
using Autodesk.Windows;

namespace BradeLia.Revit.Ribbon
{
    /// <summary>
    /// Finds the host ribbon's items (Autodesk.Windows) behind the buttons the add-in made. Revit
    /// gives an add-in button the id "CustomCtrl_%CustomCtrl_%{tab}%{panel}%{name}".
    /// </summary>
    public static class RibbonUtils
    {
        /// <summary>
        /// The item with the button id in a panel titled groupName; null when there is none.
        /// </summary>
        public static RibbonItem GetButton(string groupName, string buttonId)
        {
            return getItems(groupName).FirstOrDefault(x => x.Id != null && x.Id.EndsWith("%" + buttonId));
        }

        /// <summary>
        /// The button named buttonName in the split button named splitName of a panel titled groupName;
        /// null when there is none.
        /// </summary>
        public static RibbonItem GetSplitButton(string groupName, string splitName, string buttonName)
        {
            return getItems(groupName).OfType<RibbonSplitButton>()
                .Where(x => x.Text == splitName || (x.Id != null && x.Id.EndsWith("%" + splitName)))
                .SelectMany(x => x.Items)
                .FirstOrDefault(x => x.Text == buttonName);
        }

        private static IEnumerable<RibbonItem> getItems(string groupName)
        {
            return ComponentManager.Ribbon.Tabs
                .SelectMany(t => t.Panels)
                .Where(p => p.Source?.Title == groupName)
                .SelectMany(p => flatten(p.Source.Items));
        }

        /// <summary>
        /// The items with those inside rows (stacked buttons).
        /// </summary>
        private static IEnumerable<RibbonItem> flatten(IEnumerable<RibbonItem> items)
        {
            foreach (RibbonItem item in items)
            {
                yield return item;
                if (item is RibbonRowPanel row)
                    foreach (RibbonItem inner in flatten(row.Source.Items))
                        yield return inner;
            }
        }
    }
}
