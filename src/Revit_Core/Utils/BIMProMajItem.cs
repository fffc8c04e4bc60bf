using System;
using Autodesk.Revit.DB;

namespace Revit_Core.Utils
{
    /// <summary> An item of a fabrication job (MAJ) file brought into the model, and the model element that stands for it. </summary>
    internal class BIMProMajItem
    {
        public Element MissingItemInstance { get; set; }
        public string AcadHandle { get; set; }
        public string Name { get; set; }
        public string SpoolName { get; set; }
        public string ServiceName { get; set; }
        public int ServiceId { get; set; }
        public string SourceName { get; set; }
        public Guid UniqueIdGuid { get; set; }
        public int CID { get; set; }
        public string CenterDisplay { get; set; }
        public string Material { get; set; }
        public double Weight { get; set; }
    }
}
