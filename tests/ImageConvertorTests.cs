/*
 * Converts a 3x2 bitmap of six known colours to a temporary WMF, checks its format and size
 * through GDI+, then compares raw bytes near the end of the file with each colour.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

using Xunit;

namespace Tests
{
    public class ImageConvertorTests
    {
        [Fact]
        public void CreateWMFFromHBitmap_WritesTheBitmapsPixels()
        {
            string strFile = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".wmf");
            using (Bitmap bmp = new Bitmap(3, 2))
            {
                Color[] colors = { Color.Red, Color.Lime, Color.Blue, Color.White, Color.Black, Color.FromArgb(255, 10, 200, 30) };
                for (int i = 0; i < colors.Length; i++)
                    bmp.SetPixel(i % 3, i / 3, colors[i]);

                ElbeNia.IImageConvertor convertor = new ElbeNia.ImageConvertor();
                convertor.CreateWMFFromHBitmap(strFile, bmp.GetHbitmap());

                using (Image read = Image.FromFile(strFile))
                {
                    Assert.Equal(ImageFormat.Wmf, read.RawFormat);
                    Assert.Equal(bmp.Size, read.Size);
                }
                // The META_STRETCHDIB record's DIB ends before the 6-byte META_EOF: 32 bits a pixel, bottom row first.
                byte[] wmf = File.ReadAllBytes(strFile);
                for (int i = 0; i < colors.Length; i++)
                    Assert.Equal(colors[i].ToArgb() & 0xFFFFFF, BitConverter.ToInt32(wmf, wmf.Length - 6 - (i / 3 + 1) * 12 + i % 3 * 4) & 0xFFFFFF);
            }
            // The file is deleted only after the Image that read it has been disposed.
            File.Delete(strFile);
        }
    }
}
