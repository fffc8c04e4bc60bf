/*
 * Read-only inputs for a length computation: form type, element type, element data and a list of
 * DimensionModel values.
 */
using Elements;
using BradeLia.Common.Enumerations;
using BradeLia.Data;
using System.Collections.Generic;

namespace ZalraVel.Data
{
    internal interface ILengthComputable
    {
        FormType FormType { get; }

        RevitElementType RevitElementType { get; }

        ItemDataSet ElementData { get; }

        List<DimensionModel> DimensionModels { get; }
    }
}
