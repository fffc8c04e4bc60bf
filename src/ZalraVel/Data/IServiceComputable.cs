/*
 * Read-only inputs for a service computation: category name, element type and element data.
 */
using BradeLia.Common.Enumerations;
using BradeLia.Data;

namespace ZalraVel.Data
{
    public interface IServiceComputable
    {
        string CategoryName { get; }

        RevitElementType RevitElementType { get; }

        ItemDataSet ElementData { get; }
    }
}
