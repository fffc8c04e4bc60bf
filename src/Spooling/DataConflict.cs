/*
 * Holds one sync conflict: the FabPro drawing, the Revit drawings and element unique IDs involved,
 * and the conflict type.
 */
using System.Collections.Generic;

using BradeLia.Common.Enumerations;

namespace Spooling
{
    public class DataConflict
    {
        public List<string> RevitDrawings = new List<string>();
        public List<string> UniqueIDs = new List<string>();
        public string FabProDrawing { get; set; }
        public ConflictType ConflictType { get; set; }
    }
}
