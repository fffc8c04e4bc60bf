using Autodesk.Revit.DB;
using MelleVik.MepSystems;
using System.Linq;

namespace MelleVik.Common
{
    /// <summary> Points of a placed hanger family. </summary>
    public static class GeomExtensions
    {
        /// <summary>
        /// Where the hanger meets the structure: the point of its first anchor subcomponent (tagged
        /// Anchor1 in HangerAssemblyID), or the hanger's own point when it has none.
        /// </summary>
        public static XYZ GetInvBootAnchorLocation(FamilyInstance hanger)
        {
            FamilyInstance anchor = hanger.GetSubComponentIds().Select(id => hanger.Document.GetElement(id)).OfType<FamilyInstance>()
                .FirstOrDefault(i => i.Location is LocationPoint && i.LookupParameter(ParameterName.HangerAssemblyID)?.AsString() == ParameterName.Anchor1);
            return ((anchor ?? hanger).Location as LocationPoint)?.Point ?? XYZ.Zero;
        }
    }
}
