/*
 * Connector with an integer Id, Vector3 origin and direction, connection state with connected and
 * owner ids, and shape sizes as Length values.
 */
using BradeLia.Common.Enumerations;
using BradeLia.Maths.Units;
using System.Numerics;

namespace BradeLia.Elements
{
    public interface IConnector
    {
        int Id { get; }
        Vector3 Origin { get; }
        Vector3 Direction { get; }
        bool IsConnected { get; }
        string ConnectedId { get; }
        string OwnerId { get; }
        ConnectorShape ConnectorShape { get; }
        Length Height { get; }
        Length Width { get; }
        Length EffectiveDiameter { get; }
    }
}
