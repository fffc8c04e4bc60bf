/*
 * Describes a shared parameter: its name, its group name, its Revit BuiltInParameterGroup, and
 * whether it is an instance parameter.
 */
using Autodesk.Revit.DB;

namespace BradeLia.Revit.SharedParameters
{
    internal interface ISharedParameterDefinition
    {
        string ParameterName { get; }
        string ParameterGroup { get; }
        bool IsInstance { get; }
        BuiltInParameterGroup RevitParameterGroup { get; }
    }
}
