// A plain stand-in for DXPSideShow.exe, the program that hands the picture
// FXPresentation writes to a Windows SideShow device. There is no device here:
// given "start", it loads DXP_SIDESHOW_TMP/_out.bmp from its own folder and
// prints the picture's width and height.
using System;
using System.Drawing;
using System.IO;

namespace DXPSideShow
{
    class Program
    {
        static int Main(string[] args)
        {
            if (args.Length < 1 || args[0] != "start")
            {
                Console.Error.WriteLine("usage: DXPSideShow start");
                return 1;
            }
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DXP_SIDESHOW_TMP", "_out.bmp");
            if (!File.Exists(file))
            {
                Console.Error.WriteLine("'" + file + "' is not found.");
                return 1;
            }
            using (Bitmap bitmap = new Bitmap(file))
            {
                Console.WriteLine(bitmap.Width + "x" + bitmap.Height);
            }
            return 0;
        }
    }
}
