/*
 * Exposes an element's form type, a settable connector data list and a center from GetCenter.
 */
using BradeLia.Common.Enumerations;
using BradeLia.Geometry;
using System.Collections.Generic;

namespace Elements
{
    public interface IHasCoordinates
    {
        FormType FormType { get; }
        List<ConnectorData> ConnectorDatas { get; set; }
        CoordinateModel GetCenter();
    }
}
