using System.Collections.Generic;
using BradeLia.Common.Enumerations;
using BradeLia.Data;
using BradeLia.Geometry;

namespace Elements
{
    /// <summary>
    /// A model element as the add-in sees it, whatever program holds it: what it is (form and
    /// MEP type), its connectors and where it is. The Revit form (BIMProElement_Revit) fills it
    /// from the element.
    /// </summary>
    public abstract class BIMProElement : ITraversable, IHasCoordinates
    {
        public string Id { get; set; }

        public string UniqueId { get; set; }

        public string AssemblyInstanceId { get; set; }

        public string CategoryName { get; set; }

        public FormType FormType { get; set; }

        public MepType MepType { get; set; }

        public List<ConnectorData> ConnectorDatas { get; set; } = new List<ConnectorData>();

        public abstract CoordinateModel GetCenter();

        public bool IsStraight => FormType.IsStraight();

        public bool IsTeeOrWye => FormType.IsTeeOrWye();

        public bool IsOLetOrTap => FormType.IsOLet() || FormType.IsTap() || FormType.IsAngledTap() || FormType.GetFormTypeGroup() == FormTypeGroup.OLetOrTap;

        public bool IsHanger => FormType.GetFormTypeGroup() == FormTypeGroup.Hanger;

        public bool IsIgnorable => FormType.GetFormTypeGroup() == FormTypeGroup.Ignorable;

        /// <summary>
        /// The kind of run a part of formType in the category categoryName (a BuiltInCategory name,
        /// e.g. OST_PipeFitting) belongs to: hangers by their form type, the rest by category.
        /// </summary>
        public static MepType GetMepType(FormType formType, string categoryName)
        {
            if (formType.GetFormTypeGroup() == FormTypeGroup.Hanger || formType.GetFormTypeGroup() == FormTypeGroup.Support)
                return MepType.Hanger;
            string category = (categoryName ?? string.Empty).ToLowerInvariant();
            if (category.Contains("hanger"))
                return MepType.Hanger;
            if (category.Contains("pipe") || category.Contains("sprinkler") || category.Contains("plumbing"))
                return MepType.Pipe;
            if (category.Contains("duct") || category.Contains("airterminal") || category.Contains("mechanicalequipment"))
                return MepType.Duct;
            if (category.Contains("conduit"))
                return MepType.Conduit;
            if (category.Contains("cabletray"))
                return MepType.CableTray;
            if (category.Contains("genericmodel"))
                return MepType.MissingItem;
            return MepType.None;
        }
    }
}
