/*
 * Lists fixed view directions: Default (0), then six faces, then four isometric corners.
 */
using System.Runtime.CompilerServices;
using System.Security.Cryptography;

namespace ViewFrames
{
    public enum ViewOrientation
    {
        Default,
        Back,
        Bottom,
        Front,
        Left,
        Right,
        Top,
        IsoSW,
        IsoSE,
        IsoNE,
        IsoNW
    }
}
