// Stand-in for the maker's DradaLio WCF image service, which can't be had here: a ServiceHost with
// basicHttpBinding that serves the two operations DownLoadPhoto calls, doing the image work with
// System.Drawing. Run it with MONO_IOMAP=all so that \\photoserver.example\ paths map to the local
// /photoserver.example/ folder.
using System;
using System.Configuration;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Threading;

namespace DradaLioStandIn
{
    [DataContract(Name = "Process", Namespace = "http://schemas.datacontract.org/2004/07/DradaLioService")]
    public class Process
    {
    }

    [ServiceContract(Name = "IDradaLioService", Namespace = "http://tempuri.org/")]
    public interface IDradaLioService
    {
        [OperationContract(Action = "http://tempuri.org/IDradaLioService/PhotoAddWaterMarkII", ReplyAction = "http://tempuri.org/IDradaLioService/PhotoAddWaterMarkIIResponse")]
        Process PhotoAddWaterMarkII(string sourceFile, string targetFile, string waterMarkFile, string waterMarkFileII, int width, int height, int maxSize);

        [OperationContract(Action = "http://tempuri.org/IDradaLioService/cutwholeimagepoint2", ReplyAction = "http://tempuri.org/IDradaLioService/cutwholeimagepoint2Response")]
        string cutwholeimagepoint2(string filePath, int height, int width, int realLeftStart, int realTopStart, int changeWidth, int changeHeight, Guid guid, int fixpix);
    }

    public class DradaLioService : IDradaLioService
    {
        /// <summary>
        /// The source resized to width x height with each given watermark stretched over it, saved
        /// as JPEG at falling quality until the file is under maxSize KB (or quality reaches 50).
        /// </summary>
        public Process PhotoAddWaterMarkII(string sourceFile, string targetFile, string waterMarkFile, string waterMarkFileII, int width, int height, int maxSize)
        {
            using (Image source = Image.FromFile(Path.GetFullPath(sourceFile)))
            using (Bitmap result = new Bitmap(width, height))
            {
                using (Graphics g = Graphics.FromImage(result))
                {
                    g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    g.DrawImage(source, 0, 0, width, height);
                    foreach (string mark in new[] { waterMarkFile, waterMarkFileII })
                    {
                        if (string.IsNullOrEmpty(mark))
                            continue;
                        using (Image watermark = Image.FromFile(Path.GetFullPath(mark)))
                            g.DrawImage(watermark, 0, 0, width, height);
                    }
                }
                for (long quality = 95; ; quality -= 5)
                {
                    SaveJpeg(result, targetFile, quality);
                    if (new FileInfo(targetFile).Length < maxSize * 1024L || quality <= 50)
                        break;
                }
            }
            return new Process();
        }

        /// <summary>
        /// The region (realLeftStart, realTopStart, width, height) of filePath fitted into
        /// changeWidth x changeHeight on white, saved as {photostemp}\{guid}.jpg; returns that path.
        /// </summary>
        public string cutwholeimagepoint2(string filePath, int height, int width, int realLeftStart, int realTopStart, int changeWidth, int changeHeight, Guid guid, int fixpix)
        {
            string target = ConfigurationManager.AppSettings["photostemp"] + guid + ".jpg";
            using (Image source = Image.FromFile(Path.GetFullPath(filePath)))
            using (Bitmap result = new Bitmap(changeWidth, changeHeight))
            {
                double scale = Math.Min((double)changeWidth / width, (double)changeHeight / height);
                int w = (int)Math.Round(width * scale), h = (int)Math.Round(height * scale);
                using (Graphics g = Graphics.FromImage(result))
                {
                    g.Clear(Color.White);
                    g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    g.DrawImage(source, new Rectangle((changeWidth - w) / 2, (changeHeight - h) / 2, w, h), new Rectangle(realLeftStart, realTopStart, width, height), GraphicsUnit.Pixel);
                }
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(target)));
                SaveJpeg(result, target, 95);
            }
            return target;
        }

        private static void SaveJpeg(Image image, string path, long quality)
        {
            ImageCodecInfo jpeg = Array.Find(ImageCodecInfo.GetImageEncoders(), c => c.MimeType == "image/jpeg");
            EncoderParameters parameters = new EncoderParameters(1);
            parameters.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, quality);
            image.Save(Path.GetFullPath(path), jpeg, parameters);
        }
    }

    public static class Program
    {
        public static void Main()
        {
            Uri address = new Uri(ConfigurationManager.AppSettings["address"]);
            using (ServiceHost host = new ServiceHost(typeof(DradaLioService), address))
            {
                host.AddServiceEndpoint(typeof(IDradaLioService), new BasicHttpBinding(), "");
                host.Open();
                Console.WriteLine("DradaLio stand-in listening on {0}", address);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
