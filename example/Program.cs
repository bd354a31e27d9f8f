/*
 * Drives the two COM components from the command line. "wmf IMAGE OUT.wmf" passes an image's
 * bitmap handle to ElbeNia.ImageConvertor and reports the file it wrote. "ribbon LICENCE MACRO..."
 * initialises AdvanceRibbon10 before any ribbon exists, then publishes a four-tab ribbon holding
 * one button per macro, raises ItemInitialized and prints each button's enabled state. Any other
 * arguments print usage and return 2.
 */
using System;
using System.Drawing;
using System.IO;

using Autodesk.AutoCAD.Ribbon;
using Autodesk.Windows;

namespace Example
{
    /// <summary>
    /// Plays the COM caller of both parts:
    ///   wmf IMAGE OUT.wmf        hands an image's HBITMAP to ElbeNia.ImageConvertor
    ///   ribbon LICENCE MACRO...  does AutoCAD's part for AdvanceRibbon10
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length == 3 && args[0] == "wmf")
                return Wmf(args[1], args[2]);
            if (args.Length >= 2 && args[0] == "ribbon")
                return Ribbon(args[1], args);

            Console.Error.WriteLine("usage: Example.exe wmf IMAGE OUT.wmf | Example.exe ribbon LICENCE MACRO...");
            return 2;
        }

        private static int Wmf(string strImage, string strOut)
        {
            Bitmap bmp;
            try
            {
                bmp = new Bitmap(strImage);
            }
            catch (Exception e) when (e is ArgumentException || e is IOException)
            {
                Console.Error.WriteLine("Cannot read image " + strImage + ": " + e.Message);
                return 1;
            }

            // The handle is the caller's; it is freed with this process.
            IntPtr hBitmap = bmp.GetHbitmap();
            ElbeNia.IImageConvertor convertor = new ElbeNia.ImageConvertor();
            convertor.CreateWMFFromHBitmap(strOut, hBitmap);

            Console.WriteLine("Wrote " + strOut + ": " + new FileInfo(strOut).Length + " bytes, " + bmp.Width + "x" + bmp.Height);
            return 0;
        }

        private static int Ribbon(string strLicence, string[] args)
        {
            // AutoCAD loads the plug-in at start-up, before the ribbon exists.
            AdvanceRibbon10.IAdvanceRibbon plugin = new AdvanceRibbon10.AdvanceRibbon10();
            // ComponentManager.Ribbon is still null here, so the buttons built below are filtered
            // only when ItemInitialized is raised after the ribbon is published.
            plugin.InitializeAdvanceRibbon(24, strLicence);

            RibbonControl ribbon = new RibbonControl();
            foreach (string strTitle in new[] { "Home", "AC: Model", "AC: Draft", "AC: Documents" })
                ribbon.Tabs.Add(new RibbonTab { Title = strTitle });

            RibbonPanel panel = new RibbonPanel();
            ribbon.Tabs[1].Panels.Add(panel);
            for (int i = 2; i < args.Length; i++)
                panel.Source.Items.Add(new RibbonCommandButton { Macro = args[i].Replace("^C", "\u0003") });

            ComponentManager.Ribbon = ribbon;
            // The ribbon must be set before raising, because a raise with no ribbon filters
            // nothing.
            ComponentManager.RaiseItemInitialized();

            for (int i = 2; i < args.Length; i++)
                Console.WriteLine(args[i] + "\t" + (((RibbonButton)panel.Source.Items[i - 2]).IsEnabled ? "enabled" : "disabled"));
            Console.WriteLine("nr_ribbons_advance: " + plugin.nr_ribbons_advance());
            return 0;
        }
    }
}
