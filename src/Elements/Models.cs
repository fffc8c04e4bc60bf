namespace Elements
{
    /// <summary> A point whose axes may each be unset. </summary>
    public class CoordinateModel : IGenericCoordinate
    {
        public double? X { get; set; }
        public double? Y { get; set; }
        public double? Z { get; set; }
    }

    /// <summary> What a piece of geometry stands for, e.g. a connector's coordinate. </summary>
    public class GeometryModel
    {
        public string CoordinateDescription { get; set; }
        public string Description { get; set; }
        public string GeometryType { get; set; }
    }

    /// <summary> One named dimension of a part and its value. </summary>
    public class DimensionModel
    {
        public string Name { get; set; }
        public double? Value { get; set; }
    }
}
