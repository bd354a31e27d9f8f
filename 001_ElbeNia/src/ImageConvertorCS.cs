using System;
using System.Drawing;
using System.Drawing.Imaging;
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
            this.img = System.Drawing.Image.FromHbitmap(Hbitmap);
            this.img.Save(strFilename, System.Drawing.Imaging.ImageFormat.Wmf);
        }
    }
}
