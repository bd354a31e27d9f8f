using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;


namespace ElbeNia
{
    /// <summary>
    /// COM clients bind to this GUID, so changing it breaks existing callers.
    /// </summary>
    [Guid("4A5E75E5-428C-4806-83ED-89DC27871203")]
    public interface IImageConvertor
    {
        void CreateWMFFromHBitmap(string strFilename, IntPtr Hbitmap);
    }

    [Guid("EC145A32-471C-432f-99DF-4E9D2EEC71EB")]
    public class ImageConvertor : IImageConvertor
    {
        private System.Drawing.Image img;

        //Constructor
        public ImageConvertor()
        {
        }

        public void CreateWMFFromHBitmap(string strFilename, IntPtr Hbitmap)
        {
            // FromHbitmap copies the pixels, so the caller still owns Hbitmap and must delete it.
            using (this.img = System.Drawing.Image.FromHbitmap(Hbitmap))
            using (MemoryStream bmp = new MemoryStream())
            using (BinaryWriter wmf = new BinaryWriter(File.Create(strFilename)))
            {
                // GDI+ has no WMF encoder, so the metafile is written here: a placeable WMF whose META_STRETCHDIB
                // record draws the bitmap as a DIB, which is the BMP encoding less its 14-byte file header.
                this.img.Save(bmp, System.Drawing.Imaging.ImageFormat.Bmp);
                byte[] dib = bmp.ToArray();
                short w = (short)this.img.Width, h = (short)this.img.Height;
                // META_STRETCHDIB in words: size, function, raster operation, usage, 8 coordinates, and the DIB.
                int nStretchDibWords = 14 + (dib.Length - 14) / 2;
                // Placeable header: key, handle, bounds (0, 0, w, h), 96 units an inch, reserved, checksum of the words before it.
                wmf.Write(0x9AC6CDD7); wmf.Write((short)0); wmf.Write(0); wmf.Write(w); wmf.Write(h); wmf.Write((short)96); wmf.Write(0); wmf.Write((short)(0x9AC6 ^ 0xCDD7 ^ w ^ h ^ 96));
                // Metafile header: type 1, 9 words, version 3, size and largest record in words, no objects.
                wmf.Write((short)1); wmf.Write((short)9); wmf.Write((short)0x300); wmf.Write(9 + 5 + nStretchDibWords + 3); wmf.Write((short)0); wmf.Write(nStretchDibWords); wmf.Write((short)0);
                // META_SETWINDOWEXT (h, w), META_STRETCHDIB (SRCCOPY, DIB_RGB_COLORS, source and destination h, w, 0, 0), META_EOF.
                wmf.Write(5); wmf.Write((short)0x020C); wmf.Write(h); wmf.Write(w);
                wmf.Write(nStretchDibWords); wmf.Write((short)0x0F43); wmf.Write(0x00CC0020); wmf.Write((short)0);
                foreach (short v in new short[] { h, w, 0, 0, h, w, 0, 0 })
                    wmf.Write(v);
                wmf.Write(dib, 14, dib.Length - 14);
                wmf.Write(3); wmf.Write((short)0);
            }
        }
    }
}
