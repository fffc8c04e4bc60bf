/*
 * Builds a sorted list of field names for a WPF binding from the element held in the static
 * SelectedElement. For a fabrication part it lists the part's dimension names. If that gives
 * nothing, it falls back to the element's parameters whose data type is an angle, length, number,
 * or a duct, pipe, conduit or cable tray size. With no element selected, the bound value itself is
 * offered, so an existing choice stays visible.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using Autodesk.Revit.DB;
using System.Windows;

namespace ObroLix.BRATERIO.Revit.Views
{
    public class FieldParametersLookup : IValueConverter
    {
        /// <summary>
        /// Static and shared by all instances, so it must be set before the binding converts.
        /// </summary>
        public static Element SelectedElement { get; set; } = null;
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            List<string> items = new List<string>();
            items.Add(""); //always add a blank item
            if (SelectedElement != null)
            {
                if (SelectedElement is FabricationPart fp)
                {
                    var fdds = fp.GetDimensions();
                    foreach (FabricationDimensionDefinition fdd in fdds)
                    {
                        if (!items.Contains(fdd.Name))
                        {
                            items.Add(fdd.Name);
                        }
                    }
                }
                // A count below 2 means only the blank item is present, because the element is not
                // a fabrication part or its dimensions gave no names.
                if (items.Count < 2)//nothing returned for the obstruction so adding parameters
                {
                    foreach (Parameter param in SelectedElement.Parameters)
                    {
                        ForgeTypeId dataType = param.Definition.GetDataType();
                        if (dataType == SpecTypeId.Angle
                         || dataType == SpecTypeId.CableTraySize
                         || dataType == SpecTypeId.ConduitSize
                         || dataType == SpecTypeId.DuctSize
                         || dataType == SpecTypeId.Length
                         || dataType == SpecTypeId.Number
                         || dataType == SpecTypeId.PipeDimension
                         || dataType == SpecTypeId.PipeSize)
                        {
                            // Parameter names can repeat across an element's parameters, so each
                            // name is added once.
                            if (!items.Contains(param.Definition.Name))
                            {
                                items.Add(param.Definition.Name);
                            }
                        }
                    }
                }
            }
            else if (value != null)
            {
                items.Add(value.ToString());
            }
            // The blank entry sorts first, since an empty string orders before any other text.
            return items.OrderBy(x => x);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Passes the selected name back unchanged.
            return value;
        }
    }
}
