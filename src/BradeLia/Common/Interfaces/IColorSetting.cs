/*
 * Colour as R, G, B integers, with flags for lines and surfaces and a surface transparency
 * percentage.
 */
namespace BradeLia.Common.Interfaces
{
    public interface IColorSetting
    {
        int R { get; set; }
        int G { get; set; }
        int B { get; set; }

        bool ColorLines { get; set; }
        bool ColorSurfaces { get; set; }
        int SurfaceTransparencyPercent { get; set; }
    }
}
