/*
 * Read-only inputs: category name, form type, Revit element type and element data.
 */
using BradeLia.Common.Enumerations;
using BradeLia.Data;

namespace ZalraVel.Data
{
    internal interface IDescriptionComputable
    {
        string CategoryName { get; }
        FormType FormType { get; }
        RevitElementType RevitElementType { get; }
        ItemDataSet ElementData { get; }
    }
}
