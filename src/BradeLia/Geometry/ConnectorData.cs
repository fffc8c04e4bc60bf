using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using BradeLia.Common.Enumerations;
using BradeLia.Data;
using Creation;
using Elements;
using Newtonsoft.Json;

namespace BradeLia.Geometry
{
    /// <summary> Where an end of a part is measured: its end, its centre (a branch on a side), or its face (flanges). </summary>
    public enum EndTypeIds
    {
        End = 0,
        Center = 1,
        Face = 2
    }

    /// <summary>
    /// A connector of a part, copied out of the model: its sizes (decimal feet), place, shape and
    /// kind, and the connector it is joined to. The host's form (ConnectorData_Revit) fills it
    /// from a live connector; stored data fills it through the value constructor.
    /// </summary>
    public abstract class ConnectorData
    {
        private readonly IObjectPool<ITraversable> _pool;
        private readonly ITraversable _owner;
        private ConnectorData _connectedConnector;
        private bool _connectedConnectorRead;

        protected ConnectorData()
        {
        }

        private protected ConnectorData(IObjectPool<ITraversable> pool, ITraversable owner)
        {
            _pool = pool;
            _owner = owner;
        }

        protected ConnectorData(int id, string uniqueId, List<double> sizes, double x, double y, double z, string name, string shape, string domain, bool isPrimary, RevitConnectorType revitConnectorType)
        {
            Id = id;
            OwnerUniqueId = uniqueId;
            Sizes = sizes ?? new List<double>();
            SizesDisplay = Sizes.Count == 0 ? null : string.Join(" x ", Sizes);
            X = x;
            Y = y;
            Z = z;
            Coordinate = "(" + x + "," + y + "," + z + ")";
            Name = name;
            Shape = shape;
            Domain = domain;
            IsPrimary = isPrimary;
            RevitConnectorType = revitConnectorType;
            if (Sizes.Count == 1)
                Diameter = Sizes[0];
            else if (Sizes.Count > 1)
            {
                Width = Sizes[0];
                Length = Sizes[1];
            }
            setArea();
        }

        public int Id { get; set; }
        public string Name { get; set; }
        public string Group { get; set; }
        public string Shape { get; set; }
        public string Domain { get; set; }
        public string Coordinate { get; set; }
        public double? X { get; set; }
        public double? Y { get; set; }
        public double? Z { get; set; }
        public double? Direction_X { get; set; }
        public double? Direction_Y { get; set; }
        public double? Direction_Z { get; set; }

        [JsonIgnore]
        public Vector3 VectorCoordinate => new Vector3((float)(X ?? 0), (float)(Y ?? 0), (float)(Z ?? 0));

        [JsonIgnore]
        public Vector3 VectorDirection
        {
            get => new Vector3((float)(Direction_X ?? 0), (float)(Direction_Y ?? 0), (float)(Direction_Z ?? 0));
            set { Direction_X = value.X; Direction_Y = value.Y; Direction_Z = value.Z; }
        }

        /// <summary> Round connectors: the diameter (decimal feet). </summary>
        public double? Diameter { get; set; }
        /// <summary> Rectangular and oval connectors: the width (decimal feet). </summary>
        public double? Width { get; set; }
        /// <summary> Rectangular and oval connectors: the height (decimal feet). </summary>
        public double? Length { get; set; }
        /// <summary> The opening's area (square feet); 0 when its size is unknown. </summary>
        public double Area { get; set; }
        public List<double> Sizes { get; set; } = new List<double>();
        public string SizesDisplay { get; set; }
        public bool IsPrimary { get; set; }
        public bool IsConnector { get; set; }
        public RevitConnectorType RevitConnectorType { get; set; }
        public EndTypeIds EndTypeId { get; set; }
        public GeometryModel GeometryModel { get; set; }
        public string OwnerUniqueId { get; set; }
        public string ConnectedConnectorOwnerId { get; set; }

        /// <summary> The connector this one is joined to, read the first time it is asked for; null when none. </summary>
        [JsonIgnore]
        public ConnectorData ConnectedConnector
        {
            get
            {
                if (!_connectedConnectorRead && _pool != null)
                {
                    _connectedConnectorRead = true;
                    _connectedConnector = getConnectedConnector(_pool, _owner);
                }
                return _connectedConnector;
            }
        }

        private protected abstract ConnectorData getConnectedConnector(IObjectPool<ITraversable> pool, ITraversable owner);

        /// <summary> Sets Name from the host's connector and element. </summary>
        public virtual void setName(object connector, object element)
        {
        }

        /// <summary> The area of the opening from the diameter, or from width and height (an oval as an ellipse). </summary>
        protected void setArea()
        {
            if (Diameter.HasValue)
                Area = Math.PI * Diameter.Value * Diameter.Value / 4;
            else if (Width.HasValue && Length.HasValue)
                Area = string.Equals(Shape, "Oval", StringComparison.OrdinalIgnoreCase) ? Math.PI * Width.Value * Length.Value / 4 : Width.Value * Length.Value;
            else
                Area = 0;
        }
    }
}
