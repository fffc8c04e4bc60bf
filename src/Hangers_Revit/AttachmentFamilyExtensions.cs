using Autodesk.Revit.DB;

namespace Hangers_Revit
{
    internal static class AttachmentFamilyExtensions
    {
        /// <summary>
        /// An anchor (attachment) placed for a BIMPro hanger: an instance of the FabPro_Attachment
        /// generic model family.
        /// </summary>
        internal static bool IsBIMProAttachmentFamily(this FamilyInstance familyInstance)
        {
            return familyInstance?.Symbol?.FamilyName == "FabPro_Attachment";
        }
    }
}
