using System.Drawing;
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

                using (Bitmap read = new Bitmap(strFile))
                {
                    Assert.Equal(bmp.Size, read.Size);
                    for (int i = 0; i < colors.Length; i++)
                        Assert.Equal(colors[i].ToArgb(), read.GetPixel(i % 3, i / 3).ToArgb());
                }
            }
            File.Delete(strFile);
        }
    }
}
