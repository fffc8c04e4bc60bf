/*
 * Contract for objects that report a Revit command Result through GetResult.
 */
using Autodesk.Revit.UI;

namespace Revit_Core.Commands
{
    internal interface IGetsRevitResult
    {
        Result GetResult();
    }
}
