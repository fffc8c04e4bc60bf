/*
 * Content kind labels for view cells: None (0) first, then six kinds in alphabetical order.
 */
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using Autodesk.Revit.DB;

namespace ViewFrames_Revit.Views
{
    public enum ViewCellContentsType
    {
        None,
        Dimension,
        Geometry,
        IndependentTag,
        TagHeadLocation,
        Text,
        TextNote
    }
}
