/*
 * Connector kinds as bit values: single bits from 1 to 128 combine with | into composites, e.g.
 * Physical = End | Curve | Surface = 1 + 2 + 16 = 19; test membership with &.
 */
namespace BradeLia.Common.Enumerations
{
    public enum RevitConnectorType
    {
        Invalid              = 0,
        End                  = 1,
        Curve                = 2,
        Logical              = 4,
        Reference            = 8,
        Surface              = 16,
        EndSurface           = End | Surface, //17
        Physical             = End | Curve | Surface, //19
        NonEnd               = Curve | Logical | Reference | Surface, //30
        MasterSurface        = 32,
        Family               = EndSurface | MasterSurface, //49
        NodeReference        = 64,
        BlankEnd             = 128,
        AnyEnd               = End | BlankEnd, //129
        /// <summary>
        /// Sets the low 24 bits, covering every single bit above.
        /// </summary>
        AllModes             = 0x00FFFFFF
    }
}
