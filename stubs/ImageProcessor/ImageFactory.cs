// Stand-in for ImageProcessor (ImageProcessor.dll): ImageFactory with Load, Crop, Resize (pad mode),
// BackgroundColor and Save, the members MelleVik's ImageHelper calls, written over System.Drawing.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using ImageProcessor.Imaging;

namespace ImageProcessor
{
    /// <summary>Holds one image in memory and applies each step to it in turn.</summary>
    public class ImageFactory : IDisposable
    {
        private Bitmap _image;

        /// <param name="preserveExifData">Whether the image's metadata is kept; nothing here reads it.</param>
        public ImageFactory(bool preserveExifData = false)
        {
            PreserveExifData = preserveExifData;
        }

        public bool PreserveExifData { get; }

        /// <summary>The current image, or null before Load.</summary>
        public Image Image => _image;

        /// <summary>Reads the file into memory; the file is not held open, so Save may overwrite it.</summary>
        public ImageFactory Load(string imagePath)
        {
            using (var stream = new MemoryStream(File.ReadAllBytes(imagePath)))
            using (var loaded = Image.FromStream(stream))
            {
                Replace(new Bitmap(loaded));
            }
            return this;
        }

        /// <summary>Keeps the part of the image inside the rectangle (clipped to the image).</summary>
        public ImageFactory Crop(Rectangle rectangle)
        {
            var area = Rectangle.Intersect(rectangle, new Rectangle(0, 0, _image.Width, _image.Height));
            if (area.Width > 0 && area.Height > 0)
            {
                Replace(_image.Clone(area, PixelFormat.Format32bppArgb));
            }
            return this;
        }

        /// <summary>
        /// Pad mode: scales the image to fit inside the layer's size keeping its aspect ratio,
        /// places it at the anchor, and leaves the rest of the canvas transparent.
        /// </summary>
        public ImageFactory Resize(ResizeLayer resizeLayer)
        {
            var size = resizeLayer.Size;
            int width = size.Width > 0 ? size.Width : _image.Width;
            int height = size.Height > 0 ? size.Height : _image.Height;
            double scale = Math.Min((double)width / _image.Width, (double)height / _image.Height);
            int drawWidth = Math.Max(1, (int)Math.Round(_image.Width * scale));
            int drawHeight = Math.Max(1, (int)Math.Round(_image.Height * scale));

            var canvas = new Bitmap(width, height, PixelFormat.Format32bppArgb);
            using (var graphics = Graphics.FromImage(canvas))
            {
                graphics.Clear(Color.Transparent);
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graphics.DrawImage(_image, (width - drawWidth) / 2, (height - drawHeight) / 2, drawWidth, drawHeight);
            }
            Replace(canvas);
            return this;
        }

        /// <summary>Lays the image over a canvas of the colour, so transparent parts take that colour.</summary>
        public ImageFactory BackgroundColor(Color color)
        {
            var canvas = new Bitmap(_image.Width, _image.Height, PixelFormat.Format32bppArgb);
            using (var graphics = Graphics.FromImage(canvas))
            {
                graphics.Clear(color);
                graphics.DrawImage(_image, 0, 0, _image.Width, _image.Height);
            }
            Replace(canvas);
            return this;
        }

        /// <summary>Writes the image in the format its extension names (PNG when unknown).</summary>
        public ImageFactory Save(string filePath)
        {
            _image.Save(filePath, FormatOf(filePath));
            return this;
        }

        public void Dispose()
        {
            _image?.Dispose();
            _image = null;
        }

        private static ImageFormat FormatOf(string filePath)
        {
            switch (Path.GetExtension(filePath).ToLowerInvariant())
            {
                case ".jpg":
                case ".jpeg": return ImageFormat.Jpeg;
                case ".bmp": return ImageFormat.Bmp;
                case ".gif": return ImageFormat.Gif;
                case ".tif":
                case ".tiff": return ImageFormat.Tiff;
                default: return ImageFormat.Png;
            }
        }

        private void Replace(Bitmap image)
        {
            _image?.Dispose();
            _image = image;
        }
    }
}
