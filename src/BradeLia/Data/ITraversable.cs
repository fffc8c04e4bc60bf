/*
 * Item with string ids, a category name, a read-only FormType and a settable list of ConnectorData
 * describing its connectors.
 */
using BradeLia.Common.Enumerations;
using BradeLia.Geometry;
using System.Collections.Generic;

namespace BradeLia.Data
{
    public interface ITraversable
    {
        string Id { get; set; }
        string UniqueId { get; set; }
        string AssemblyInstanceId { get; set; }
        string CategoryName { get; set; }
        FormType FormType { get;}
        List<ConnectorData> ConnectorDatas { get; set; }
    }
}
