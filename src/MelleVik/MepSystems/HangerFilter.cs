/*
 * Accepts only Generic Model family instances whose family name appears in one of two fixed name
 * lists. A multi-hanger list of eight names and a single-hanger list of one name are each switched
 * on by a constructor flag. With both flags false, nothing passes.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using System;

namespace MelleVik.MepSystems
{
    public class HangerFilter : ISelectionFilter
    {
        /// <summary>
        /// Both flags default to true, so a filter built with no arguments accepts either list.
        /// </summary>
        public HangerFilter(bool isAllowMultipleHanger = true, bool isAllowSingleHanger = true)
        {
            this.isAllowMultipleHanger = isAllowMultipleHanger;
            this.isAllowSingleHanger = isAllowSingleHanger;
        }

        public bool AllowElement(Element elem)
        {
            bool result = false;
            // The category is tested for null first, because elements without a category would
            // otherwise throw on Category.Id.
            if (null == elem)
                result = false;
            else if (null != elem.Category && (int)BuiltInCategory.OST_GenericModel == elem.Category.Id.IntegerValue && elem is FamilyInstance)
            {
                // The cast cannot fail here because the condition above already required a
                // FamilyInstance.
                FamilyInstance familyInstance = elem as FamilyInstance;

                // String.Equals(string) compares ordinally and case-sensitively, so a family name
                // that differs only in case or spacing is rejected.
                if (isAllowMultipleHanger && (familyInstance.Symbol.Family.Name.Equals("BRATERIO RT-01") ||
                    familyInstance.Symbol.Family.Name.Equals("BRATERIO RT-02") ||
                    familyInstance.Symbol.Family.Name.Equals("BRATERIO RT-03") ||
                    familyInstance.Symbol.Family.Name.Equals("BRATERIO RT-04") ||
                    familyInstance.Symbol.Family.Name.Equals("BRATERIO RT-05") ||
                    familyInstance.Symbol.Family.Name.Equals("BRATERIO DVS") ||
                    familyInstance.Symbol.Family.Name.Equals("BRATERIO DST") ||
                    familyInstance.Symbol.Family.Name.Equals("BRATERIO SST")))
                    result = true;
                else if (isAllowSingleHanger && familyInstance.Symbol.Family.Name.Equals("BRATERIO SVS"))
                    result = true;
            }
            return result;
        }

        /// <summary>
        /// Only whole elements are selectable. Every reference is refused.
        /// </summary>
        public bool AllowReference(Reference refer, XYZ pos)
        {
            return false;
        }

        private bool isAllowMultipleHanger;
        private bool isAllowSingleHanger;
    }
}
