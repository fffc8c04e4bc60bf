/*
 * Selection filter that lets the user pick only seismic support elements: Generic Model family
 * instances whose family name is one of two fixed names. Picking sub-element references such as
 * faces or edges is always refused.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using System;
using System.Windows;
using Autodesk.Revit.UI;

namespace MelleVik.MepSystems
{
    public class SeismicSupportFilter : ISelectionFilter
    {
        /// <summary>
        /// new SeismicSupportFilter();
        /// </summary>
        public SeismicSupportFilter()
        {

        }

        public bool AllowElement(Element elem)
        {
            bool allowElem = false;

            if (elem == null)
                allowElem = false;
            else if (elem.Category != null
                && elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_GenericModel
                && elem is FamilyInstance)
            {
                FamilyInstance FI = elem as FamilyInstance;
                // Names are compared exactly and case-sensitively, so a renamed or differently
                // cased family is not selectable.
                if (FI.Symbol.Family.Name.Equals("BRATERIO Seismic Support") || FI.Symbol.Family.Name.Equals("Gripple Seismic Kit"))
                {
                    allowElem = true;
                }
            }
            return allowElem;
        }

        public bool AllowReference(Reference refer, XYZ pos)
        {
            return false;
        }
    }
}
