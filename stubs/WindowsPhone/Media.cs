// Stand-in for the Windows Phone 8 runtime (System.Windows.Media, its imaging, Microsoft.Phone's
// PictureDecoder and XNA's MediaLibrary): not the phone's code, only what zMWebBrowser8 calls.
// JPEG goes through the NuGet packages StbImageWriteSharp and StbImageSharp; there is no renderer.
using System;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Phone;
using StbImageSharp;
using StbImageWriteSharp;

namespace System.Windows.Media
{
    public struct Color
    {
        public byte A { get; set; }

        public byte R { get; set; }

        public byte G { get; set; }

        public byte B { get; set; }

        public static Color FromArgb(byte a, byte r, byte g, byte b)
        {
            return new Color { A = a, R = r, G = g, B = b };
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "#{0:X2}{1:X2}{2:X2}{3:X2}", A, R, G, B);
        }
    }

    public static class Colors
    {
        public static Color Black
        {
            get { return Color.FromArgb(0xFF, 0x00, 0x00, 0x00); }
        }

        public static Color Red
        {
            get { return Color.FromArgb(0xFF, 0xFF, 0x00, 0x00); }
        }
    }

    public class Brush : DependencyObject
    {
    }

    public class SolidColorBrush : Brush
    {
        public SolidColorBrush(Color color)
        {
            Color = color;
        }

        public Color Color { get; set; }
    }

    public class Transform : DependencyObject
    {
    }

    public class ImageSource : DependencyObject
    {
    }
}

namespace System.Windows.Media.Imaging
{
    public class BitmapSource : ImageSource
    {
        public int PixelWidth { get; protected set; }

        public int PixelHeight { get; protected set; }
    }

    public class WriteableBitmap : BitmapSource
    {
        public WriteableBitmap(int pixelWidth, int pixelHeight)
        {
            PixelWidth = pixelWidth;
            PixelHeight = pixelHeight;
            Pixels = new int[pixelWidth * pixelHeight];
        }

        /// <summary>
        /// The pixels as premultiplied ARGB, one int a pixel, row by row.
        /// </summary>
        public int[] Pixels { get; private set; }

        /// <summary>
        /// No renderer here: the element is painted blank (opaque white).
        /// </summary>
        public void Render(UIElement element, Transform transform)
        {
            Array.Fill(Pixels, unchecked((int)0xFFFFFFFF));
        }

        /// <summary>
        /// Empty here, as nothing is drawn; on the phone it asks for the bitmap to be redrawn on
        /// screen.
        /// </summary>
        public void Invalidate()
        {
        }
    }

    public static class Extensions
    {
        public static void SaveJpeg(this WriteableBitmap bitmap, Stream targetStream, int targetWidth, int targetHeight, int orientation, int quality)
        {
            var rgba = new byte[bitmap.Pixels.Length * 4];
            for (int i = 0; i < bitmap.Pixels.Length; i++)
            {
                int argb = bitmap.Pixels[i];
                rgba[i * 4] = (byte)(argb >> 16);
                rgba[i * 4 + 1] = (byte)(argb >> 8);
                rgba[i * 4 + 2] = (byte)argb;
                rgba[i * 4 + 3] = (byte)(argb >> 24);
            }
            // targetWidth, targetHeight and orientation are ignored, so the JPEG keeps the
            // bitmap's own size, whereas the phone's SaveJpeg scales the image to the target size.
            new ImageWriter().WriteJpg(rgba, bitmap.PixelWidth, bitmap.PixelHeight, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, targetStream, quality);
        }
    }
}

namespace Microsoft.Phone
{
    public static class PictureDecoder
    {
        public static WriteableBitmap DecodeJpeg(Stream source)
        {
            ImageResult image = ImageResult.FromStream(source, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            var bitmap = new WriteableBitmap(image.Width, image.Height);
            for (int i = 0; i < bitmap.Pixels.Length; i++)
            {
                bitmap.Pixels[i] = image.Data[i * 4 + 3] << 24 | image.Data[i * 4] << 16 | image.Data[i * 4 + 1] << 8 | image.Data[i * 4 + 2];
            }
            return bitmap;
        }
    }
}

namespace Microsoft.Xna.Framework.Media
{
    public class MediaLibrary
    {
        /// <summary>
        /// The phone's Saved Pictures album: a folder in the phone's local data.
        /// </summary>
        internal static string SavedPicturesFolder
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Saved Pictures"); }
        }

        /// <summary>
        /// Returns nothing and only writes a file here, where XNA's SavePicture adds the picture to
        /// the media library and returns it as a Picture.
        /// </summary>
        public void SavePicture(string name, Stream source)
        {
            Directory.CreateDirectory(SavedPicturesFolder);
            using (FileStream file = File.Create(Path.Combine(SavedPicturesFolder, name)))
            {
                source.CopyTo(file);
            }
            PhoneScreen.Notices.Add("saved picture: " + Path.Combine("Saved Pictures", name));
        }
    }
}
