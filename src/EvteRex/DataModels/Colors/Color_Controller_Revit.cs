/*
 * Turns colour selections into graphic overrides in a Revit view, and offers two small dialogs for
 * editing one selection's colour and transparency. ApplyColor does the work. From the selections
 * marked IsSelected it picks one colour per element: a selection whose Identifier equals the
 * element's name comes first, otherwise the element's turn among the model's assemblies decides.
 * The same override is then written to the element and, for an assembly, to each of its members.
 * The dialog methods only return values and do not change the selection themselves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Revit_Core.Controllers;
using Form = System.Windows.Forms.Form;

namespace EvteRex.DataModels.Colors
{
    /// <summary>
    /// Colours elements in a view (the active one unless given). Each element, with an assembly's
    /// members, gets the selected colour whose Identifier is its name; otherwise the selected colours
    /// go round in the order of the model's assemblies, so each new spool takes the next colour.
    /// </summary>
    public class Color_Controller_Revit : IColorController
    {
        private readonly UIDocument _uiDoc;
        private readonly List<ElementId> _elementIds;
        private readonly View _view;

        /// <summary>
        /// view may be null, in which case the active view is read when ApplyColor runs, not here.
        /// </summary>
        public Color_Controller_Revit(UIDocument uiDoc, ColorCommand command, List<ColorSelection> colorSelections, List<ElementId> elementIds, View view = null)
        {
            _uiDoc = uiDoc;
            Command = command;
            ColorSelections = colorSelections;
            _elementIds = elementIds;
            _view = view;
        }

        public ColorCommand Command { get; }

        public List<ColorSelection> ColorSelections { get; set; }

        public System.Drawing.Color GetSelectedColor(ColorSelection colorSelection)
        {
            using (var dlg = new System.Windows.Forms.ColorDialog { Color = colorSelection.ColorValue, FullOpen = true })
            {
                // Cancelling or closing the dialog returns the selection's current colour, so the
                // result can be assigned whatever the user did.
                return dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK ? dlg.Color : colorSelection.ColorValue;
            }
        }

        /// <summary> Asks for a transparency from 0 to 100 percent, starting at the given one; kept when cancelled. </summary>
        public int GetTransparencyValue(int transparencyValue)
        {
            // The start value is clamped because NumericUpDown throws when Value lies outside
            // Minimum to Maximum. For example, 150 starts at 100 and -5 starts at 0.
            var number = new System.Windows.Forms.NumericUpDown { Minimum = 0, Maximum = 100, Value = Math.Max(0, Math.Min(100, transparencyValue)), Dock = System.Windows.Forms.DockStyle.Top };
            var ok = new System.Windows.Forms.Button { Text = "OK", DialogResult = System.Windows.Forms.DialogResult.OK, Dock = System.Windows.Forms.DockStyle.Bottom };
            using (var form = new Form { Text = "Transparency (%)", Width = 240, Height = 110, AcceptButton = ok, StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen })
            {
                form.Controls.Add(number);
                form.Controls.Add(ok);
                // Closing without OK returns the given value as it came in, so 150 comes back as
                // 150.
                return form.ShowDialog() == System.Windows.Forms.DialogResult.OK ? (int)number.Value : transparencyValue;
            }
        }

        public bool ApplyColor()
        {
            List<ColorSelection> selected = ColorSelections.Where(s => s.IsSelected).ToList();
            // With nothing selected or no elements, no override is written and false is returned.
            if (!selected.Any() || !_elementIds.Any()) return false;
            Document doc = _uiDoc.Document;
            View view = _view ?? doc.ActiveView;
            // Ordered by integer id so that each assembly's turn does not depend on the order the
            // collector returns.
            List<ElementId> assemblies = new FilteredElementCollector(doc).OfClass(typeof(AssemblyInstance)).ToElementIds().OrderBy(id => id.IntegerValue).ToList();
            for (int i = 0; i < _elementIds.Count; i++)
            {
                Element element = doc.GetElement(_elementIds[i]);
                // An id that no longer resolves is skipped but still uses up its position i.
                if (element == null) continue;
                int turn = assemblies.IndexOf(element.Id);
                // A name match wins. Otherwise an assembly uses its index among all assemblies and
                // any other element uses its position in the list, taken modulo the count. With 3
                // selected colours, the assembly at index 4 takes selected[1].
                ColorSelection colorSelection = selected.FirstOrDefault(s => s.Identifier == element.Name) ?? selected[(turn < 0 ? i : turn) % selected.Count];
                // Only red, green and blue are copied. The colour's alpha is dropped, and
                // transparency comes from the selection instead.
                var color = new Color(colorSelection.ColorValue.R, colorSelection.ColorValue.G, colorSelection.ColorValue.B);
                var overrides = new OverrideGraphicSettings().SetProjectionLineColor(color).SetSurfaceForegroundPatternColor(color).SetSurfaceTransparency(colorSelection.Transparency);
                // An assembly's members get the assembly's override as well, so the whole spool
                // shows one colour.
                IEnumerable<ElementId> ids = element is AssemblyInstance assembly ? assembly.GetMemberIds().Concat(new[] { element.Id }) : new[] { element.Id };
                // SetElementOverrides changes the document, so ApplyColor must run inside an open
                // transaction, which it does not start itself.
                foreach (ElementId id in ids) view.SetElementOverrides(id, overrides);
            }
            // True even when none of the ids resolved to an element.
            return true;
        }
    }
}
