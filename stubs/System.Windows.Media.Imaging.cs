// Stand-in for System.Windows.Media.Imaging of Windows Phone 8, and its SaveJpeg extension: decodes and encodes
// with SkiaSharp.
using System.IO;
using SkiaSharp;

namespace System.Windows.Media.Imaging
{
    /// <summary>
    /// Only None is defined in this stub; the phone's enum also has DelayCreation, IgnoreImageCache
    /// and BackgroundCreation.
    /// </summary>
    public enum BitmapCreateOptions
    {
        None
    }

    public class BitmapSource
    {
        internal SKBitmap m_bitmap;

        public int PixelWidth
        {
            get { return m_bitmap.Width; }
        }

        public int PixelHeight
        {
            get { return m_bitmap.Height; }
        }

        public void SetSource(Stream streamSource)
        {
            m_bitmap = SKBitmap.Decode(streamSource);
        }
    }

    public class BitmapImage : BitmapSource
    {
        public BitmapCreateOptions CreateOptions { get; set; }
    }

    public class WriteableBitmap : BitmapSource
    {
        public WriteableBitmap(BitmapSource source)
        {
            m_bitmap = source.m_bitmap.Copy();
        }
    }

    public static class Extensions
    {
        public static void SaveJpeg(this WriteableBitmap bitmap, Stream targetStream, int targetWidth, int targetHeight, int orientation, int quality)
        {
            using (SKBitmap scaled = bitmap.m_bitmap.Resize(new SKImageInfo(targetWidth, targetHeight), new SKSamplingOptions(SKFilterMode.Linear)))
            {
                scaled.Encode(targetStream, SKEncodedImageFormat.Jpeg, quality);
            }
        }
    }
}
