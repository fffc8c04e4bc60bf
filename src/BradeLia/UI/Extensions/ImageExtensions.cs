using BradeLia.Logging;
using System;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Media.Imaging;

namespace BradeLia.UI.Extensions
{
    static class ImageExtensions
    {
        public static BitmapImage AsBitmapImage(this Byte[] bytes)
        {
            // Decodes through System.Drawing first and re-encodes as PNG, so any format GDI+ reads
            // comes out as PNG for WPF.
            var bmp = AsBitmap(bytes);

            using (var memory = new MemoryStream())
            {
                bmp.Save(memory, ImageFormat.Png);
                memory.Position = 0;

                var bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                bitmapImage.StreamSource = memory;
                // OnLoad reads the whole stream during EndInit; without it the image would point
                // at a stream that is disposed when the using block ends.
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapImage.EndInit();
                // A frozen image can be passed to other threads and shared between controls.
                bitmapImage.Freeze();

                return bitmapImage;
            }
        }

        public static System.Drawing.Bitmap AsBitmap(this Byte[] bytes)
        {
            System.Drawing.Bitmap bitmap = null;

            // The stream is disposed while the bitmap still exists; GDI+ may need its source
            // stream for the bitmap's lifetime.
            using (var stream = new MemoryStream(bytes))
            {
                bitmap = new System.Drawing.Bitmap(stream);
            }

            return bitmap;
        }

        public static System.Drawing.Bitmap AsBitmap(this BitmapSource bitmapSource)
        {
            int width = bitmapSource.PixelWidth;
            int height = bitmapSource.PixelHeight;
            // Rounds bits per pixel up to whole bytes; for example a 100 pixel wide 32 bpp source
            // gives 100 * 4 = 400 bytes per row.
            int stride = width * ((bitmapSource.Format.BitsPerPixel + 7) / 8);
            // The unmanaged buffer backs the returned bitmap's pixels and is not freed here.
            IntPtr ptr = System.Runtime.InteropServices.Marshal.AllocHGlobal(height * stride);
            bitmapSource.CopyPixels(new System.Windows.Int32Rect(0, 0, width, height), ptr, height * stride, stride);
            // The result is always labelled premultiplied 32 bpp ARGB, whatever the source format.
            return new System.Drawing.Bitmap(width, height, stride, PixelFormat.Format32bppPArgb, ptr);
        }

        public static Byte[] AsBytes(this System.Drawing.Bitmap bitmap)
        {
            System.Drawing.ImageConverter converter = new System.Drawing.ImageConverter();
            return (Byte[])converter.ConvertTo(bitmap, typeof(Byte[]));
        }


        public static string AsBase64(this byte[] bytes)
        {
            return Convert.ToBase64String(bytes);
        }

        public static byte[] AsBytes(this string base64String)
        {
            // Input that is not valid Base64 is logged and yields an empty array rather than
            // throwing.
            var bytes = new byte[0];

            try
            {
                bytes = Convert.FromBase64String(base64String);
            }
            catch (FormatException ex)
            {
                Log.Instance.Error(ex);
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }

            return bytes;
        }
    }
}
