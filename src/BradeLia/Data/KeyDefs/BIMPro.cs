/*
 * Named KeyDefinition constants for the properties the add-in reads and writes on elements,
 * grouped by where the value lives: the add-in's shared parameters, one HangerWorks Pro shared
 * parameter, Revit built-in parameters and fabrication part class properties. Each constant is
 * built once by a static field initializer, and its Key is what ItemDataSet.GetProperty and
 * PropertyDirector match on. Shared-parameter GUIDs are derived from the parameter name, so one
 * name gives one GUID and one key.
 */
namespace BradeLia.Data.KeyDefs
{
    /// <summary>
    /// The BIMPro shared parameters the add-in keeps on elements (tag numbers, descriptions, point
    /// and spool data), found by GUID; each is named "FP ..." in the model.
    /// </summary>
    public static class BIMPro
    {
        /// <summary>
        /// Passes the name as both the shown and the model parameter name and derives the GUID from
        /// it with SharedParameterGuid; since that GUID is not empty, Key becomes "Parameter:" plus
        /// the GUID, so changing even the spelling or case of a name gives a different GUID and no
        /// longer finds parameters already in a model.
        /// </summary>
        private static KeyDefinition fp(string parameterName)
            => new KeyDefinition(parameterName, PropertySource.BIMProSharedParameter, KeyDefinition.SharedParameterGuid(parameterName));

        public static readonly KeyDefinition FpArea = fp("FP Area");
        public static readonly KeyDefinition FpAttachmentDescription = fp("FP Attachment Description");
        public static readonly KeyDefinition FpAttachmentDiameter = fp("FP Attachment Diameter");
        public static readonly KeyDefinition FpAttachmentId = fp("FP Attachment ID");
        public static readonly KeyDefinition FpCreatedOn = fp("FP Created On");
        public static readonly KeyDefinition FpDescription = fp("FP Description");
        public static readonly KeyDefinition FpDisplayBom = fp("FP Display BOM");
        public static readonly KeyDefinition FpDisplayCutsheet = fp("FP Display Cutsheet");
        public static readonly KeyDefinition FpDisplayHangerBom = fp("FP Display Hanger BOM");
        public static readonly KeyDefinition FpDisplayJoint = fp("FP Display Joint");
        public static readonly KeyDefinition FpElementPackageId = fp("FP Element Package ID");
        public static readonly KeyDefinition FpElementPackageName = fp("FP Element Package Name");
        public static readonly KeyDefinition FpEndPrep1 = fp("FP End Prep 1");
        public static readonly KeyDefinition FpEndPrep2 = fp("FP End Prep 2");
        public static readonly KeyDefinition FpHangerName = fp("FP Hanger Name");
        public static readonly KeyDefinition FpJobId = fp("FP Job ID");
        public static readonly KeyDefinition FpJointDescription = fp("FP Joint Description");
        public static readonly KeyDefinition FpJointMaterialName = fp("FP Joint Material Name");
        public static readonly KeyDefinition FpJointSize = fp("FP Joint Size");
        public static readonly KeyDefinition FpJointTag = fp("FP Joint Tag");
        public static readonly KeyDefinition FpMaterialName = fp("FP Material Name");
        public static readonly KeyDefinition FpOwnerId = fp("FP Owner ID");
        public static readonly KeyDefinition FpPointDescription = fp("FP Point Description");
        public static readonly KeyDefinition FpPointId = fp("FP Point ID");
        public static readonly KeyDefinition FpPointName = fp("FP Point Name");
        public static readonly KeyDefinition FpPointType = fp("FP Point Type");
        public static readonly KeyDefinition FpPrintSetting = fp("FP Print Setting");
        public static readonly KeyDefinition FpSize = fp("FP Size");
        public static readonly KeyDefinition FpSpoolOutOfDate = fp("FP Spool Out Of Date");
        public static readonly KeyDefinition FpSpoolSettingsPath = fp("FP Spool Settings Path");
        public static readonly KeyDefinition FpSpoolUniqueId = fp("FP Spool Unique ID");
        public static readonly KeyDefinition FpStatus = fp("FP Status");
        public static readonly KeyDefinition FpTagNumber = fp("FP Tag Number");
        /// <summary>
        /// Built the same way as the FP entries although its name has no FP prefix; its key is
        /// likewise the GUID of this exact text.
        /// </summary>
        public static readonly KeyDefinition m_bom_group = fp("m_bom_group");
    }

    /// <summary> The HangerWorks Pro shared parameters. </summary>
    public static class HangerWorksPro
    {
        /// <summary>
        /// Built directly rather than through fp so it carries HangerWorksSharedParameter as its
        /// source; the GUID is derived from the second copy of the name, so the key follows that
        /// string.
        /// </summary>
        public static readonly KeyDefinition HangerName
            = new KeyDefinition("HWP Hanger Name", PropertySource.HangerWorksSharedParameter, KeyDefinition.SharedParameterGuid("HWP Hanger Name"));
    }

    /// <summary> Revit's own parameters, found by their BuiltInParameter. </summary>
    public static class BuiltInRevit
    {
        /// <summary>
        /// These have an empty GUID, so Key falls back to "Parameter:" plus the name, e.g.
        /// "Parameter:Type"; the BuiltInParameter text is not part of the key.
        /// </summary>
        public static readonly KeyDefinition Type = new KeyDefinition("Type", PropertySource.RevitBuiltInParameter, builtInParameter: "ELEM_TYPE_PARAM");
        public static readonly KeyDefinition Family = new KeyDefinition("Family", PropertySource.RevitBuiltInParameter, builtInParameter: "ELEM_FAMILY_PARAM");
        public static readonly KeyDefinition Comments = new KeyDefinition("Comments", PropertySource.RevitBuiltInParameter, builtInParameter: "ALL_MODEL_INSTANCE_COMMENTS");
        public static readonly KeyDefinition ScheduleLevel = new KeyDefinition("Schedule Level", PropertySource.RevitBuiltInParameter, builtInParameter: "INSTANCE_SCHEDULE_ONLY_LEVEL_PARAM");
    }

    /// <summary> Properties of the model elements' classes. </summary>
    public static class Class
    {
        /// <summary> Properties of fabrication parts. </summary>
        public static class FabPart
        {
            /// <summary>
            /// Class properties key on the property name alone with no GUID, e.g. "Class:Weight",
            /// so a lookup finds only a definition whose key is that same string.
            /// </summary>
            private static KeyDefinition fabPart(string propertyName) => new KeyDefinition(propertyName, PropertySource.ClassProperty);

            public static readonly KeyDefinition ItemCustomId = fabPart("ItemCustomId");
            public static readonly KeyDefinition MaterialThickness = fabPart("MaterialThickness");
            public static readonly KeyDefinition PartStatus = fabPart("PartStatus");
            public static readonly KeyDefinition ProductInstallType = fabPart("ProductInstallType");
            public static readonly KeyDefinition ValidationStatus = fabPart("ValidationStatus");
            public static readonly KeyDefinition Vendor = fabPart("Vendor");
            public static readonly KeyDefinition VendorCode = fabPart("VendorCode");
            /// <summary>
            /// Its key is "Class:Weight", not "Parameter:Weight", so it never matches a parameter
            /// that is also named Weight.
            /// </summary>
            public static readonly KeyDefinition Weight = fabPart("Weight");
        }
    }
}
