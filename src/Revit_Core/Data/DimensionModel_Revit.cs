using System;
using Autodesk.Revit.DB;
using BradeLia.Logging;
using Elements;

namespace Revit_Core.Data
{
    /// <summary> One dimension of a fabrication part, by its name, with its value in internal units. </summary>
    public class DimensionModel_Revit : DimensionModel
    {
        /// <summary> The part's value of dimension; null (logged) when the part can't give it. </summary>
        public static DimensionModel_Revit Create(FabricationPart part, FabricationDimensionDefinition dimension)
        {
            try
            {
                return new DimensionModel_Revit { Name = dimension.Name, Value = part.GetDimensionValue(dimension) };
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
                return null;
            }
        }
    }
}
