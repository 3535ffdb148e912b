/*
 * Console entry point that loads the one image file named on the command line and passes it to
 * Vision3D_2DAlgo.AlgoRun with freshly initialised ref outputs. It then prints the returned flag,
 * the two status strings and the six point arrays. It exits with 2 on a wrong argument count, 1
 * when the file cannot be opened as an image, and 0 otherwise.
 */
using System;
using System.Drawing;
using SyriNex;

// Runs the 2D inspection (AlgoRun) on an image file and prints what it returns.
class Program
{
    static int Main(string[] args)
    {
        if (args.Length != 1)
        {
            Console.WriteLine("usage: SyriNex.Example IMAGE_FILE");
            return 2;
        }
        Bitmap image;
        try
        {
            // Only file and format errors are caught here, and they map to exit code 1; any other
            // exception thrown while loading escapes Main.
            image = new Bitmap(args[0]);
        }
        catch (Exception e) when (e is ArgumentException || e is System.IO.IOException || e is OutOfMemoryException)
        {
            Console.WriteLine("cannot read image file " + args[0] + ": " + e.Message);
            return 1;
        }
        bool nofindproduct = false, product2DIsOK = false;
        string NGMsg = "", errStr = "";
        int[] LX = null, LY = null, RX = null, RY = null, MX = null, MY = null;
        // The ref arguments go in as false, empty strings and null arrays, and the lines below
        // print whatever AlgoRun leaves in them.
        bool ok = Vision3D_2DAlgo.AlgoRun(image, ref nofindproduct, ref product2DIsOK, ref NGMsg,
            ref LX, ref LY, ref RX, ref RY, ref MX, ref MY, ref errStr);
        Console.WriteLine("AlgoRun: " + ok);
        Console.WriteLine("nofindproduct: " + nofindproduct);
        Console.WriteLine("product2DIsOK: " + product2DIsOK);
        Console.WriteLine("NGMsg: " + NGMsg);
        Console.WriteLine("errStr: " + errStr);
        Console.WriteLine("LXPoint: " + string.Join(", ", LX));
        Console.WriteLine("LYPoint: " + string.Join(", ", LY));
        Console.WriteLine("MXPoint: " + string.Join(", ", MX));
        Console.WriteLine("MYPoint: " + string.Join(", ", MY));
        Console.WriteLine("RXPoint: " + string.Join(", ", RX));
        Console.WriteLine("RYPoint: " + string.Join(", ", RY));
        // A false result from AlgoRun still ends with exit code 0; it shows only in the printed
        // lines.
        return 0;
    }
}
