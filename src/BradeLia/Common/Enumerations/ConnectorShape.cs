namespace BradeLia.Common.Enumerations
{
    /// <summary>
    /// Invalid is -1, so Round takes 0 and is the default value.
    /// </summary>
    public enum ConnectorShape
    {
        ///<summary>
        ///Invalid Shape
        ///</summary>
        Invalid = -1,
        ///<summary>
        ///Round Connector
        ///</summary>
        Round,
        ///<summary>
        ///Rectangular Connector
        ///</summary>
        Rectangular,
        ///<summary>
        ///Oval Connector
        ///</summary>
        Oval
    }
}
