// Stand-in for ImageProcessor.Imaging (ImageProcessor.dll): the resize settings that
// ImageFactory.Resize takes, as MelleVik's ImageHelper builds them.
using System.Drawing;

namespace ImageProcessor.Imaging
{
    /// <summary>How an image is fitted to the requested size.</summary>
    public enum ResizeMode
    {
        /// <summary>Scale to fit inside the size, keeping the aspect ratio, and pad the rest.</summary>
        Pad
    }

    /// <summary>Where the scaled image sits on the canvas.</summary>
    public enum AnchorPosition
    {
        Center
    }

    public class ResizeLayer
    {
        public ResizeLayer(Size size, ResizeMode resizeMode = ResizeMode.Pad, AnchorPosition anchorPosition = AnchorPosition.Center)
        {
            Size = size;
            ResizeMode = resizeMode;
            AnchorPosition = anchorPosition;
        }

        public Size Size { get; }

        public ResizeMode ResizeMode { get; }

        public AnchorPosition AnchorPosition { get; }
    }
}
