using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Serialization;
using Autodesk.Revit.DB;
using Dimensions;
using Dimensions.Common.Enumerations;
using Dimensions.Common.Interfaces;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Creation;

namespace Dimensions_Revit
{
    /// <summary> A dimension rule as the spool sheet settings keep it. </summary>
    public class DimensionRule_4_4_2_2 : IDimensionRule_4_4_2_2
    {
        public BradeLiaDimensions BradeLiaDimension { get; set; }
        public string DimensionType { get; set; }
        public bool IsEnabled { get; set; } = true;
    }

    /// <summary>
    /// The spool sheet's dimension rules; they are saved as DimensionRule_4_4_2_2 elements (an
    /// array, so that reading the file sets them).
    /// </summary>
    public class DimensionSettings_4_4_2_2 : IDimesnionSettings_4_4_2_2
    {
        [XmlIgnore]
        public ObservableCollection<IDimensionRule_4_4_2_2> DimensionRules { get; set; } = new ObservableCollection<IDimensionRule_4_4_2_2>();

        [XmlElement("DimensionRule")]
        public DimensionRule_4_4_2_2[] SavedDimensionRules
        {
            get => DimensionRules.Select(r => r as DimensionRule_4_4_2_2 ?? new DimensionRule_4_4_2_2 { BradeLiaDimension = r.BradeLiaDimension, DimensionType = r.DimensionType, IsEnabled = r.IsEnabled }).ToArray();
            set => DimensionRules = new ObservableCollection<IDimensionRule_4_4_2_2>(value ?? new DimensionRule_4_4_2_2[0]);
        }
    }

    /// <summary> The view a dimension set is drawn in. </summary>
    public class SketchableView_4_4_2_2
    {
        public SketchableView_4_4_2_2(View view)
        {
            View = view;
        }

        public View View { get; }
    }

    /// <summary> A model dimension type by name, with its text size and offset (feet) and line kind. </summary>
    public class BIMPro_DimensionType_4_4_2_2 : IMSUITE_DimensionType
    {
        public BIMPro_DimensionType_4_4_2_2(string typeName, Document doc)
        {
            TypeName = typeName;
            DimensionType = DimensionExtensions_4_4_2_2.GetFilteredDimensionTypes(doc).FirstOrDefault(t => t.Name == typeName);
            TextSize = DimensionType?.LookupParameter("Text Size")?.AsDouble() ?? 0;
            TextOffset = DimensionType?.LookupParameter("Text Offset")?.AsDouble() ?? 0;
        }

        public DimensionType DimensionType { get; }
        public string TypeName { get; }
        public double TextOffset { get; }
        public double TextSize { get; }
        public BRADELIA_DimensionLineType LineType => default(BRADELIA_DimensionLineType);
    }

    public static class DimensionExtensions_4_4_2_2
    {
        /// <summary> The model's linear and angular dimension types, by name. </summary>
        public static List<DimensionType> GetFilteredDimensionTypes(Document doc)
            => new FilteredElementCollector(doc).OfClass(typeof(DimensionType)).Cast<DimensionType>()
                .Where(t => AsBradeliaDimensionStyleType(t.StyleType) != BradeliaDimensionStyleType.None)
                .OrderBy(t => t.Name).ToList();

        public static BradeliaDimensionStyleType AsBradeliaDimensionStyleType(DimensionStyleType styleType)
        {
            switch (styleType)
            {
                case DimensionStyleType.Linear:
                case DimensionStyleType.LinearFixed: return BradeliaDimensionStyleType.Linear;
                case DimensionStyleType.Angular: return BradeliaDimensionStyleType.Angular;
                default: return BradeliaDimensionStyleType.None;
            }
        }

        /// <summary>
        /// The BIMProElements of the elements (a nested family instance taken as the one it sits in,
        /// unless includeSubComponents), each once and with its dimensionable references set.
        /// </summary>
        public static List<BIMProElement_Revit> GetDimensionableBIMProElements(this IEnumerable<Element> elements, BIMProElementPool pool, bool includeSubComponents, bool replaceExisting)
        {
            var bimProElements = elements.Select(e => Selections.GetBIMProElement(pool, e, includeSubComponents)).Where(e => e != null).Distinct().ToList();
            bimProElements.SetDimensionableReferences(pool, includeSubComponents, replaceExisting);
            return bimProElements;
        }

        /// <summary>
        /// Gives each element its dimensionable references (DimensionableReference_4_4_2_2.FromElement),
        /// with those of its nested family instances after them when includeSubComponents; an
        /// element that has references keeps them unless replaceExisting.
        /// </summary>
        public static void SetDimensionableReferences(this IEnumerable<BIMProElement_Revit> elements, BIMProElementPool pool, bool includeSubComponents, bool replaceExisting)
        {
            foreach (var element in elements.Where(e => e?.Element != null && e.Element.IsValidObject && (replaceExisting || e.DimensionableReferences.Count == 0)))
            {
                var references = DimensionableReference_4_4_2_2.FromElement(element);
                if (includeSubComponents && element.Element is FamilyInstance instance)
                    foreach (var sub in instance.GetSubComponentIds().Select(id => pool[id] as BIMProElement_Revit).Where(e => e != null))
                        references.AddRange(DimensionableReference_4_4_2_2.FromElement(sub).Select(r => { r.Element = element; return r; }));
                element.DimensionableReferences = references.Cast<BradeLia.Common.Interfaces.IDimensionableReference>().ToList();
            }
        }
    }
}
