// The example host: makes the e-shop photo set of the style named on the command line from its
// phcolr*.jpg pictures under PhotoProductSourcePath, records it, and prints the files produced.
using System;
using System.Configuration;
using System.Drawing;
using System.IO;
using DownLoadPhoto;

public static class Program
{
    public static int Main(string[] args)
    {
        if (args.Length != 1)
        {
            Console.Error.WriteLine("usage: mono Example.exe STYLE (11 characters)");
            return 2;
        }
        DownLoadImage.Instance.ReadFsByStyle(args[0], true);
        string folder = ConfigurationManager.AppSettings["PhotoProductPath"] + args[0];
        foreach (string file in Directory.GetFiles(folder))
            using (Image image = Image.FromFile(Path.GetFullPath(file)))
                Console.WriteLine("{0}  {1}x{2}", Path.GetFullPath(file), image.Width, image.Height);
        return 0;
    }
}
