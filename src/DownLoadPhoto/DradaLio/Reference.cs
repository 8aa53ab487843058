namespace DownLoadPhoto.DradaLio {
    using System.Runtime.Serialization;
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.FlagsAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="PackageSize", Namespace="http://schemas.datacontract.org/2004/07/DradaLioService")]
    public enum PackageSize : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_0 = 0,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_1 = 1,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_2 = 2,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_3 = 3,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_4 = 4,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_5 = 5,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_6 = 6,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_7 = 7,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_8 = 8,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_0_0 = 9,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_0200_0200 = 10,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_0375_0375 = 11,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_0500_0500 = 12,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_1000_1000 = 13,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_0800_1200 = 14,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_0150_0205_B2C = 15,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_0400_0460_B2C = 16,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_0068_0068_B2C = 17,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_0800_0800_B2C = 18,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_0190_0237_PAIPAI = 19,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_0300_0375_PAIPAI = 20,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_0400_0500_PAIPAI = 21,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_0500_0500_PAIPAI = 22,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_1000_1000_PAIPAI = 23,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_0040_0050 = 24,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_0045_0056 = 25,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_0056_0070 = 26,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_0065_0081 = 27,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_0075_0093 = 28,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_0090_0112 = 29,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_0096_0120 = 30,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_0100_0125 = 31,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_0108_0135 = 32,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_0115_0144 = 33,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_0130_0162 = 34,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_0135_0168 = 35,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_0150_0188 = 36,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_0158_0197 = 37,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_0176_0220 = 38,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_0190_0237 = 39,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_0237_0291 = 40,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_0240_0300 = 41,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_0250_0313 = 42,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_0280_0351 = 43,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_0300_0375 = 44,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_0352_0440 = 45,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_0400_0500 = 46,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_0800_1000 = 47,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_0400_0500_B2C = 48,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_0158_0197_B2C = 49,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_0400_0530 = 50,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_0520_0520 = 51,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_0620_0620 = 52,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_0480_0480 = 53,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.FlagsAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="PhotoSize", Namespace="http://schemas.datacontract.org/2004/07/DradaLioService")]
    public enum PhotoSize : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_0_0 = 0,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_0200_0200 = 1,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_0250_0250 = 2,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_0375_0375 = 3,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_0500_0500 = 4,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_1000_1000 = 5,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_1500_1500 = 6,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_0520_0520 = 7,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_1200_0900 = 8,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_0624_0800 = 9,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_0040_0050 = 10,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_0045_0056 = 11,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_0056_0070 = 12,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_0065_0081 = 13,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_0075_0093 = 14,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_0090_0112 = 15,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_0096_0120 = 16,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_0100_0125 = 17,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_0108_0135 = 18,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_0115_0144 = 19,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_0130_0162 = 20,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_0135_0168 = 21,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_0150_0188 = 22,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_0158_0197 = 23,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_0176_0220 = 24,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_0190_0237 = 25,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_0237_0291 = 26,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_0240_0300 = 27,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_0250_0313 = 28,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_0280_0351 = 29,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_0300_0375 = 30,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_0352_0440 = 31,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_0400_0500 = 32,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_0800_1000 = 33,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_0400_0530 = 34,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_0150_0205_B2C = 35,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_0400_0500_B2C = 36,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_0158_0197_B2C = 37,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_0400_0460_B2C = 38,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_0068_0068_B2C = 39,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_0800_0800_B2C = 40,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_0190_0237_PAIPAI = 41,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_0300_0375_PAIPAI = 42,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_0400_0500_PAIPAI = 43,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_0500_0500_PAIPAI = 44,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_1000_1000_PAIPAI = 45,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_0620_0620 = 46,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_0480_0480 = 47,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_0800_0800 = 48,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_1242_1242 = 49,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_0563_0710 = 50,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_0750_0938 = 51,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_0762_1100 = 52,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Size_3000_3000 = 53,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="DradaLio.IDradaLioService")]
    public interface IDradaLioService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDradaLioService/GetData", ReplyAction="http://tempuri.org/IDradaLioService/GetDataResponse")]
        string GetData(int value);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDradaLioService/GetDataUsingDataContract", ReplyAction="http://tempuri.org/IDradaLioService/GetDataUsingDataContractResponse")]
        DownLoadPhoto.DradaLio.CompositeType GetDataUsingDataContract(DownLoadPhoto.DradaLio.CompositeType composite);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDradaLioService/ConverterPhotoSizeToFileSystem", ReplyAction="http://tempuri.org/IDradaLioService/ConverterPhotoSizeToFileSystemResponse")]
        DownLoadPhoto.DradaLio.Process[] ConverterPhotoSizeToFileSystem(byte[] photobytes, string styleID, string photoName, bool beginJob);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDradaLioService/CopyPhotoToFileSystem", ReplyAction="http://tempuri.org/IDradaLioService/CopyPhotoToFileSystemResponse")]
        DownLoadPhoto.DradaLio.Process[] CopyPhotoToFileSystem(byte[] imgBytes, string styleID, string photoName, bool autoJob, bool beginJob);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDradaLioService/DelOldPhotos", ReplyAction="http://tempuri.org/IDradaLioService/DelOldPhotosResponse")]
        DownLoadPhoto.DradaLio.Process DelOldPhotos(string marketID, string langID, string styleID, string colorID, int mode, int photomode);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDradaLioService/EditII", ReplyAction="http://tempuri.org/IDradaLioService/EditIIResponse")]
        void EditII(string sourceFile, string targetFile, int width, int height, bool backup, bool sharpen, string waterMarkFile);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDradaLioService/CutImagebyPix", ReplyAction="http://tempuri.org/IDradaLioService/CutImagebyPixResponse")]
        DownLoadPhoto.DradaLio.Process CutImagebyPix(string sourceFile, string targetFile, int targetWidth, int targetHeight, int type);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDradaLioService/MergePhoto", ReplyAction="http://tempuri.org/IDradaLioService/MergePhotoResponse")]
        DownLoadPhoto.DradaLio.Process MergePhoto(DradaLio.ImageMerge[] ims, int width, int height, string savePath, string saveName, int type);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDradaLioService/PhotoAddWatermark", ReplyAction="http://tempuri.org/IDradaLioService/PhotoAddWatermarkResponse")]
        DownLoadPhoto.DradaLio.Process PhotoAddWatermark(string styleID, string colorID, string imagePath, byte[] watermarkBytes, int type);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDradaLioService/ProcessPhotoSS", ReplyAction="http://tempuri.org/IDradaLioService/ProcessPhotoSSResponse")]
        byte[] ProcessPhotoSS(string styleID, string url, bool show);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDradaLioService/ConvertPackagePhotoToSmall", ReplyAction="http://tempuri.org/IDradaLioService/ConvertPackagePhotoToSmallResponse")]
        DownLoadPhoto.DradaLio.Process ConvertPackagePhotoToSmall(string sourceFileName, string targerFileName, int width, int height);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDradaLioService/CutPhotoBySize", ReplyAction="http://tempuri.org/IDradaLioService/CutPhotoBySizeResponse")]
        DownLoadPhoto.DradaLio.Process CutPhotoBySize(string site, string sourceFileName, string targetPath, string targetFileName, int width, int height, bool cutWidth, bool cutHeight, bool saveDB, bool delAll, bool halftrue);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDradaLioService/ConvertPackagePhotoCutSmall", ReplyAction="http://tempuri.org/IDradaLioService/ConvertPackagePhotoCutSmallResponse")]
        DownLoadPhoto.DradaLio.Process ConvertPackagePhotoCutSmall(string sourceFileName, string targerFileName, int cut);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDradaLioService/ConvertPackageSmallJob", ReplyAction="http://tempuri.org/IDradaLioService/ConvertPackageSmallJobResponse")]
        DownLoadPhoto.DradaLio.Process[] ConvertPackageSmallJob(string path);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDradaLioService/ConverterLiftPhotos", ReplyAction="http://tempuri.org/IDradaLioService/ConverterLiftPhotosResponse")]
        void ConverterLiftPhotos();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDradaLioService/CopyFileToLocal", ReplyAction="http://tempuri.org/IDradaLioService/CopyFileToLocalResponse")]
        DownLoadPhoto.DradaLio.Process CopyFileToLocal(byte[] photobytes, string path, string filename);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDradaLioService/ConverterPhotoSizeToFileSystemByUrl", ReplyAction="http://tempuri.org/IDradaLioService/ConverterPhotoSizeToFileSystemByUrlResponse")]
        DownLoadPhoto.DradaLio.Process ConverterPhotoSizeToFileSystemByUrl(string url, string styleID, string photoName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDradaLioService/ConverterPhotoSizeToFileSystemByString", ReplyAction="http://tempuri.org/IDradaLioService/ConverterPhotoSizeToFileSystemByStringResponse")]
        DownLoadPhoto.DradaLio.Process ConverterPhotoSizeToFileSystemByString(string imgStr, string styleID, string photoName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDradaLioService/GetPhotoSize", ReplyAction="http://tempuri.org/IDradaLioService/GetPhotoSizeResponse")]
        string GetPhotoSize(DownLoadPhoto.DradaLio.PhotoSize ps);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDradaLioService/GetPhotoSizeAll", ReplyAction="http://tempuri.org/IDradaLioService/GetPhotoSizeAllResponse")]
        DownLoadPhoto.DradaLio.PhotoSizeType[] GetPhotoSizeAll();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDradaLioService/repairImage", ReplyAction="http://tempuri.org/IDradaLioService/repairImageResponse")]
        DownLoadPhoto.DradaLio.Process repairImage(string filepath, string jobpath, int repairwidth, int repairheight, bool saveSource);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDradaLioService/GenMobilePosterPhoto", ReplyAction="http://tempuri.org/IDradaLioService/GenMobilePosterPhotoResponse")]
        DownLoadPhoto.DradaLio.Process[] GenMobilePosterPhoto(string jobPath, string targetPath);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDradaLioService/GetPhotoSizeByKey", ReplyAction="http://tempuri.org/IDradaLioService/GetPhotoSizeByKeyResponse")]
        DownLoadPhoto.DradaLio.PhotoSizeType[] GetPhotoSizeByKey(string photoKey);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDradaLioService/GenEshopPhotoNameType", ReplyAction="http://tempuri.org/IDradaLioService/GenEshopPhotoNameTypeResponse")]
        DownLoadPhoto.DradaLio.PhotoNameType GenEshopPhotoNameType(string fileName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDradaLioService/GenEshopPhotoByFile", ReplyAction="http://tempuri.org/IDradaLioService/GenEshopPhotoByFileResponse")]
        byte[] GenEshopPhotoByFile(byte[] imageBytes, string styleID, string photoName, DownLoadPhoto.DradaLio.PhotoSize pSize);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDradaLioService/ReadFsEshop", ReplyAction="http://tempuri.org/IDradaLioService/ReadFsEshopResponse")]
        DownLoadPhoto.DradaLio.Process ReadFsEshop(string EshopPackagePath, string PhotoProductPath, int beginDay, bool SaveDB, bool SaveSourcePhotoToDB);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDradaLioService/PhotoProcess", ReplyAction="http://tempuri.org/IDradaLioService/PhotoProcessResponse")]
        void PhotoProcess();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDradaLioService/GenPackagePhotoByFile", ReplyAction="http://tempuri.org/IDradaLioService/GenPackagePhotoByFileResponse")]
        byte[] GenPackagePhotoByFile(byte[] imageBytes, string packageGroupID, string packageID, string fileName, DownLoadPhoto.DradaLio.PackageSize packageSize, bool SaveDB, bool SaveSourcePhotoToDB);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDradaLioService/cuthalfimagetoTemp", ReplyAction="http://tempuri.org/IDradaLioService/cuthalfimagetoTempResponse")]
        string cuthalfimagetoTemp(string filePath, int actualWidth, int actualHeight, int realLeftStart, int realTopStart, int newwidth, int newheight, System.Guid guid);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDradaLioService/CutWholeAndHalfImage", ReplyAction="http://tempuri.org/IDradaLioService/CutWholeAndHalfImageResponse")]
        string[] CutWholeAndHalfImage(string filePath, int actualSize, int realTopStart, int changeWidth, int changeHeight, bool isuphalf, System.Guid guidall, System.Guid guidhalf);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDradaLioService/cuthalfimage", ReplyAction="http://tempuri.org/IDradaLioService/cuthalfimageResponse")]
        System.Drawing.Bitmap cuthalfimage(string filePath, int actualWidth, int actualHeight, int realLeftStart, int realTopStart, int newwidth, int newheight);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDradaLioService/cutwholeimage", ReplyAction="http://tempuri.org/IDradaLioService/cutwholeimageResponse")]
        string cutwholeimage(string filePath, int actualSize, int realTopStart, int changeWidth, int changeHeight, System.Guid guid);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDradaLioService/cutwholeimagepoint", ReplyAction="http://tempuri.org/IDradaLioService/cutwholeimagepointResponse")]
        string cutwholeimagepoint(string filePath, int height, int width, int realLeftStart, int realTopStart, int changeWidth, int changeHeight, System.Guid guid);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDradaLioService/cutwholeimagepoint2", ReplyAction="http://tempuri.org/IDradaLioService/cutwholeimagepoint2Response")]
        string cutwholeimagepoint2(string filePath, int height, int width, int realLeftStart, int realTopStart, int changeWidth, int changeHeight, System.Guid guid, int fixpix);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDradaLioService/cutwholeimageII", ReplyAction="http://tempuri.org/IDradaLioService/cutwholeimageIIResponse")]
        string cutwholeimageII(string filePath, int StartX, int StartY, int iWidth, int iHeight, int cutWidth, int cutHeight, System.Guid guid);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDradaLioService/PhotoEdit", ReplyAction="http://tempuri.org/IDradaLioService/PhotoEditResponse")]
        string PhotoEdit(string srcPath, string tagPath, int width, bool trueName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDradaLioService/GenViewID", ReplyAction="http://tempuri.org/IDradaLioService/GenViewIDResponse")]
        string GenViewID(string styleID, string url, string targetPath, DownLoadPhoto.DradaLio.PhotoSize pSize);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDradaLioService/PhotoAddWaterMarkII", ReplyAction="http://tempuri.org/IDradaLioService/PhotoAddWaterMarkIIResponse")]
        DownLoadPhoto.DradaLio.Process PhotoAddWaterMarkII(string sourceFile, string targetFile, string waterMarkFile, string waterMarkFileII, int width, int height, int maxSize);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDradaLioService/SaveImagePublic", ReplyAction="http://tempuri.org/IDradaLioService/SaveImagePublicResponse")]
        void SaveImagePublic(System.Drawing.Bitmap image, string path);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDradaLioService/SavePackageToPak", ReplyAction="http://tempuri.org/IDradaLioService/SavePackageToPakResponse")]
        DownLoadPhoto.DradaLio.Process SavePackageToPak(byte[] imgBytes, string packageGroupID, string packageID, string fileName, bool beginjob, bool saveDB, bool SaveSourcePhotoToDB);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDradaLioService/ConvertHtmlToImg", ReplyAction="http://tempuri.org/IDradaLioService/ConvertHtmlToImgResponse")]
        DownLoadPhoto.DradaLio.Process ConvertHtmlToImg(string ImageFileName, string targetpath, string fileName, string htmlStr, int width, int resetWidth);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDradaLioService/GaussianBlur", ReplyAction="http://tempuri.org/IDradaLioService/GaussianBlurResponse")]
        byte[] GaussianBlur(string imageFileName, int blurX, int blurY, int blurWidth, int blurHeight, string styleID, string fileName, bool isProcesPhoto, int radius);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDradaLioService/PhotoEditBySize", ReplyAction="http://tempuri.org/IDradaLioService/PhotoEditBySizeResponse")]
        void PhotoEditBySize(string srcPath, string tagPath, int width, int height);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDradaLioService/FormatPicFileSize", ReplyAction="http://tempuri.org/IDradaLioService/FormatPicFileSizeResponse")]
        bool FormatPicFileSize(string sourcefile, int height, int width, int maxsize);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDradaLioService/GenEshopPhotoBySize", ReplyAction="http://tempuri.org/IDradaLioService/GenEshopPhotoBySizeResponse")]
        DownLoadPhoto.DradaLio.Process[] GenEshopPhotoBySize(string sourcePath, string targetPath, string styleID, DownLoadPhoto.DradaLio.PhotoSize pSize, string servicename, string colorID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDradaLioService/ProcePPbyVip", ReplyAction="http://tempuri.org/IDradaLioService/ProcePPbyVipResponse")]
        DownLoadPhoto.DradaLio.Process ProcePPbyVip(string site, string styleID, string colorID, int type);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDradaLioService/CheckVipAll", ReplyAction="http://tempuri.org/IDradaLioService/CheckVipAllResponse")]
        bool CheckVipAll(string site, string path);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDradaLioService/GenHtml", ReplyAction="http://tempuri.org/IDradaLioService/GenHtmlResponse")]
        string GenHtml(string site, string styleID, string colorID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDradaLioService/AssignedPhotoTasks", ReplyAction="http://tempuri.org/IDradaLioService/AssignedPhotoTasksResponse")]
        void AssignedPhotoTasks(string jobpath);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDradaLioService/ThreadPhotoProcess", ReplyAction="http://tempuri.org/IDradaLioService/ThreadPhotoProcessResponse")]
        void ThreadPhotoProcess();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDradaLioService/ThreadPhotoProcessByService", ReplyAction="http://tempuri.org/IDradaLioService/ThreadPhotoProcessByServiceResponse")]
        void ThreadPhotoProcessByService(string servicepath);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDradaLioService/Thumbnail", ReplyAction="http://tempuri.org/IDradaLioService/ThumbnailResponse")]
        bool Thumbnail(string sFile, string dFile, int height, int width, int flag, bool isSetResolution, float dpix, float dpiy);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDradaLioService/ThumbnailNormal", ReplyAction="http://tempuri.org/IDradaLioService/ThumbnailNormalResponse")]
        bool ThumbnailNormal(string sFile, string dFile, int height, int width, string ImgThumbnailType, int quality);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDradaLioService/ConvertImage", ReplyAction="http://tempuri.org/IDradaLioService/ConvertImageResponse")]
        void ConvertImage(string frompic, string topic, int quality);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDradaLioService/OptimizerImage", ReplyAction="http://tempuri.org/IDradaLioService/OptimizerImageResponse")]
        void OptimizerImage(string picPath);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDradaLioService/EditWithWaterMarkFile", ReplyAction="http://tempuri.org/IDradaLioService/EditWithWaterMarkFileResponse")]
        void EditWithWaterMarkFile(string srcPath, string tagPath, int width, int height, bool backup, bool sharpen, string waterMarkFile);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDradaLioService/EditWithEditMode", ReplyAction="http://tempuri.org/IDradaLioService/EditWithEditModeResponse")]
        void EditWithEditMode(string srcPath, string tagPath, int width, int height, bool backup, bool sharpen, string modetype);
    }
}

namespace DownLoadPhoto.DradaLio {
    
    
    [System.Runtime.Serialization.DataContractAttribute(Name="Process", Namespace="http://schemas.datacontract.org/2004/07/DradaLioService")]
    public partial class Process {
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Name="CompositeType", Namespace="http://schemas.datacontract.org/2004/07/DradaLioService")]
    public partial class CompositeType {
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Name="ImageMerge", Namespace="http://schemas.datacontract.org/2004/07/DradaLioService")]
    public partial class ImageMerge {
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Name="PhotoSizeType", Namespace="http://schemas.datacontract.org/2004/07/DradaLioService")]
    public partial class PhotoSizeType {
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Name="PhotoNameType", Namespace="http://schemas.datacontract.org/2004/07/DradaLioService")]
    public partial class PhotoNameType {
    }
    
    /// <summary>
    /// Client of the DradaLio image service; its endpoint comes from the host's App.config
    /// (contract "DradaLio.IDradaLioService").
    /// </summary>
    public partial class DradaLioServiceClient : System.ServiceModel.ClientBase<DownLoadPhoto.DradaLio.IDradaLioService> {
        
        public DradaLioServiceClient() {
        }
        
        public DownLoadPhoto.DradaLio.Process PhotoAddWaterMarkII(string sourceFile, string targetFile, string waterMarkFile, string waterMarkFileII, int width, int height, int maxSize) {
            return base.Channel.PhotoAddWaterMarkII(sourceFile, targetFile, waterMarkFile, waterMarkFileII, width, height, maxSize);
        }
        
        public string cutwholeimagepoint2(string filePath, int height, int width, int realLeftStart, int realTopStart, int changeWidth, int changeHeight, System.Guid guid, int fixpix) {
            return base.Channel.cutwholeimagepoint2(filePath, height, width, realLeftStart, realTopStart, changeWidth, changeHeight, guid, fixpix);
        }
    }
}
