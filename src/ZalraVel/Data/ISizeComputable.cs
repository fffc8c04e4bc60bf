/*
 * Read-only inputs for a size computation: category name, form type, MEP type, Revit element type,
 * element data and a list of connector data.
 */
using BradeLia.Common.Enumerations;
using BradeLia.Data;
using BradeLia.Geometry;
using System.Collections.Generic;

namespace ZalraVel.Data
{
    public interface ISizeComputable
    {
        string CategoryName { get; }
        FormType FormType { get; }

        MepType MepType { get; }

        RevitElementType RevitElementType { get; }

        ItemDataSet ElementData { get; }

        List<ConnectorData> ConnectorDatas { get; }
    }
}
