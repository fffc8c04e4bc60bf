/*
 * Anything exposing its connectors as a read-only list of IConnector.
 */
using System.Collections.Generic;

namespace BradeLia.Elements
{
    public interface IConnectable
    {
        List<IConnector> Connectors { get; }
    }
}
