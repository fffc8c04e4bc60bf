/*
 * Exposes connector data for objects that receive angular annotations.
 */
using BradeLia.Geometry;
using System.Collections.Generic;

namespace Dimensions.Common.Interfaces
{
    internal interface IAngularAnnotation_Object
    {
        IEnumerable<ConnectorData> ConnectorDatas { get; }
    }
}
