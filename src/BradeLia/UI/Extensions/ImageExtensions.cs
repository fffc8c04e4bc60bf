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

            // The decoded image is copied so the returned bitmap does not depend on the stream,
            // which is disposed when the using block ends.
            using (var stream = new MemoryStream(bytes))
            using (var decoded = new System.Drawing.Bitmap(stream))
            {
                bitmap = new System.Drawing.Bitmap(decoded);
            }

            return bitmap;
        }

        public static System.Drawing.Bitmap AsBitmap(this BitmapSource bitmapSource)
        {
            int width = bitmapSource.PixelWidth;
            int height = bitmapSource.PixelHeight;
            // The source is converted to 32 bpp BGRA, so each row is width * 4 bytes; for example
            // a 100 pixel wide source gives 100 * 4 = 400 bytes per row.
            var converted = new FormatConvertedBitmap(bitmapSource, System.Windows.Media.PixelFormats.Bgra32, null, 0);
            int stride = width * 4;
            // The unmanaged buffer only holds the pixels while they are copied into the returned bitmap.
            IntPtr ptr = System.Runtime.InteropServices.Marshal.AllocHGlobal(height * stride);
            try
            {
                converted.CopyPixels(new System.Windows.Int32Rect(0, 0, width, height), ptr, height * stride, stride);
                // The result is labelled non-premultiplied 32 bpp ARGB, matching the converted pixels.
                using (var view = new System.Drawing.Bitmap(width, height, stride, PixelFormat.Format32bppArgb, ptr))
                {
                    return new System.Drawing.Bitmap(view);
                }
            }
            finally
            {
                System.Runtime.InteropServices.Marshal.FreeHGlobal(ptr);
            }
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
