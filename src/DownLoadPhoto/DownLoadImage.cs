/*
 * Turns product photos, held as database blobs or dropped into per-style source folders, into the
 * many resized and optionally watermarked JPEG files kept in per-style target folders, logging
 * each step through stored procedures. Entry points such as ReadFs, ReadFsByJob, ReadFsEshop,
 * ReadFsByStyle and ReadPosterInFS first fill the shared _StyleList with folder names, then call
 * GenEshopPhoto, GenPackagePhoto or GenPosterPhoto, which read a snapshot of that list, and clear
 * it afterwards. The list must be filled before a generator runs and cleared after it, or styles
 * carry over into the next pass. MyControll and FolderControll are per-day caches that skip blobs
 * or folders already handled with the same timestamp. The channel methods build one sized output
 * per call and shrink it toward a byte limit by re-encoding at falling quality. The private
 * procedure helpers open a new connection from eshopConn on every call, while DBClient calls pick
 * eshopConn or loadConn.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Tiger.Common;
using Tiger.EShop.Controller;
using System.Data;
using System.Configuration;
using System.Data.SqlClient;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Security.Cryptography;

namespace DownLoadPhoto
{
    /// <summary>
    /// Every run-time list here (_StyleList, the two day caches) and tcolr are instance fields that
    /// all methods share; the lock in Instance only guards creating the object, so two entry points
    /// running at once on one instance would read and clear the same queue.
    /// </summary>
    public class DownLoadImage
    {


        /// <summary>
        /// Backing list for MyControll: one entry per style, view and modify date that ReadSource
        /// has already written, so an unchanged blob is not fetched again.
        /// </summary>
        private  List<PhotoFile> fileControll = new List<PhotoFile>();
        /// <summary>
        /// 检测重复写入
        /// </summary>
        public List<PhotoFile> MyControll
        {
            get
            {
                if (fileControll == null)
                    fileControll = new List<PhotoFile>();
                else
                {
                    // check ends true only when every cached entry is dated today; the first entry
                    // from another day sets it false and breaks out of the loop.
                    bool check = false;
                    foreach (PhotoFile photofile in fileControll)
                    {
                        if (photofile.modifydate.Date == DateTime.Today)
                        {
                            check = true;
                        }
                        else
                        {
                            check = false;
                            break;
                        }
                    }
                    // The reset is all-or-nothing. Example: entries dated today, today, yesterday
                    // make the third iteration set check false, so the whole list is cleared,
                    // including today's two entries. An empty list also leaves check false and
                    // Clear then has no effect, so the first read of each day starts from an empty
                    // cache.
                    if (!check)
                    {
                        fileControll.Clear();
                    }
                }
                // Callers get the live list, so Add on the returned value changes the cache
                // directly.
                return fileControll;
            }
        }
        /// <summary>
        /// Work queue of style or package folder names; callers fill it, the Gen* generators copy
        /// it with ToArray, and callers clear it afterwards.
        /// </summary>
        private List<string> _StyleList = new List<string>();
        /// <summary>
        /// Backing list for FolderControll: folders already queued today, keyed by the short folder
        /// name and the folder's last write time at the moment it was queued.
        /// </summary>
        private List<PhotoFile> folderControll = new List<PhotoFile>();


        public List<PhotoFile> FolderControll
        {
            get
            {
                if (folderControll == null)
                    folderControll = new List<PhotoFile>();
                else
                {
                    bool check = false;
                    foreach (PhotoFile photofile in folderControll)
                    {
                        if (photofile.modifydate.Date == DateTime.Today)
                        {
                            check = true;
                        }
                        else
                        {
                            check = false;
                            break;
                        }
                    }
                    // Same daily all-or-nothing reset as MyControll: one entry not dated today
                    // empties the whole folder cache, so a folder queued yesterday is eligible
                    // again today.
                    if (!check)
                    {
                        folderControll.Clear();
                    }
                } 
                return  folderControll;
            }
        }

        #region 定义

        private const string _classid = "DownLoadImage";

        /// <summary>
        /// Read from appSettings when the object is built; the indexer yields null for a missing
        /// key and ToString then throws, so construction, and therefore Instance, fails without
        /// this setting.
        /// </summary>
        private string eshopConn = System.Configuration.ConfigurationManager.AppSettings["EShopConnection"].ToString();
        /// <summary>
        /// Used only for the source-photo reads in ReadSource and savePhotoSourceToFS; every
        /// procedure helper and most DBClient calls go to eshopConn instead.
        /// </summary>
        private string loadConn = ConfigurationManager.AppSettings["loadConnection"].ToString();

        public static DownLoadImage Instance
        {
            get
            {
                lock (padlock)// 如果程序是多线程的，这样做可以保证多线程互斥
                {
                    // Creation happens inside the lock, so the first caller builds the single
                    // shared object and every later caller receives that same object.
                    if (instance == null)
                    {
                        instance = new DownLoadImage();
                    }
                    return instance;
                }
            }
        }

        private static DownLoadImage instance = null;
        private static readonly object padlock = new object();

        /// <summary>
        /// Public, so code can still build separate instances that have their own queue and caches
        /// alongside the shared Instance.
        /// </summary>
        public DownLoadImage()
        {

        }

        #endregion
        #region 存放图片至文件服务器
        /// <summary>
        /// 开始读取工作记录表格
        /// </summary>
        public void Read()
        {
            // Each row supplies an image GUID in simage and a style in sistyl; rows run one after
            // another with no try/catch, so a malformed GUID or a failed write stops every
            // remaining row.
            DataTable dt = DBClient.GetDBData("Pross_GetPhotoSourceID", eshopConn).Tables[0];

            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    savePhotoToFS(new Guid(dr["simage"].ToString()), dr["sistyl"].ToString());
                }
            }

        }

        /// <summary>
        /// 保存图片至新文件目录
        /// </summary>
        /// <param name="imageID">图片ID编号</param>
        /// <param name="styleID">款式编号</param>
        public void savePhotoToFS(Guid imageID, string styleID)
        {
            DataTable dt = DBClient.GetDBData(String.Format("Pross_GetPhotoSourceImg '{0}'", imageID), eshopConn).Tables[0];

            // Only the first row is used; an empty result writes nothing and returns quietly.
            if (dt.Rows.Count > 0)
            {
                byte[] bytme = new byte[0];
                bytme = (byte[])dt.Rows[0]["imphot"];
                // GetUpperBound(0) is the last index, so upbite + 1 is the length. Example: a
                // 1024-byte blob gives upbite 1023 and Write copies all 1024 bytes; an empty blob
                // gives -1 and writes 0 bytes.
                int upbite = bytme.GetUpperBound(0);
                string tagPath = ConfigurationManager.AppSettings["photoproductpath"].ToString();
                string filename = dt.Rows[0]["imname"].ToString();
                // The style folder is appended directly to the setting, so the photoproductpath
                // value has to end with a path separator.
                tagPath = tagPath + styleID + "\\";
                if (!Directory.Exists(tagPath))
                {
                    Directory.CreateDirectory(tagPath);
                }
                // FileMode.Create replaces any existing file of the same name, so rerunning a row
                // overwrites rather than fails.
                using (FileStream fs = new FileStream(tagPath + filename, FileMode.Create, FileAccess.Write)) {
                    fs.Write(bytme, 0, upbite + 1);
                }
                // analysisPhotoName turns the stored name into a second path under the source root
                // (and creates that folder); the same bytes are then written there as a renamed
                // backup copy.
                PhotoProperty photo = analysisPhotoName(filename, styleID);

                using (FileStream fs = new FileStream(photo.backupFile, FileMode.Create, FileAccess.Write))
                {
                    fs.Write(bytme, 0, upbite + 1);
                } 
            }
        }

        #endregion

        /// <summary>
        /// 判断是否存在新XX水印
        /// </summary>
        /// <param name="site"></param>
        public bool CheckXXWaterMark(string site,string styleID)
        {
            bool isXXwatermark = false;
            bool preSale = false;
            // Delegates with an empty splitStyle, which selects the two-parameter procedure call,
            // and drops the pre-sale flag.
            isXXwatermark =CheckXXWaterMark(site, styleID,"", out preSale);
            return isXXwatermark;
        }
        /// <summary>
        /// 判断是否存在新XX水印
        /// </summary>
        /// <param name="site"></param>
        public bool CheckXXWaterMark(string site, string styleID,string splitStyle,out bool preSale)
        {
            bool isXXwatermark = false;
            preSale = false;
            DataSet ds;
            // A non-empty splitStyle is passed as a third positional parameter; an empty one
            // leaves the procedure with two.
            if (splitStyle.Length > 0)
                ds = GetProcedureData("UM_Check_XXWaterMark", site, styleID, splitStyle);
            else
                ds = GetProcedureData("UM_Check_XXWaterMark", site, styleID);
            // The procedure has to return at least two result sets with a row each: the first cell
            // of the first is the watermark flag, the first cell of the second the pre-sale flag,
            // each true only for the exact text 1; missing tables or rows throw.
            isXXwatermark = (ds.Tables[0].Rows[0][0].ToString() == "1");
            preSale = (ds.Tables[1].Rows[0][0].ToString() == "1");
            return isXXwatermark;
        }

        /// <summary>
        /// Splits a name of exactly six underscore-separated parts into color, type, gender and
        /// view, picks a size code and builds a backup path of prefix + fields + .JPG in
        /// photoproductsourcepath + styleID, creating that folder. Example: 12_2_1_3_0800_x.jpg
        /// gives color 12, type 2, gender 1, view 3, size 6 and the name PHCOLR12c61.JPG. Any other
        /// part count leaves every field empty, so the path ends in a bare .JPG name.
        /// </summary>
        private PhotoProperty analysisPhotoName(string filename, string styleID)
        {
            PhotoProperty ppt = new PhotoProperty();
            string filefullname = string.Empty;
            string typeid = string.Empty;
            string genderid = string.Empty;
            string viewid = string.Empty;
            string sizeid = string.Empty;
            string pcolr = string.Empty;
            string saveFilePath = ConfigurationManager.AppSettings["photoproductsourcepath"].ToString();
            string tempPath = string.Empty;
            filefullname = filename;
            string[] splitname = filefullname.Split('_');
            if (splitname.Length == 6)
            {
                pcolr = splitname[0];
                typeid = splitname[1];
                genderid = splitname[2];
                viewid = splitname[3];
                // Only the exact fifth part 0800 yields size code 6; every other value, including
                // an empty one, yields 7.
                if (splitname[4] == "0800")
                    sizeid = "6";
                else
                    sizeid = "7";
            }
            // Type 1 uses PHCOLR with the view digit, type 2 uses PHCOLR with the view turned into
            // a letter by GetViewID plus the gender, 3 uses PHFOLD and 4 uses PHDUMY; any other
            // type leaves tempPath empty.
            if (typeid=="1" )
                tempPath = "PHCOLR" + pcolr +viewid + sizeid;
            if (typeid =="2" )
            {
                tempPath = "PHCOLR" + pcolr + GetViewID(viewid) + sizeid + genderid;
            }
            if (typeid == "3")
                tempPath = "PHFOLD" + pcolr + viewid + sizeid;
            if (typeid == "4")
                tempPath = "PHDUMY" + pcolr + viewid + sizeid;
            saveFilePath = saveFilePath + styleID;
            if (!Directory.Exists(saveFilePath))
            {
                Directory.CreateDirectory(saveFilePath);
            }
            ppt.styleid = styleID;
            ppt.sizeid = sizeid;
            ppt.typeid = typeid;
            ppt.genderid = genderid;
            ppt.viewid = viewid;
            ppt.backupFile = saveFilePath + "\\" + tempPath + ".JPG";
            return ppt;
        }

        /// <summary>
        /// Returns rows of esmesk whose sku text carries the 11-character style in positions 1-11
        /// and the 2-character color in positions 12-13 (SQL SUBSTRING counts from 1), excluding
        /// rows with esstat 1. GenEshopPhoto reads esosku from the first row to find a linked
        /// product.
        /// </summary>
        private DataTable GetSplitedProduct(string styleId, string colorId)
        {
            DataTable dt = new DataTable();
            using (SqlConnection cn = new SqlConnection(eshopConn))
            {
                var sql = "select * from esmesk where substring(esskun,1,11) = @styleId and substring(esskun,12,2) = @colorId and esstat<>1";
                using (SqlDataAdapter da = new SqlDataAdapter(sql, cn))
                {
                    da.SelectCommand.Parameters.AddWithValue("@styleId", styleId ?? string.Empty);
                    da.SelectCommand.Parameters.AddWithValue("@colorId", colorId ?? string.Empty);
                    da.Fill(dt);
                }
            }
            return dt;
        }

        private SqlCommand CreateProcedureCommand(SqlConnection cn, string procedure, object[] args)
        {
            StringBuilder sql = new StringBuilder("EXEC ").Append(procedure);
            SqlCommand cmd = new SqlCommand(string.Empty, cn);
            for (int i = 0; i < args.Length; i++)
            {
                sql.Append(i == 0 ? " @p" : ",@p").Append(i);
                // A null argument is sent as an empty string rather than DBNull, and each
                // parameter's SQL type is inferred by AddWithValue from the value's CLR type.
                cmd.Parameters.AddWithValue("@p" + i, args[i] ?? string.Empty);
            }
            cmd.CommandText = sql.ToString();
            return cmd;
        }

        /// <summary>
        /// Fill opens and closes the connection by itself, so no Open call is needed; each result
        /// set of the procedure becomes one table in the returned DataSet.
        /// </summary>
        private DataSet GetProcedureData(string procedure, params object[] args)
        {
            DataSet ds = new DataSet();
            using (SqlConnection cn = new SqlConnection(eshopConn))
            using (SqlCommand cmd = CreateProcedureCommand(cn, procedure, args))
            using (SqlDataAdapter da = new SqlDataAdapter(cmd))
            {
                da.Fill(ds);
            }
            return ds;
        }

        /// <summary>
        /// Runs a procedure only for its side effects on a fresh connection; this is the path for
        /// most logging, so a failing log call throws into whatever step was being logged.
        /// </summary>
        private void ExecuteProcedure(string procedure, params object[] args)
        {
            using (SqlConnection cn = new SqlConnection(eshopConn))
            using (SqlCommand cmd = CreateProcedureCommand(cn, procedure, args))
            {
                cn.Open();
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// ExecuteScalar returns the first column of the first row, or null when there are no rows;
        /// callers that call ToString on the result then throw.
        /// </summary>
        private object GetProcedureScalar(string procedure, params object[] args)
        {
            using (SqlConnection cn = new SqlConnection(eshopConn))
            using (SqlCommand cmd = CreateProcedureCommand(cn, procedure, args))
            {
                cn.Open();
                return cmd.ExecuteScalar();
            }
        }
        /// <summary>
        /// 获取XX的图片后缀
        /// </summary>
        /// <param name="viewid"></param>
        /// <returns></returns>
        private string GetViewID(string viewid)
        {
            string returnValue = string.Empty;
            // View digits 1-9 map to letters a-i; anything else, including 0, an empty view or a
            // two-digit view, falls back to a, so such views share the backup name of view 1.
            switch (viewid)
            { 
                case "1":
                    returnValue = "a";
                break;
                case "2":
                    returnValue = "b";
                break;
                case "3":
                    returnValue = "c";
                break;
                case "4":
                    returnValue = "d";
                break;
                case "5":
                    returnValue = "e";
                break;
                case "6":
                    returnValue = "f";
                break;
                case "7":
                    returnValue = "g";
                break;
                case "8":
                    returnValue = "h";
                break;
                case "9":
                    returnValue = "i";
                break;
                default:
                    returnValue = "a";
                break;
            }
            return returnValue;
        }


        #region 存放源图片至文件服务器
        /// <summary>
        /// 开始读取工作记录表格
        /// </summary>
        public void ReadSource()
        {
            // Pending source-photo rows come from the load database; the row count is logged to
            // eshopConn before any row is handled.
            DataTable dt = DBClient.GetDBData("Pross_GetPhotoSource", loadConn).Tables[0];
           
            DBClient.NonQuery(String.Format("photoSaveLog '{0}',N'{1}'", DateTime.Now.ToString(), "开始 count" + dt.Rows.Count.ToString()), eshopConn);
            // savecheck is recomputed by the inner scan for each written row; because stylelist
            // starts empty with savecheck false and only grows, the net effect is a list of
            // distinct trimmed style codes in the order first seen.
            bool savecheck = false;
            List<string> stylelist = new List<string>();
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    try
                    {
                        bool savePhoto = false;
                        // savePhoto ends true only when some cached entry matches style, view and
                        // the exact modify date; a match breaks out, non-matches reset it. A row
                        // whose modify date changed since it was cached counts as new and is
                        // written again.
                        foreach (PhotoFile photoFile in MyControll)
                        {
                            // The modify date goes through ToString and DateTime.Parse, which
                            // drops fractions of a second under the current culture format; the
                            // cached value was produced the same way, so the equality test
                            // compares like with like.
                            if (photoFile.styleid == dr["sistyl"].ToString() && photoFile.view == dr["siview"].ToString() && photoFile.modifydate == DateTime.Parse(dr["modifydate"].ToString()))
                            {
                                savePhoto = true;
                                break;
                            }
                            else
                            {
                                savePhoto = false;
                            }
                        }
                        if (!savePhoto)
                        {
                            // The simage text has to parse as a GUID; a failure jumps to the catch
                            // below, which logs style and view, and the row is not cached, so it
                            // is tried again on the next run.
                            savePhotoSourceToFS(new Guid(dr["simage"].ToString()), dr["sistyl"].ToString()); 
                            ExecuteProcedure("photoSaveLog", dr["sistyl"].ToString() + "--" + dr["siview"].ToString(), DateTime.Parse(dr["modifydate"].ToString()).ToString());
                            // The cache entry is added only after the write returned normally;
                            // savePhotoSourceToFS catches resize errors itself, so a blob whose
                            // resizes failed is still cached here.
                            MyControll.Add(new PhotoFile(dr["sistyl"].ToString(), dr["siview"].ToString(), DateTime.Parse(dr["modifydate"].ToString())));
                            foreach (string str in stylelist)
                            {
                                if (str == dr["sistyl"].ToString().Trim())
                                {
                                    savecheck = true;
                                    break;
                                }
                                else
                                {
                                    savecheck = false;
                                }
                            }
                            if (!savecheck)
                            {
                                stylelist.Add(dr["sistyl"].ToString().Trim());
                            }
                        }
                    }
                    catch (Exception error)
                    {
                        // An error in one row is logged with style--view and the loop continues
                        // with the next row.
                        ExecuteProcedure("photoSaveLog", dr["sistyl"].ToString() + "--" + dr["siview"].ToString(), error.Message);
                    }
                }
            }
            // The database save needs SaveDB to be exactly Y; a missing key throws here, after
            // every row has already been processed.
            if (ConfigurationManager.AppSettings["SaveDB"].ToString() == "Y")
            {
                foreach (string str in stylelist)
                {
                    try
                    {
                        // Each distinct style is loaded into the database with a fixed early
                        // StartDate; one style's failure is logged under its code and the
                        // remaining styles still run.
                        Updatephoto.SaveImage updataimage = new Updatephoto.SaveImage();
                        updataimage.StyleCode = str;
                        updataimage.StartDate = DateTime.Parse("1980-01-01");
                        updataimage.LoadStylePhotoInDB(false, true);
                        DBClient.NonQuery(String.Format("photoSaveLog '{0}',N'{1}'", str, "save in db "), eshopConn);
                    }
                    catch (Exception error)
                    {
                        ExecuteProcedure("photoSaveLog", str, error.Message);
                    }
                }
            }
        }
        /// <summary>
        /// 保存图片至新文件目录
        /// </summary>
        /// <param name="imageID">图片ID编号</param>
        /// <param name="styleID">款式编号</param>
        public void savePhotoSourceToFS(Guid imageID, string styleID)
        {
            DataTable dt = DBClient.GetDBData(String.Format("Pross_GetPhotoSourceImg '{0}'", imageID), loadConn).Tables[0];

            if (dt.Rows.Count > 0)
            {
                byte[] bytme = new byte[0];
                bytme = (byte[])dt.Rows[0]["imphot"];
                int upbite = bytme.GetUpperBound(0);
                // tagPath receives the raw file under the source root and targetpath is the
                // generated-output folder for the same style; both get a trailing backslash so a
                // file name can be appended directly.
                string tagPath = ConfigurationManager.AppSettings["photoproductsourcepath"].ToString();
                string targetpath = ConfigurationManager.AppSettings["PhotoProductPath"].ToString();
                string filename = dt.Rows[0]["imname"].ToString();
                tagPath = tagPath + styleID + "\\";
                targetpath = targetpath + styleID + "\\";
                if (!Directory.Exists(tagPath))
                {
                    Directory.CreateDirectory(tagPath);
                }
                if (!Directory.Exists(targetpath))
                {
                    Directory.CreateDirectory(targetpath);
                }
                using (FileStream fs = new FileStream(tagPath + filename, FileMode.Create, FileAccess.Write))
                {
                    fs.Write(bytme, 0, upbite + 1);
                }
                // FileName is the output folder without a trailing separator; GenPhotoOtherSize
                // joins names to it with Path.Combine, which adds one.
                string FileName = ConfigurationManager.AppSettings["PhotoProductPath"].ToString();
                FileName = FileName + styleID;
                // The test looks for PNG anywhere in the upper-cased name, not only in the
                // extension; such files are copied unchanged to the output folder, and all others
                // are resized by GenPhotoOtherSize with its errors logged rather than rethrown.
                if (!filename.ToUpper().Contains("PNG"  ))
                {
                    try
                    {
                        GenPhotoOtherSize(styleID, tagPath, filename, FileName, false, false, false);
                    }
                    catch (Exception error)
                    {
                        ExecuteProcedure("photoSaveLog", styleID + "--" + filename, error.Message);
                    }
                }
                else
                {
                    //复制图片到共享目录
                    using (FileStream fs = new FileStream(targetpath + filename, FileMode.Create, FileAccess.Write))
                    {
                        fs.Write(bytme, 0, upbite + 1);
                    }
                }
            }
        }
        /// <summary>
        /// Parses the source file name and writes a fixed set of resized copies into targerPath,
        /// each named color_type_sex_side_WWWW_HHHH.jpg. The name needs at least nine characters:
        /// index 6-7 are the color and index 8 the side code, so a shorter name throws from
        /// Substring. savePhotoSourceToFS passes backup, sharp and waterMark all false, so from
        /// there only the plain branch runs.
        /// </summary>
        private void GenPhotoOtherSize(string styleid, string sourcepath, string sourceFile, string targerPath, bool backup, bool sharp, bool waterMark)
        {
            if (!Directory.Exists(sourcepath))
            {
                Directory.CreateDirectory(sourcepath);
            }
            if (!Directory.Exists(targerPath))
            {
                Directory.CreateDirectory(targerPath);
            }
            string sourceFilePath = string.Empty;
            string newFilePath = targerPath;
            string noPhotoTypeFile = string.Empty;
            bool existFloder = false;
            int iMode = -1;
            string colorCode = string.Empty;
            string photoID = string.Empty;
            string sideName = string.Empty;
            char oldside;
            int sideid;
            string view = string.Empty;
            string sex = string.Empty;
            FileInfo fi = new FileInfo(sourcepath + sourceFile);

            noPhotoTypeFile = fi.Name.Trim();
            // Example: PHCOLR12C.JPG gives colorCode 12 and side character C.
            colorCode = noPhotoTypeFile.Substring(6, 2);
            photoID = noPhotoTypeFile.Substring(8, 1).ToUpper();
            oldside = char.Parse(photoID);
            sideid = oldside;
            // The side character is classified by its code: 48-57 are the digits 0-9 and 79-90 the
            // letters O-Z, both kept as the side name with type 1; 65-73 are A-I, turned into the
            // digits 1-9 by subtracting 16 with type 2. Example: C is 67, minus 16 is 51, the
            // character 3. Letters J-N and any other character give - for both fields.
            if (sideid >= 48 && sideid <= 57)
            {
                sideName = photoID;
                photoID = "1";
            }
            else if (sideid >= 79 && sideid <= 90)
            {
                sideName = photoID;
                photoID = "1";
            }
            else if (sideid >= 65 && sideid <= 73)
            {
                sideName = ((char)(sideid - 16)).ToString();
                photoID = "2";
            }
            else { photoID = "-"; sideName = "-"; }
            // The PHFOLD and PHDUMY prefixes replace the type with 3 or 4 after the side was
            // classified, keeping the side name already chosen.
            if (noPhotoTypeFile.Substring(0, 6).ToUpper() == "PHFOLD")
                photoID = "3";
            if (noPhotoTypeFile.Substring(0, 6).ToUpper() == "PHDUMY")
                photoID = "4";
            // sex starts as 1 and, with iMode fixed at -1, the iMode test leaves it alone; a name
            // of exactly 15 characters supplies sex from its 11th character, and types 1 and 3
            // force 2 last. Example: PHCOLR12C_1.JPG is 15 long, type 2, so sex is 1 and outputs
            // are named 12_2_1_3_size.jpg.
            sex = "1";
            if (iMode == 0 || iMode == 1)
                sex = iMode.ToString();
            if (noPhotoTypeFile.Length == 15)
                sex = noPhotoTypeFile.Substring(10, 1);
            if (photoID == "1" || photoID == "3")
                sex = "2";
            // In the watermark set, entries with a PNG argument overlay the matching overlay file
            // for that size and the rest are plain resizes; the last two calls also pass the
            // DisortedCenter edit mode.
            if (waterMark)
            {
                ImageEditorNew editimage = new ImageEditorNew();
                editimage.Edit(fi.FullName, Path.Combine(newFilePath, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0190_0237_PAIPAI.jpg"), 190, 237, backup, sharp, @"\\photoserver.example\PhotoSource\WaterMark\0190_0237_PAIPAI.png");
                editimage.Edit(fi.FullName, Path.Combine(newFilePath, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0300_0375_PAIPAI.jpg"), 300, 375, backup, sharp, @"\\photoserver.example\PhotoSource\WaterMark\0300_0375_PAIPAI.png");
                editimage.Edit(fi.FullName, Path.Combine(newFilePath, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0400_0500_PAIPAI.jpg"), 400, 500, backup, sharp, @"\\photoserver.example\PhotoSource\WaterMark\0400_0500_PAIPAI.png");
                editimage.Edit(fi.FullName, Path.Combine(newFilePath, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0040_0050.jpg"), 40, 50, backup, sharp);
                editimage.Edit(fi.FullName, Path.Combine(newFilePath, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0045_0056.jpg"), 45, 56, backup, sharp);
                editimage.Edit(fi.FullName, Path.Combine(newFilePath, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0056_0070.jpg"), 56, 70, backup, sharp);
                editimage.Edit(fi.FullName, Path.Combine(newFilePath, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0065_0081.jpg"), 65, 81, backup, sharp);
                editimage.Edit(fi.FullName, Path.Combine(newFilePath, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0075_0093.jpg"), 75, 93, backup, sharp);                
                editimage.Edit(fi.FullName, Path.Combine(newFilePath, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0090_0112.jpg"), 90, 112, backup, sharp, @"\\photoserver.example\PhotoSource\WaterMark\0090_0112.png");
                editimage.Edit(fi.FullName, Path.Combine(newFilePath, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0096_0120.jpg"), 96, 120, backup, sharp, @"\\photoserver.example\PhotoSource\WaterMark\0096_0120.png");
                editimage.Edit(fi.FullName, Path.Combine(newFilePath, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0100_0125.jpg"), 100, 125, backup, sharp, @"\\photoserver.example\PhotoSource\WaterMark\0100_0125.png");
                editimage.Edit(fi.FullName, Path.Combine(newFilePath, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0108_0135.jpg"), 108, 135, backup, sharp, @"\\photoserver.example\PhotoSource\WaterMark\0108_0135.png");
                editimage.Edit(fi.FullName, Path.Combine(newFilePath, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0115_0144.jpg"), 115, 144, backup, sharp, @"\\photoserver.example\PhotoSource\WaterMark\0115_0144.png");
                editimage.Edit(fi.FullName, Path.Combine(newFilePath, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0130_0162.jpg"), 130, 162, backup, sharp, @"\\photoserver.example\PhotoSource\WaterMark\0130_0162.png");
                editimage.Edit(fi.FullName, Path.Combine(newFilePath, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0135_0168.jpg"), 135, 168, backup, sharp, @"\\photoserver.example\PhotoSource\WaterMark\0135_0168.png");
                editimage.Edit(fi.FullName, Path.Combine(newFilePath, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0150_0188.jpg"), 150, 188, backup, sharp, @"\\photoserver.example\PhotoSource\WaterMark\0150_0188.png");
                editimage.Edit(fi.FullName, Path.Combine(newFilePath, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0158_0197.jpg"), 158, 197, backup, sharp, @"\\photoserver.example\PhotoSource\WaterMark\0158_0197.png");
                editimage.Edit(fi.FullName, Path.Combine(newFilePath, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0176_0220.jpg"), 176, 220, backup, sharp, @"\\photoserver.example\PhotoSource\WaterMark\0176_0220.png");
                editimage.Edit(fi.FullName, Path.Combine(newFilePath, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0190_0237.jpg"), 190, 237, backup, sharp, @"\\photoserver.example\PhotoSource\WaterMark\0190_0237.png");
                editimage.Edit(fi.FullName, Path.Combine(newFilePath, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0237_0291.jpg"), 237, 291, backup, sharp);
                editimage.Edit(fi.FullName, Path.Combine(newFilePath, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0240_0300.jpg"), 240, 300, backup, sharp, @"\\photoserver.example\PhotoSource\WaterMark\0240_0300.png");
                editimage.Edit(fi.FullName, Path.Combine(newFilePath, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0250_0313.jpg"), 250, 313, backup, sharp, @"\\photoserver.example\PhotoSource\WaterMark\0250_0313.png");
                editimage.Edit(fi.FullName, Path.Combine(newFilePath, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0280_0351.jpg"), 280, 351, backup, sharp, @"\\photoserver.example\PhotoSource\WaterMark\0280_0351.png");
                editimage.Edit(fi.FullName, Path.Combine(newFilePath, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0300_0375.jpg"), 300, 375, backup, sharp, @"\\photoserver.example\PhotoSource\WaterMark\0300_0375.png");
                editimage.Edit(fi.FullName, Path.Combine(newFilePath, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0352_0440.jpg"), 352, 440, backup, sharp, @"\\photoserver.example\PhotoSource\WaterMark\0352_0440.png");
                editimage.Edit(fi.FullName, Path.Combine(newFilePath, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0400_0500.jpg"), 400, 500, backup, sharp, @"\\photoserver.example\PhotoSource\WaterMark\0400_0500.png");
                editimage.Edit(fi.FullName, Path.Combine(newFilePath, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0800_1000.jpg"), 800, 1000, backup, sharp, @"\\photoserver.example\PhotoSource\WaterMark\0800_1000.png");
                editimage.Edit(fi.FullName, Path.Combine(newFilePath, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0400_0500_B2C.jpg"), 400, 500, backup, sharp, @"\\photoserver.example\PhotoSource\WaterMark\0400_0500_B2C.png");
                editimage.Edit(fi.FullName, Path.Combine(newFilePath, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0158_0197_B2C.jpg"), 158, 197, backup, sharp,  @"\\photoserver.example\PhotoSource\WaterMark\0158_0197_B2C.png");
               editimage.Edit(fi.FullName, Path.Combine(newFilePath, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_1000_1000_B2C.jpg"), 1000, 1000, backup, sharp,ImageEditorNew.PictureEditMode.DisortedCenter ,@"\\photoserver.example\PhotoSource\WaterMark\1000_1000_B2C.png");
               editimage.Edit(fi.FullName, Path.Combine(newFilePath, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0500_0500_B2C.jpg"), 500, 500, backup, sharp, ImageEditorNew.PictureEditMode.DisortedCenter, @"\\photoserver.example\PhotoSource\WaterMark\0500_0500_B2C.png");

            }
            else
            {
                ImageEditorNew editimage = new ImageEditorNew();
                // Contains matches 7.JPG anywhere in the upper-cased name, so names such as 17.JPG
                // or 27.JPG also get the square set with B2C variants; every other name gets the
                // portrait size list.
                if (fi.Name.ToUpper().Contains("7.JPG" ))
                {
                    editimage.Edit(fi.FullName, Path.Combine(newFilePath, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0200_0200.jpg"), 200, 200, backup, sharp);
                    editimage.Edit(fi.FullName, Path.Combine(newFilePath, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0375_0375.jpg"), 375, 375, backup, sharp);          
                    editimage.Edit(fi.FullName, Path.Combine(newFilePath, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0500_0500.jpg"), 500, 500, backup, sharp);
                    editimage.Edit(fi.FullName, Path.Combine(newFilePath, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0800_0800.jpg"), 800, 800, backup, sharp);
                    editimage.Edit(fi.FullName, Path.Combine(newFilePath, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_1000_1000.jpg"), 1000, 1000, backup, sharp);
                    editimage.Edit(fi.FullName, Path.Combine(newFilePath, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0150_0205_B2C.jpg"), 150, 205, backup, sharp, ImageEditorNew.PictureEditMode.DisortedCenter);
                    editimage.Edit(fi.FullName, Path.Combine(newFilePath, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0400_0460_B2C.jpg"), 400, 460, backup, sharp, ImageEditorNew.PictureEditMode.DisortedCenter);
                    editimage.Edit(fi.FullName, Path.Combine(newFilePath, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0068_0068_B2C.jpg"), 68, 68, backup, sharp, ImageEditorNew.PictureEditMode.DisortedCenter);
                    editimage.Edit(fi.FullName, Path.Combine(newFilePath, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0800_0800_B2C.jpg"), 800, 800, backup, sharp, ImageEditorNew.PictureEditMode.DisortedCenter);
                    editimage.Edit(fi.FullName, Path.Combine(newFilePath, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0520_0520.jpg"), 520, 520, backup, sharp);
                }
                else
                {
                    editimage.Edit(fi.FullName, Path.Combine(newFilePath, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0190_0237_PAIPAI.jpg"), 190, 237, backup, sharp);
                    editimage.Edit(fi.FullName, Path.Combine(newFilePath, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0300_0375_PAIPAI.jpg"), 300, 375, backup, sharp);
                    editimage.Edit(fi.FullName, Path.Combine(newFilePath, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0400_0500_PAIPAI.jpg"), 400, 500, backup, sharp);
                    editimage.Edit(fi.FullName, Path.Combine(newFilePath, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0500_0500_PAIPAI.jpg"), 500, 500, backup, sharp);
                    editimage.Edit(fi.FullName, Path.Combine(newFilePath, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_1000_1000_PAIPAI.jpg"), 1000, 1000, backup, sharp);
                    editimage.Edit(fi.FullName, Path.Combine(newFilePath, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0040_0050.jpg"), 40, 50, backup, sharp);
                    editimage.Edit(fi.FullName, Path.Combine(newFilePath, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0045_0056.jpg"), 45, 56, backup, sharp);
                    editimage.Edit(fi.FullName, Path.Combine(newFilePath, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0056_0070.jpg"), 56, 70, backup, sharp);
                    editimage.Edit(fi.FullName, Path.Combine(newFilePath, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0065_0081.jpg"), 65, 81, backup, sharp);
                    editimage.Edit(fi.FullName, Path.Combine(newFilePath, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0075_0093.jpg"), 75, 93, backup, sharp);
                    editimage.Edit(fi.FullName, Path.Combine(newFilePath, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0090_0112.jpg"), 90, 112, backup, sharp);
                    editimage.Edit(fi.FullName, Path.Combine(newFilePath, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0096_0120.jpg"), 96, 120, backup, sharp);
                    editimage.Edit(fi.FullName, Path.Combine(newFilePath, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0100_0125.jpg"), 100, 125, backup, sharp);
                    editimage.Edit(fi.FullName, Path.Combine(newFilePath, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0108_0135.jpg"), 108, 135, backup, sharp);
                    editimage.Edit(fi.FullName, Path.Combine(newFilePath, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0115_0144.jpg"), 115, 144, backup, sharp);
                    editimage.Edit(fi.FullName, Path.Combine(newFilePath, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0130_0162.jpg"), 130, 162, backup, sharp);
                    editimage.Edit(fi.FullName, Path.Combine(newFilePath, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0135_0168.jpg"), 135, 168, backup, sharp);
                    editimage.Edit(fi.FullName, Path.Combine(newFilePath, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0150_0188.jpg"), 150, 188, backup, sharp);
                    editimage.Edit(fi.FullName, Path.Combine(newFilePath, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0158_0197.jpg"), 158, 197, backup, sharp);
                    editimage.Edit(fi.FullName, Path.Combine(newFilePath, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0176_0220.jpg"), 176, 220, backup, sharp);
                    editimage.Edit(fi.FullName, Path.Combine(newFilePath, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0190_0237.jpg"), 190, 237, backup, sharp);
                    editimage.Edit(fi.FullName, Path.Combine(newFilePath, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0237_0291.jpg"), 237, 291, backup, sharp);
                    editimage.Edit(fi.FullName, Path.Combine(newFilePath, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0240_0300.jpg"), 240, 300, backup, sharp);
                    editimage.Edit(fi.FullName, Path.Combine(newFilePath, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0250_0313.jpg"), 250, 313, backup, sharp);
                    editimage.Edit(fi.FullName, Path.Combine(newFilePath, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0280_0351.jpg"), 280, 351, backup, sharp);
                    editimage.Edit(fi.FullName, Path.Combine(newFilePath, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0300_0375.jpg"), 300, 375, backup, sharp);
                    editimage.Edit(fi.FullName, Path.Combine(newFilePath, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0352_0440.jpg"), 352, 440, backup, sharp);
                    editimage.Edit(fi.FullName, Path.Combine(newFilePath, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0400_0500.jpg"), 400, 500, backup, sharp);
                    editimage.Edit(fi.FullName, Path.Combine(newFilePath, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0800_1000.jpg"), 800, 1000, backup, sharp);
                    editimage.Edit(fi.FullName, Path.Combine(newFilePath, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0400_0530.jpg"), 400, 530, backup, sharp);
                }
               
            }
        }
        #endregion

        #region 存放源照片 

        /// <summary>
        /// 读取冲图文件夹款式并存入图片服务器
        /// </summary>
        public void ReadFs()
        {
            // Logs the start, queues changed style folders, generates the e-shop and poster
            // outputs for them, optionally saves each queued style to the database, clears the
            // queue and then runs the package pass.
            DBClient.NonQuery(String.Format("photoSaveLog '{0}',N'{1}'", DateTime.Now.ToString(), "开始冲图"), eshopConn);
            string tempstyleid = string.Empty;
            // Each ? in a GetDirectories pattern stands for a single character position, so this
            // looks for names of eight characters, then 00, then a final character; GenEshopPhoto
            // and GenPosterPhoto later skip any queued name that is not 11 characters long.
            string watermarkstyleid = "????????00?";
            string sourcepath = ConfigurationManager.AppSettings["PhotoProductSourcePath"].ToString();
            string targetpath = ConfigurationManager.AppSettings["PhotoProductPath"].ToString();
            DateTime date;
            // A new DateTime equals DateTime.MinValue, so date always becomes today's midnight,
            // and only folders created or written after that moment qualify.
            date = new DateTime();
            if (date.CompareTo(DateTime.MinValue) == 0)
                date = DateTime.Today;
            string[] Folders = Directory.GetDirectories(sourcepath, watermarkstyleid);
            foreach (string Folder in Folders)
            {
                // Right keeps the last 11 characters of the full path, which is the folder name
                // itself when that name is 11 long.
                string styleFolder = Tiger.Common.SystemFunction.Right(Folder, 11);
                bool saveFolder = true;
                // saveFolder ends false only if today's cache holds this folder with exactly the
                // same last write time; any later write to the folder makes it eligible again.
                foreach (PhotoFile photofile in FolderControll)
                {
                    if (photofile.styleid == styleFolder && photofile.modifydate == Directory.GetLastWriteTime(Folder))
                    {
                        saveFolder = false;
                        break;
                    }
                    else
                    {
                        saveFolder = true;
                    }
                }
                if (saveFolder)
                {
                    // Queued folders are remembered with their write time at this moment, so a
                    // second ReadFs on the same day skips them unless something writes to them in
                    // between.
                    if (Directory.GetCreationTime(Folder).CompareTo(date) > 0 || Directory.GetLastWriteTime(Folder).CompareTo(date) > 0)
                    {
                        _StyleList.Add(styleFolder);
                        FolderControll.Add(new PhotoFile(styleFolder, "", Directory.GetLastWriteTime(Folder)));
                    } 
                }
            }
            // An empty tcolr makes GenEshopPhoto take every ph* file instead of one color;
            // ReadFsByStyle may have left a color set from an earlier call.
            tcolr = string.Empty;

            //写 EA 照片

            DBClient.NonQuery(String.Format("photoSaveLog '{0}',N'{1}'", DateTime.Now.ToString(), "开始"), eshopConn);
            // The e-shop pass runs first and can delete a style's source folder once no .jpg
            // remains in it; the poster pass then skips styles whose folder no longer exists.
            GenEshopPhoto(sourcepath, targetpath, false, false, false);
            DBClient.NonQuery(String.Format("photoSaveLog '{0}',N'{1}'", DateTime.Now.ToString(), "开始Poster冲图"), eshopConn);
            GenPosterPhoto(sourcepath, targetpath, false, false, false);
            
            if (ConfigurationManager.AppSettings["SaveDB"].ToString() == "Y")
            {
                foreach (string str in _StyleList)
                {
                    DBClient.NonQuery(String.Format("photoSaveLog '{0}',N'{1}'", str, "开始写入数据库"), eshopConn);
                    SavePhotoFSToDB(str);
                    DBClient.NonQuery(String.Format("photoSaveLog '{0}',N'{1}'", str, "结束写入数据库"), eshopConn); 
                }
                
            }
            // The queue has to be empty before ReadFsEshop, because that pass fills and consumes
            // the same _StyleList with package names.
            _StyleList.Clear();
            ReadFsEshop();
        }
        public void ReadFsByJob()
        {
            // Same flow as ReadFs but over the job folder, with no date or cache filter and the
            // poster pass before the e-shop pass; the empty catch ends the whole run, including
            // the package pass, without any log entry.
            try
            {
                DBClient.NonQuery(String.Format("photoSaveLog '{0}',N'{1}'", DateTime.Now.ToString(), "开始冲图"), eshopConn);
                string tempstyleid = string.Empty;
                string watermarkstyleid = "????????00?";
                string sourcepath = ConfigurationManager.AppSettings["PhotoJobPath"].ToString();
                string photosourcepath = ConfigurationManager.AppSettings["PhotoProductSourcePath"].ToString();
                string targetpath = ConfigurationManager.AppSettings["PhotoProductPath"].ToString();
                string[] Folders = Directory.GetDirectories(sourcepath, watermarkstyleid);
                foreach (string Folder in Folders)
                { 
                        string styleFolder = Tiger.Common.SystemFunction.Right(Folder, 11);
                        // Each folder is checked by its first eight characters with the extra
                        // argument N; only folders with at least one row are queued.
                        DataTable styledt = GetProcedureData("es_photojob_getstyle", styleFolder.Substring(0, 8), "N").Tables[0];
                        if (styledt.Rows.Count > 0)
                        {
                            _StyleList.Add(styleFolder);
                        }
                        else
                        {
                            // An unknown style folder is renamed within the job folder with a
                            // marker prefix so it is not scanned again; if a folder with that
                            // target name already exists, Move throws and the run ends in the
                            // catch.
                            System.IO.Directory.Move(Folder, sourcepath + "款号有错" + styleFolder);
                        }
                }
                tcolr = string.Empty;
                DBClient.NonQuery(String.Format("photoSaveLog '{0}',N'{1}'", DateTime.Now.ToString(), "开始Poster冲图"), eshopConn);
                GenPosterPhoto(sourcepath, targetpath, false, false, false);
                DBClient.NonQuery(String.Format("photoSaveLog '{0}',N'{1}'", DateTime.Now.ToString(), "开始"), eshopConn);
                GenEshopPhoto(sourcepath, targetpath, false, false, false);
                if (ConfigurationManager.AppSettings["SaveDB"].ToString() == "Y")
                {
                    foreach (string str in _StyleList)
                    {
                        DBClient.NonQuery(String.Format("photoSaveLog '{0}',N'{1}'", str, "开始写入数据库"), eshopConn);
                        SavePhotoFSToDB(str);
                        DBClient.NonQuery(String.Format("photoSaveLog '{0}',N'{1}'", str, "结束写入数据库"), eshopConn);
                    }

                }
                _StyleList.Clear();
                ReadFsEshop();
            }
            catch (Exception)
            {
               
            }
        }
        private void ProssPhotoLog( List<string> styleList)
        {
            foreach (string store in styleList)
            {
              

            }

        }
        /// <summary>
        /// Package pass over folders matching 0000???? under EshopPackagePath: inside each,
        /// subfolders starting with SOLLAFEN are queued by their last 12 path characters when their
        /// SEL subfolder was created or written since midnight, then GenPackagePhoto and the
        /// optional database save run for that parent before its queue is cleared.
        /// </summary>
        public void ReadFsEshop()
        {
            //写Eshop package 照片
            DBClient.NonQuery(String.Format("photoSaveLog '{0}',N'{1}'", DateTime.Now.ToString(), "开始Package冲图"), eshopConn);
            string tempstyleid = string.Empty;
            string sourcepath = ConfigurationManager.AppSettings["EshopPackagePath"].ToString();
            string targetpath = ConfigurationManager.AppSettings["PhotoProductPath"].ToString();
            DateTime date;
            // As in ReadFs, date always ends up as today's midnight.
            date = new DateTime();
            if (date.CompareTo(DateTime.MinValue) == 0)
                date = DateTime.Today;
            try
            {
                string[] eshopFolders = Directory.GetDirectories(sourcepath, "0000????");
                foreach (string eshopFolder in eshopFolders)
                { 
                    string[] Folders = Directory.GetDirectories(eshopFolder, "SOLLAFEN*");
                    foreach (string Folder in Folders)
                    {
                        // The SEL subfolder's times, not those of the package folder, decide
                        // queuing; for a missing SEL folder the time lookups return a fixed early
                        // placeholder instead of throwing, so such a package is never queued.
                        string _Folder = Folder + "\\SEL";
                        // The last 12 characters are the package folder name when it is 12 long;
                        // GenPackagePhoto skips entries of any other length.
                        string styleFolder = Tiger.Common.SystemFunction.Right(Folder, 12);
                        bool saveFolder = true;
                        foreach (PhotoFile photofile in FolderControll)
                        {
                            if (photofile.styleid == styleFolder && photofile.modifydate == Directory.GetLastWriteTime(_Folder))
                            {
                                saveFolder = false;
                                break;
                            }
                            else
                            {
                                saveFolder = true;
                            }
                        }
                        if (saveFolder)
                        {
                            if (Directory.GetCreationTime(_Folder).CompareTo(date) > 0 || Directory.GetLastWriteTime(_Folder).CompareTo(date) > 0)
                            {
                                _StyleList.Add(styleFolder);
                                ExecuteProcedure("photoSaveLog", DateTime.Now.ToString(), "Package冲图folder:" + styleFolder);
                                FolderControll.Add(new PhotoFile(styleFolder, "", Directory.GetLastWriteTime(_Folder)));
                            } 
                        }
                    }
                    // The parent folder is passed as psource; GenPackagePhoto rebuilds each source
                    // as parent\name\SEL.
                    GenPackagePhoto(eshopFolder, targetpath, false, false, false);
                    if (ConfigurationManager.AppSettings["SaveDB"].ToString() == "Y")
                    {
                        foreach (string str in _StyleList)
                        {
                            DBClient.NonQuery(String.Format("photoSaveLog '{0}',N'{1}'", str, "开始写入数据库"), eshopConn);
                            SavePhotoFSToDB(str);
                            DBClient.NonQuery(String.Format("photoSaveLog '{0}',N'{1}'", str, "结束写入数据库"), eshopConn); 
                        }
                    }
                    // Clearing inside the outer loop stops one parent's packages from being looked
                    // up again under the next parent folder.
                    _StyleList.Clear();
                }
            }
            catch (Exception error)
            {
                // The first exception stops all remaining parent folders; only its message is
                // logged.
                ExecuteProcedure("photoSaveLog", DateTime.Now.ToString(), error.Message);
            }
        }
        /// <summary>
        /// Regenerates e-shop outputs for one style. A 13-character id is split into an
        /// 11-character style and a 2-character color in tcolr; for example ABCDEFGH00112 gives
        /// style ABCDEFGH001 and color 12, so only phcolr12* files are read. tcolr stays set after
        /// this returns until another entry point clears it.
        /// </summary>
        public void ReadFsByStyle(string styleid, bool saveDB)
        {
            string sourcepath = ConfigurationManager.AppSettings["PhotoProductSourcePath"].ToString();
            string targetpath = ConfigurationManager.AppSettings["PhotoProductPath"].ToString();
            tcolr = string.Empty;
            if (styleid.Length==13)
            {
                tcolr = Tiger.Common.SystemFunction.Right(styleid, 2);
                styleid = Tiger.Common.SystemFunction.Left(styleid, 11);
            }
            _StyleList.Add(styleid);
            GenEshopPhoto(sourcepath, targetpath, false, false, false);
            if (saveDB)
            {
                foreach (string str in _StyleList)
                {
                    SavePhotoFSToDB(str);
                }
            }
            _StyleList.Clear();
        }
        /// <summary>
        /// Both branches of the BackupSourcePhoto test make the same call, so the key only needs to
        /// exist; a missing key throws before anything is saved.
        /// </summary>
        public void SavePhotoFSToDB(string styleID, bool savemfimage = true)
        {
            Updatephoto.SaveImage updataimage = new Updatephoto.SaveImage();
            updataimage.StyleCode = styleID;
            updataimage.StartDate = DateTime.Parse("1980-01-01");
            //2012/09/03 改为全部存储，含套款的原料图
            if(ConfigurationManager.AppSettings["BackupSourcePhoto"].ToString()== "Y")
                updataimage.LoadStylePhotoInDB(savemfimage, true);
            else
                updataimage.LoadStylePhotoInDB(savemfimage, true);
        }
        /// <summary>
        /// Optional two-character color filter read by GenEshopPhoto; empty means all colors of the
        /// style.
        /// </summary>
        private string tcolr = string.Empty;

        #region 生成EA原图
        /// <summary>
        /// 生成EA原图
        /// </summary>
        private void GenEshopPhoto(string psource, string ptarget, bool pbackup, bool psharp, bool waterMark)
        {
            //文件位置
            if (!Directory.Exists(psource))
            {
                Directory.CreateDirectory(psource);
            }
            if (!Directory.Exists(ptarget))
            {
                Directory.CreateDirectory(ptarget);
            }
            // For each queued 11-character style, reads ph* sources from psource\style, writes
            // sized copies into the style's output folder (or a linked style's), writes a second
            // set for a split product when one exists, records upload deletions, optionally hands
            // sources to RemoveImage, and removes the source folder once it holds no .jpg.
            string pStyleFolder = string.Empty;
            string pStyleFolderSECOND = string.Empty;
            string noPhotoTypeFile = string.Empty;
            string sourceStyleFolder = string.Empty;
            bool existFloder = false;
            int iMode = -1;
            string colorCode = string.Empty;
            string photoID = string.Empty;
            string sideName = string.Empty;
            char oldside;
            int sideid;
            string sex = string.Empty;
            string eaStyleId = string.Empty;
            // The generator works on a snapshot array of the queue, so changes to _StyleList
            // during the loop do not affect it.
            string[] SourceStyleIDdFolderList = _StyleList.ToArray();
            foreach (string SourceStyleIDdFolder in SourceStyleIDdFolderList) 
            { 
                // Names that are not 11 characters after trimming, such as 12-character package
                // names, are skipped.
                if(SourceStyleIDdFolder.Trim().Length!=11)
                    continue;
                // GenMeTeePictures reads files that already sit in the style's output folder,
                // before this pass writes new files there.
                GenMeTeePictures(SourceStyleIDdFolder);//生成MeTee照片

                pStyleFolder = string.Empty;
                string styleId = SourceStyleIDdFolder;
                string cstyleid = string.Empty;

                eaStyleId = string.Empty; 
                sourceStyleFolder = psource + "\\" + SourceStyleIDdFolder; 
                bool checkStyle = false;
                if (Directory.Exists(sourceStyleFolder))
                { 

                    DirectoryInfo dinfo = new DirectoryInfo(sourceStyleFolder);
                    string tempFile = "ph*";
                    // With a color filter only phcolr plus that color is read; Windows file
                    // patterns ignore case, so upper-case names match too.
                    if (!string.IsNullOrEmpty(tcolr))
                    {
                        tempFile = "phcolr" + tcolr + "*";
                    }
                    string[] sources = Directory.GetFiles(sourceStyleFolder, tempFile);
                    ExecuteProcedure("photoSaveLog", SourceStyleIDdFolder, "开始冲图,共" + sources.Length.ToString() + "张");
                    foreach (string source in sources)
                    {
                            FileInfo fi = new FileInfo(source);
                            noPhotoTypeFile = fi.Name.Trim();
                            colorCode = noPhotoTypeFile.Substring(6, 2);
                            photoID = noPhotoTypeFile.Substring(8, 1).ToUpper();
                            eaStyleId = string.Empty;
                            // The name parsing, the product lookup and the linked-style lookup sit
                            // before the try, so a name shorter than nine characters or a database
                            // error leaves GenEshopPhoto and abandons the remaining styles.
                            oldside = char.Parse(photoID);
                            sideid = oldside;
                            pStyleFolderSECOND = string.Empty;
                            pStyleFolder = string.Empty;
                            checkStyle = true;
                            string EashopId = string.Empty;
                            string eColorId = string.Empty;

                            string esskunId = string.Empty;
                            /***********************取EA款得EABU款号存数据库----EA和BU是mix开始***************************/
                            System.Data.DataTable dtSourceEA = GetSplitedProduct(SourceStyleIDdFolder, colorCode);
                            if (dtSourceEA.Rows.Count > 0)
                            {
                                esskunId = dtSourceEA.Rows[0]["esosku"].ToString();
                                EashopId = esskunId.Substring(0, 11);
                                eColorId = esskunId.Substring(11, 2);
                                pStyleFolder = ptarget + EashopId; 
                                eaStyleId = eColorId;
                                pStyleFolderSECOND = ptarget + SourceStyleIDdFolder;
                            }
                            else
                            {
                                pStyleFolderSECOND = ptarget + SourceStyleIDdFolder;
                            }
                            // es_photojob_getstyle maps the first eight characters to a linked
                            // style code; when that code differs from the folder name, outputs go
                            // to the linked style's folder and the split-product lookup is
                            // repeated for it.
                            DataTable photorLink = GetProcedureData("es_photojob_getstyle", SourceStyleIDdFolder.Substring(0, 8)).Tables[0];
                            if (photorLink != null && photorLink.Rows.Count > 0)
                                cstyleid = photorLink.Rows[0][0].ToString().Trim();
                            if (!string.IsNullOrEmpty(cstyleid) && cstyleid != SourceStyleIDdFolder)
                            {
                                dtSourceEA = GetSplitedProduct(cstyleid, colorCode);
                                if (dtSourceEA.Rows.Count > 0)
                                {
                                    esskunId = dtSourceEA.Rows[0]["esosku"].ToString();
                                    EashopId = esskunId.Substring(0, 11);
                                    eColorId = esskunId.Substring(11, 2);
                                    pStyleFolder = ptarget + EashopId;
                                    pStyleFolderSECOND = ptarget + cstyleid;
                                    eaStyleId = eColorId;
                                }
                                else
                                {
                                    pStyleFolderSECOND = ptarget + cstyleid;
                                }
                            }
                            /***********************取EA款得EABU款号存数据库----EA和BU是mix结束***************************/
                            //如果不存在，就建立图片文件夹
                            if (!string.IsNullOrEmpty(pStyleFolder))
                            {
                                if (!Directory.Exists(pStyleFolder))
                                {
                                    Directory.CreateDirectory(pStyleFolder);
                                    existFloder = false;
                                }
                            }
                            // The main output folder is created on demand; the split-product
                            // folder was created just above only when one was found.
                            if (!Directory.Exists(pStyleFolderSECOND))
                            {
                                Directory.CreateDirectory(pStyleFolderSECOND);
                                existFloder = false;
                            }
                            else
                            {
                                existFloder = true;
                            }
                            // Same side-character classification and type rules as in
                            // GenPhotoOtherSize.
                            if (sideid >= 48 && sideid <= 57)
                            {
                                sideName = photoID;
                                photoID = "1";
                            }
                            else if (sideid >= 79 && sideid <= 90)
                            {
                                sideName = photoID;
                                photoID = "1";
                            }
                            else if (sideid >= 65 && sideid <= 73)
                            {
                                sideName = ((char)(sideid - 16)).ToString();
                                photoID = "2";
                            }
                            else { photoID = "-"; sideName = "-"; }
                            if (noPhotoTypeFile.Substring(0, 6).ToUpper() == "PHFOLD")
                                photoID = "3";
                            if (noPhotoTypeFile.Substring(0, 6).ToUpper() == "PHDUMY")
                                photoID = "4";
                            sex = "1";
                            if (iMode == 0 || iMode == 1)
                                sex = iMode.ToString();
                            if (noPhotoTypeFile.Length == 15)
                                sex = noPhotoTypeFile.Substring(10, 1);
                            if (photoID == "1" || photoID == "3")
                                sex = "2";
                            try
                            {
                                ImageEditorNew editimage = new ImageEditorNew();
                                string checkIFMT = string.Empty;

                                // Every caller in this class passes waterMark false, so their runs
                                // take the else branch below.
                                if (waterMark)
                                {
                                    editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0190_0237_PAIPAI.jpg"), 190, 237, pbackup, psharp, @"\\photoserver.example\PhotoSource\WaterMark\0190_0237_PAIPAI.png");
                                    editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0300_0375_PAIPAI.jpg"), 300, 375, pbackup, psharp, @"\\photoserver.example\PhotoSource\WaterMark\0300_0375_PAIPAI.png");
                                    editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0400_0500_PAIPAI.jpg"), 400, 500, pbackup, psharp, @"\\photoserver.example\PhotoSource\WaterMark\0400_0500_PAIPAI.png");
                                    editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0040_0050.jpg"), 40, 50, pbackup, psharp);
                                    editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0045_0056.jpg"), 45, 56, pbackup, psharp);
                                    editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0056_0070.jpg"), 56, 70, pbackup, psharp);
                                    editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0065_0081.jpg"), 65, 81, pbackup, psharp);
                                    editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0075_0093.jpg"), 75, 93, pbackup, psharp);
                                    editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0090_0112.jpg"), 90, 112, pbackup, psharp, @"\\photoserver.example\PhotoSource\WaterMark\0090_0112.png");
                                    editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0096_0120.jpg"), 96, 120, pbackup, psharp, @"\\photoserver.example\PhotoSource\WaterMark\0096_0120.png");
                                    editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0100_0125.jpg"), 100, 125, pbackup, psharp, @"\\photoserver.example\PhotoSource\WaterMark\0100_0125.png");
                                    editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0108_0135.jpg"), 108, 135, pbackup, psharp, @"\\photoserver.example\PhotoSource\WaterMark\0108_0135.png");
                                    editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0115_0144.jpg"), 115, 144, pbackup, psharp, @"\\photoserver.example\PhotoSource\WaterMark\0115_0144.png");
                                    editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0130_0162.jpg"), 130, 162, pbackup, psharp, @"\\photoserver.example\PhotoSource\WaterMark\0130_0162.png");
                                    editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0135_0168.jpg"), 135, 168, pbackup, psharp, @"\\photoserver.example\PhotoSource\WaterMark\0135_0168.png");
                                    editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0150_0188.jpg"), 150, 188, pbackup, psharp, @"\\photoserver.example\PhotoSource\WaterMark\0150_0188.png");
                                    editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0158_0197.jpg"), 158, 197, pbackup, psharp, @"\\photoserver.example\PhotoSource\WaterMark\0158_0197.png");
                                    editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0176_0220.jpg"), 176, 220, pbackup, psharp, @"\\photoserver.example\PhotoSource\WaterMark\0176_0220.png");
                                    editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0190_0237.jpg"), 190, 237, pbackup, psharp, @"\\photoserver.example\PhotoSource\WaterMark\0190_0237.png");
                                    editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0237_0291.jpg"), 237, 291, pbackup, psharp);
                                    editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0240_0300.jpg"), 240, 300, pbackup, psharp, @"\\photoserver.example\PhotoSource\WaterMark\0240_0300.png");
                                    editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0250_0313.jpg"), 250, 313, pbackup, psharp, @"\\photoserver.example\PhotoSource\WaterMark\0250_0313.png");
                                    editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0280_0351.jpg"), 280, 351, pbackup, psharp, @"\\photoserver.example\PhotoSource\WaterMark\0280_0351.png");
                                    editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0300_0375.jpg"), 300, 375, pbackup, psharp, @"\\photoserver.example\PhotoSource\WaterMark\0300_0375.png");
                                    editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0352_0440.jpg"), 352, 440, pbackup, psharp, @"\\photoserver.example\PhotoSource\WaterMark\0352_0440.png");
                                    editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0400_0500.jpg"), 400, 500, pbackup, psharp, @"\\photoserver.example\PhotoSource\WaterMark\0400_0500.png");
                                    editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0800_1000.jpg"), 800, 1000, pbackup, psharp, @"\\photoserver.example\PhotoSource\WaterMark\0800_1000.png");

                                    editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0400_0500_B2C.jpg"), 400, 500, pbackup, psharp, @"\\photoserver.example\PhotoSource\WaterMark\0400_0500_B2C.png");
                                    editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0158_0197_B2C.jpg"), 158, 197, pbackup, psharp, @"\\photoserver.example\PhotoSource\WaterMark\0158_0197_B2C.png");
                               editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_1000_1000_B2C.jpg"), 1000, 1000, pbackup, psharp, ImageEditorNew.PictureEditMode.DisortedCenter,@"\\photoserver.example\PhotoSource\WaterMark\1000_1000_B2C.png");
                               editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0500_0500_B2C.jpg"), 500, 500, pbackup, psharp, ImageEditorNew.PictureEditMode.DisortedCenter,@"\\photoserver.example\PhotoSource\WaterMark\0500_0500_B2C.png");

                                }
                                else
                                {
                                    GC.Collect();  
                                    ExecuteProcedure("photoSaveLog", fi.FullName, "开始冲图" + pStyleFolderSECOND + "\\" + colorCode);

                                    // The first test catches any name whose character before .JPG
                                    // is 7 or 8, plus the 70, 71, 80 and 81 endings; 82.JPG and
                                    // 83.JPG fail it and get one special size each; all other
                                    // names get the portrait list.
                                    if (fi.Name.ToUpper().Contains("7.JPG" ) || fi.Name.ToUpper().Contains("70.JPG" ) || fi.Name.ToUpper().Contains("71.JPG") || fi.Name.ToUpper().Contains("8.JPG") || fi.Name.ToUpper().Contains("80.JPG") || fi.Name.ToUpper().Contains("81.JPG"))
                                    {
                                        editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0200_0200.jpg"), 200, 200, pbackup, psharp);
                                        editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0375_0375.jpg"), 375, 375, pbackup, psharp);          
                                        editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0500_0500.jpg"), 500, 500, pbackup, psharp);
                                        editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_1000_1000.jpg"), 1000, 1000, pbackup, psharp);
                                        editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0150_0205_B2C.jpg"), 150, 205, pbackup, psharp, ImageEditorNew.PictureEditMode.DisortedCenter);
                                        editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0400_0460_B2C.jpg"), 400, 460, pbackup, psharp, ImageEditorNew.PictureEditMode.DisortedCenter);
                                        editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0068_0068_B2C.jpg"), 68, 68, pbackup, psharp);
                                        editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0800_0800_B2C.jpg"), 800, 800, pbackup, psharp);
                                        editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0520_0520.jpg"), 520, 520, pbackup, psharp);
                                    }
                                    else if (fi.Name.ToUpper().Contains("82.JPG" ) )
                                    {
                                        // The 82 and 83 outputs use fixed _1_1_1 name parts
                                        // instead of the parsed type, sex and side, so several
                                        // sources of the same color write to the same file and the
                                        // last one wins.
                                        editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + "_1_1_1_1200_0900.jpg"), 1200, 900, pbackup, psharp);
                                    }
                                    else if (fi.Name.ToUpper().Contains("83.JPG"))
                                    {
                                        editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + "_1_1_1_0624_0800.jpg"), 624, 800, pbackup, psharp, ImageEditorNew.PictureEditMode.EqualWidth);
                                    }
                                    else
                                    {
                                        editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0190_0237_PAIPAI.jpg"), 190, 237, pbackup, psharp);
                                        editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0300_0375_PAIPAI.jpg"), 300, 375, pbackup, psharp);
                                        editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0400_0500_PAIPAI.jpg"), 400, 500, pbackup, psharp);
                                        editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0500_0500_PAIPAI.jpg"), 500, 500, pbackup, psharp);
                                        editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_1000_1000_PAIPAI.jpg"), 1000, 1000, pbackup, psharp);
                                        editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0040_0050.jpg"), 40, 50, pbackup, psharp);
                                        editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0045_0056.jpg"), 45, 56, pbackup, psharp);
                                        editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0056_0070.jpg"), 56, 70, pbackup, psharp);
                                        editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0065_0081.jpg"), 65, 81, pbackup, psharp);
                                        editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0075_0093.jpg"), 75, 93, pbackup, psharp);
                                        editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0090_0112.jpg"), 90, 112, pbackup, psharp);
                                        editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0096_0120.jpg"), 96, 120, pbackup, psharp);
                                        editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0100_0125.jpg"), 100, 125, pbackup, psharp);
                                        editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0108_0135.jpg"), 108, 135, pbackup, psharp);
                                        editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0115_0144.jpg"), 115, 144, pbackup, psharp);
                                        editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0130_0162.jpg"), 130, 162, pbackup, psharp);
                                        editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0135_0168.jpg"), 135, 168, pbackup, psharp);
                                        editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0150_0188.jpg"), 150, 188, pbackup, psharp);
                                        editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0158_0197.jpg"), 158, 197, pbackup, psharp);
                                        editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0176_0220.jpg"), 176, 220, pbackup, psharp);
                                        editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0190_0237.jpg"), 190, 237, pbackup, psharp);
                                        editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0237_0291.jpg"), 237, 291, pbackup, psharp);
                                        editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0240_0300.jpg"), 240, 300, pbackup, psharp);
                                        editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0250_0313.jpg"), 250, 313, pbackup, psharp);
                                        editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0280_0351.jpg"), 280, 351, pbackup, psharp);
                                        editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0300_0375.jpg"), 300, 375, pbackup, psharp);
                                        editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0352_0440.jpg"), 352, 440, pbackup, psharp);
                                        editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0400_0500.jpg"), 400, 500, pbackup, psharp);
                                        editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0800_1000.jpg"), 800, 1000, pbackup, psharp);
                                        editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0400_0500_B2C.jpg"), 400, 500, pbackup, psharp);
                                        editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0158_0197_B2C.jpg"), 158, 197, pbackup, psharp);
                                        editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + "_" + photoID + "_" + sex + "_" + sideName + "_0400_0530.jpg"), 400, 530, pbackup, psharp);
                                    }
                                }
                                // The split-product set mirrors the main set with a new editor
                                // instance, naming files with the split color eColorId instead of
                                // the source color.
                                editimage = new ImageEditorNew();
                                if (!string.IsNullOrEmpty(pStyleFolder))
                                {
                                    if (waterMark)
                                    {
                                        editimage.Edit(fi.FullName, Path.Combine(pStyleFolder, eColorId + "_" + photoID + "_" + sex + "_" + sideName + "_0190_0237_PAIPAI.jpg"), 190, 237, pbackup, psharp, @"\\photoserver.example\PhotoSource\WaterMark\0190_0237_PAIPAI.png");
                                        editimage.Edit(fi.FullName, Path.Combine(pStyleFolder, eColorId + "_" + photoID + "_" + sex + "_" + sideName + "_0300_0375_PAIPAI.jpg"), 300, 375, pbackup, psharp, @"\\photoserver.example\PhotoSource\WaterMark\0300_0375_PAIPAI.png");
                                        editimage.Edit(fi.FullName, Path.Combine(pStyleFolder, eColorId + "_" + photoID + "_" + sex + "_" + sideName + "_0400_0500_PAIPAI.jpg"), 400, 500, pbackup, psharp, @"\\photoserver.example\PhotoSource\WaterMark\0400_0500_PAIPAI.png");
                                        editimage.Edit(fi.FullName, Path.Combine(pStyleFolder, eColorId + "_" + photoID + "_" + sex + "_" + sideName + "_0040_0050.jpg"), 40, 50, pbackup, psharp);
                                        editimage.Edit(fi.FullName, Path.Combine(pStyleFolder, eColorId + "_" + photoID + "_" + sex + "_" + sideName + "_0045_0056.jpg"), 45, 56, pbackup, psharp);
                                        editimage.Edit(fi.FullName, Path.Combine(pStyleFolder, eColorId + "_" + photoID + "_" + sex + "_" + sideName + "_0056_0070.jpg"), 56, 70, pbackup, psharp);
                                        editimage.Edit(fi.FullName, Path.Combine(pStyleFolder, eColorId + "_" + photoID + "_" + sex + "_" + sideName + "_0065_0081.jpg"), 65, 81, pbackup, psharp);
                                        editimage.Edit(fi.FullName, Path.Combine(pStyleFolder, eColorId + "_" + photoID + "_" + sex + "_" + sideName + "_0075_0093.jpg"), 75, 93, pbackup, psharp);
                                        editimage.Edit(fi.FullName, Path.Combine(pStyleFolder, eColorId + "_" + photoID + "_" + sex + "_" + sideName + "_0090_0112.jpg"), 90, 112, pbackup, psharp, @"\\photoserver.example\PhotoSource\WaterMark\0090_0112.png");
                                        editimage.Edit(fi.FullName, Path.Combine(pStyleFolder, eColorId + "_" + photoID + "_" + sex + "_" + sideName + "_0096_0120.jpg"), 96, 120, pbackup, psharp, @"\\photoserver.example\PhotoSource\WaterMark\0096_0120.png");
                                        editimage.Edit(fi.FullName, Path.Combine(pStyleFolder, eColorId + "_" + photoID + "_" + sex + "_" + sideName + "_0100_0125.jpg"), 100, 125, pbackup, psharp, @"\\photoserver.example\PhotoSource\WaterMark\0100_0125.png");
                                        editimage.Edit(fi.FullName, Path.Combine(pStyleFolder, eColorId + "_" + photoID + "_" + sex + "_" + sideName + "_0108_0135.jpg"), 108, 135, pbackup, psharp, @"\\photoserver.example\PhotoSource\WaterMark\0108_0135.png");
                                        editimage.Edit(fi.FullName, Path.Combine(pStyleFolder, eColorId + "_" + photoID + "_" + sex + "_" + sideName + "_0115_0144.jpg"), 115, 144, pbackup, psharp, @"\\photoserver.example\PhotoSource\WaterMark\0115_0144.png");
                                        editimage.Edit(fi.FullName, Path.Combine(pStyleFolder, eColorId + "_" + photoID + "_" + sex + "_" + sideName + "_0130_0162.jpg"), 130, 162, pbackup, psharp, @"\\photoserver.example\PhotoSource\WaterMark\0130_0162.png");
                                        editimage.Edit(fi.FullName, Path.Combine(pStyleFolder, eColorId + "_" + photoID + "_" + sex + "_" + sideName + "_0135_0168.jpg"), 135, 168, pbackup, psharp, @"\\photoserver.example\PhotoSource\WaterMark\0135_0168.png");
                                        editimage.Edit(fi.FullName, Path.Combine(pStyleFolder, eColorId + "_" + photoID + "_" + sex + "_" + sideName + "_0150_0188.jpg"), 150, 188, pbackup, psharp, @"\\photoserver.example\PhotoSource\WaterMark\0150_0188.png");
                                        editimage.Edit(fi.FullName, Path.Combine(pStyleFolder, eColorId + "_" + photoID + "_" + sex + "_" + sideName + "_0158_0197.jpg"), 158, 197, pbackup, psharp, @"\\photoserver.example\PhotoSource\WaterMark\0158_0197.png");
                                        editimage.Edit(fi.FullName, Path.Combine(pStyleFolder, eColorId + "_" + photoID + "_" + sex + "_" + sideName + "_0176_0220.jpg"), 176, 220, pbackup, psharp, @"\\photoserver.example\PhotoSource\WaterMark\0176_0220.png");
                                        editimage.Edit(fi.FullName, Path.Combine(pStyleFolder, eColorId + "_" + photoID + "_" + sex + "_" + sideName + "_0190_0237.jpg"), 190, 237, pbackup, psharp, @"\\photoserver.example\PhotoSource\WaterMark\0190_0237.png");
                                        editimage.Edit(fi.FullName, Path.Combine(pStyleFolder, eColorId + "_" + photoID + "_" + sex + "_" + sideName + "_0237_0291.jpg"), 237, 291, pbackup, psharp);
                                        editimage.Edit(fi.FullName, Path.Combine(pStyleFolder, eColorId + "_" + photoID + "_" + sex + "_" + sideName + "_0240_0300.jpg"), 240, 300, pbackup, psharp, @"\\photoserver.example\PhotoSource\WaterMark\0240_0300.png");
                                        editimage.Edit(fi.FullName, Path.Combine(pStyleFolder, eColorId + "_" + photoID + "_" + sex + "_" + sideName + "_0250_0313.jpg"), 250, 313, pbackup, psharp, @"\\photoserver.example\PhotoSource\WaterMark\0250_0313.png");
                                        editimage.Edit(fi.FullName, Path.Combine(pStyleFolder, eColorId + "_" + photoID + "_" + sex + "_" + sideName + "_0280_0351.jpg"), 280, 351, pbackup, psharp, @"\\photoserver.example\PhotoSource\WaterMark\0280_0351.png");
                                        editimage.Edit(fi.FullName, Path.Combine(pStyleFolder, eColorId + "_" + photoID + "_" + sex + "_" + sideName + "_0300_0375.jpg"), 300, 375, pbackup, psharp, @"\\photoserver.example\PhotoSource\WaterMark\0300_0375.png");
                                        editimage.Edit(fi.FullName, Path.Combine(pStyleFolder, eColorId + "_" + photoID + "_" + sex + "_" + sideName + "_0352_0440.jpg"), 352, 440, pbackup, psharp, @"\\photoserver.example\PhotoSource\WaterMark\0352_0440.png");
                                        editimage.Edit(fi.FullName, Path.Combine(pStyleFolder, eColorId + "_" + photoID + "_" + sex + "_" + sideName + "_0400_0500.jpg"), 400, 500, pbackup, psharp, @"\\photoserver.example\PhotoSource\WaterMark\0400_0500.png");
                                        editimage.Edit(fi.FullName, Path.Combine(pStyleFolder, eColorId + "_" + photoID + "_" + sex + "_" + sideName + "_0800_1000.jpg"), 800, 1000, pbackup, psharp, @"\\photoserver.example\PhotoSource\WaterMark\0800_1000.png");

                                        editimage.Edit(fi.FullName, Path.Combine(pStyleFolder, eColorId + "_" + photoID + "_" + sex + "_" + sideName + "_0400_0500_B2C.jpg"), 400, 500, pbackup, psharp, @"\\photoserver.example\PhotoSource\WaterMark\0400_0500_B2C.png");
                                        editimage.Edit(fi.FullName, Path.Combine(pStyleFolder, eColorId + "_" + photoID + "_" + sex + "_" + sideName + "_0158_0197_B2C.jpg"), 158, 197, pbackup, psharp, @"\\photoserver.example\PhotoSource\WaterMark\0158_0197_B2C.png");
                                     editimage.Edit(fi.FullName, Path.Combine(pStyleFolder, eColorId + "_" + photoID + "_" + sex + "_" + sideName + "_1000_1000_B2C.jpg"), 1000, 1000, pbackup, psharp, ImageEditorNew.PictureEditMode.DisortedCenter,@"\\photoserver.example\PhotoSource\WaterMark\1000_1000_B2C.png");
                                     editimage.Edit(fi.FullName, Path.Combine(pStyleFolder, eColorId + "_" + photoID + "_" + sex + "_" + sideName + "_0500_0500_B2C.jpg"), 500, 500, pbackup, psharp, ImageEditorNew.PictureEditMode.DisortedCenter, @"\\photoserver.example\PhotoSource\WaterMark\0500_0500_B2C.png");

                                    }
                                    else
                                    {
                                        GC.Collect();  
                                        ExecuteProcedure("photoSaveLog", fi.FullName, "开始冲图" + pStyleFolder + "\\" + eaStyleId);

                                        if (fi.Name.ToUpper().Contains("7.JPG") || fi.Name.ToUpper().Contains("70.JPG") || fi.Name.ToUpper().Contains("71.JPG") || fi.Name.ToUpper().Contains("8.JPG") || fi.Name.ToUpper().Contains("80.JPG") || fi.Name.ToUpper().Contains("81.JPG"))
                                        {
                                            editimage.Edit(fi.FullName, Path.Combine(pStyleFolder, eColorId + "_" + photoID + "_" + sex + "_" + sideName + "_0200_0200.jpg"), 200, 200, pbackup, psharp);
                                            editimage.Edit(fi.FullName, Path.Combine(pStyleFolder, eColorId + "_" + photoID + "_" + sex + "_" + sideName + "_0375_0375.jpg"), 375, 375, pbackup, psharp);          
                                            editimage.Edit(fi.FullName, Path.Combine(pStyleFolder, eColorId + "_" + photoID + "_" + sex + "_" + sideName + "_0500_0500.jpg"), 500, 500, pbackup, psharp);
                                            editimage.Edit(fi.FullName, Path.Combine(pStyleFolder, eColorId + "_" + photoID + "_" + sex + "_" + sideName + "_1000_1000.jpg"), 1000, 1000, pbackup, psharp);
                                            editimage.Edit(fi.FullName, Path.Combine(pStyleFolder, eColorId + "_" + photoID + "_" + sex + "_" + sideName + "_0150_0205_B2C.jpg"), 150, 205, pbackup, psharp, ImageEditorNew.PictureEditMode.DisortedCenter);
                                            editimage.Edit(fi.FullName, Path.Combine(pStyleFolder, eColorId + "_" + photoID + "_" + sex + "_" + sideName + "_0400_0460_B2C.jpg"), 400, 460, pbackup, psharp, ImageEditorNew.PictureEditMode.DisortedCenter);
                                            editimage.Edit(fi.FullName, Path.Combine(pStyleFolder, eColorId + "_" + photoID + "_" + sex + "_" + sideName + "_0068_0068_B2C.jpg"), 68, 68, pbackup, psharp);
                                            editimage.Edit(fi.FullName, Path.Combine(pStyleFolder, eColorId + "_" + photoID + "_" + sex + "_" + sideName + "_0800_0800_B2C.jpg"), 800, 800, pbackup, psharp);
                                            editimage.Edit(fi.FullName, Path.Combine(pStyleFolder, eColorId + "_" + photoID + "_" + sex + "_" + sideName + "_0520_0520.jpg"), 520, 520, pbackup, psharp);
                                        }
                                        else if (fi.Name.ToUpper().Contains("82.JPG"))
                                        {
                                            editimage.Edit(fi.FullName, Path.Combine(pStyleFolder, eColorId + "_1_1_1_1200_0900.jpg"), 1200, 900, pbackup, psharp);
                                        }
                                        else if (fi.Name.ToUpper().Contains("83.JPG"))
                                        {
                                            editimage.Edit(fi.FullName, Path.Combine(pStyleFolder, eColorId + "_1_1_1_0624_0800.jpg"), 624, 800, pbackup, psharp, ImageEditorNew.PictureEditMode.EqualWidth);
                                        }
                                        else
                                        {
                                            editimage.Edit(fi.FullName, Path.Combine(pStyleFolder, eColorId + "_" + photoID + "_" + sex + "_" + sideName + "_0190_0237_PAIPAI.jpg"), 190, 237, pbackup, psharp);
                                            editimage.Edit(fi.FullName, Path.Combine(pStyleFolder, eColorId + "_" + photoID + "_" + sex + "_" + sideName + "_0300_0375_PAIPAI.jpg"), 300, 375, pbackup, psharp);
                                            editimage.Edit(fi.FullName, Path.Combine(pStyleFolder, eColorId + "_" + photoID + "_" + sex + "_" + sideName + "_0400_0500_PAIPAI.jpg"), 400, 500, pbackup, psharp);
                                            editimage.Edit(fi.FullName, Path.Combine(pStyleFolder, eColorId + "_" + photoID + "_" + sex + "_" + sideName + "_0500_0500_PAIPAI.jpg"), 500, 500, pbackup, psharp);
                                            editimage.Edit(fi.FullName, Path.Combine(pStyleFolder, eColorId + "_" + photoID + "_" + sex + "_" + sideName + "_1000_1000_PAIPAI.jpg"), 1000, 1000, pbackup, psharp);
                                            editimage.Edit(fi.FullName, Path.Combine(pStyleFolder, eColorId + "_" + photoID + "_" + sex + "_" + sideName + "_0040_0050.jpg"), 40, 50, pbackup, psharp);
                                            editimage.Edit(fi.FullName, Path.Combine(pStyleFolder, eColorId + "_" + photoID + "_" + sex + "_" + sideName + "_0045_0056.jpg"), 45, 56, pbackup, psharp);
                                            editimage.Edit(fi.FullName, Path.Combine(pStyleFolder, eColorId + "_" + photoID + "_" + sex + "_" + sideName + "_0056_0070.jpg"), 56, 70, pbackup, psharp);
                                            editimage.Edit(fi.FullName, Path.Combine(pStyleFolder, eColorId + "_" + photoID + "_" + sex + "_" + sideName + "_0065_0081.jpg"), 65, 81, pbackup, psharp);
                                            editimage.Edit(fi.FullName, Path.Combine(pStyleFolder, eColorId + "_" + photoID + "_" + sex + "_" + sideName + "_0075_0093.jpg"), 75, 93, pbackup, psharp);
                                            editimage.Edit(fi.FullName, Path.Combine(pStyleFolder, eColorId + "_" + photoID + "_" + sex + "_" + sideName + "_0090_0112.jpg"), 90, 112, pbackup, psharp);
                                            editimage.Edit(fi.FullName, Path.Combine(pStyleFolder, eColorId + "_" + photoID + "_" + sex + "_" + sideName + "_0096_0120.jpg"), 96, 120, pbackup, psharp);
                                            editimage.Edit(fi.FullName, Path.Combine(pStyleFolder, eColorId + "_" + photoID + "_" + sex + "_" + sideName + "_0100_0125.jpg"), 100, 125, pbackup, psharp);
                                            editimage.Edit(fi.FullName, Path.Combine(pStyleFolder, eColorId + "_" + photoID + "_" + sex + "_" + sideName + "_0108_0135.jpg"), 108, 135, pbackup, psharp);
                                            editimage.Edit(fi.FullName, Path.Combine(pStyleFolder, eColorId + "_" + photoID + "_" + sex + "_" + sideName + "_0115_0144.jpg"), 115, 144, pbackup, psharp);
                                            editimage.Edit(fi.FullName, Path.Combine(pStyleFolder, eColorId + "_" + photoID + "_" + sex + "_" + sideName + "_0130_0162.jpg"), 130, 162, pbackup, psharp);
                                            editimage.Edit(fi.FullName, Path.Combine(pStyleFolder, eColorId + "_" + photoID + "_" + sex + "_" + sideName + "_0135_0168.jpg"), 135, 168, pbackup, psharp);
                                            editimage.Edit(fi.FullName, Path.Combine(pStyleFolder, eColorId + "_" + photoID + "_" + sex + "_" + sideName + "_0150_0188.jpg"), 150, 188, pbackup, psharp);
                                            editimage.Edit(fi.FullName, Path.Combine(pStyleFolder, eColorId + "_" + photoID + "_" + sex + "_" + sideName + "_0158_0197.jpg"), 158, 197, pbackup, psharp);
                                            editimage.Edit(fi.FullName, Path.Combine(pStyleFolder, eColorId + "_" + photoID + "_" + sex + "_" + sideName + "_0176_0220.jpg"), 176, 220, pbackup, psharp);
                                            editimage.Edit(fi.FullName, Path.Combine(pStyleFolder, eColorId + "_" + photoID + "_" + sex + "_" + sideName + "_0190_0237.jpg"), 190, 237, pbackup, psharp);
                                            editimage.Edit(fi.FullName, Path.Combine(pStyleFolder, eColorId + "_" + photoID + "_" + sex + "_" + sideName + "_0237_0291.jpg"), 237, 291, pbackup, psharp);
                                            editimage.Edit(fi.FullName, Path.Combine(pStyleFolder, eColorId + "_" + photoID + "_" + sex + "_" + sideName + "_0240_0300.jpg"), 240, 300, pbackup, psharp);
                                            editimage.Edit(fi.FullName, Path.Combine(pStyleFolder, eColorId + "_" + photoID + "_" + sex + "_" + sideName + "_0250_0313.jpg"), 250, 313, pbackup, psharp);
                                            editimage.Edit(fi.FullName, Path.Combine(pStyleFolder, eColorId + "_" + photoID + "_" + sex + "_" + sideName + "_0280_0351.jpg"), 280, 351, pbackup, psharp);
                                            editimage.Edit(fi.FullName, Path.Combine(pStyleFolder, eColorId + "_" + photoID + "_" + sex + "_" + sideName + "_0300_0375.jpg"), 300, 375, pbackup, psharp);
                                            editimage.Edit(fi.FullName, Path.Combine(pStyleFolder, eColorId + "_" + photoID + "_" + sex + "_" + sideName + "_0352_0440.jpg"), 352, 440, pbackup, psharp);
                                            editimage.Edit(fi.FullName, Path.Combine(pStyleFolder, eColorId + "_" + photoID + "_" + sex + "_" + sideName + "_0400_0500.jpg"), 400, 500, pbackup, psharp);
                                            editimage.Edit(fi.FullName, Path.Combine(pStyleFolder, eColorId + "_" + photoID + "_" + sex + "_" + sideName + "_0800_1000.jpg"), 800, 1000, pbackup, psharp);
                                            editimage.Edit(fi.FullName, Path.Combine(pStyleFolder, eColorId + "_" + photoID + "_" + sex + "_" + sideName + "_0400_0500_B2C.jpg"), 400, 500, pbackup, psharp);
                                            editimage.Edit(fi.FullName, Path.Combine(pStyleFolder, eColorId + "_" + photoID + "_" + sex + "_" + sideName + "_0158_0197_B2C.jpg"), 158, 197, pbackup, psharp);
                                            editimage.Edit(fi.FullName, Path.Combine(pStyleFolder, eColorId + "_" + photoID + "_" + sex + "_" + sideName + "_0400_0530.jpg"), 400, 530, pbackup, psharp);
                                        }
                                    }
                                }
                                // Records an upload-delete entry with channel value 10 for the
                                // output prefix folder\color_type_sex_side, without size or
                                // extension, so all sizes of that image share one record.
                                Processphoto_UploadToMall_delete(10, pStyleFolderSECOND + "\\" + colorCode + "_" + photoID + "_" + sex + "_" + sideName, string.Empty);
                                if (!string.IsNullOrEmpty(pStyleFolder))
                                {
                                    // eaStyleId equals eColorId whenever a split product was
                                    // found, so this prefix matches the split-product file names.
                                    Processphoto_UploadToMall_delete(10, pStyleFolder + "\\" + eaStyleId + "_" + photoID + "_" + sex + "_" + sideName, string.Empty);
                                }
                                // With REMOVEPATH Y each processed source is logged and handed to
                                // RemoveImage with a destination under the server source path; any
                                // other value leaves the source where it is.
                                string removepath = ConfigurationManager.AppSettings["REMOVEPATH"].ToString();
                                if (removepath == "Y")
                                {
                                    string serverPath = ConfigurationManager.AppSettings["PhotoProductSourcePath"].ToString();
                                    string jobPath = ConfigurationManager.AppSettings["PhotoJobPath"].ToString();
                                    // Replace swaps every occurrence of the job path text, not
                                    // only a leading one; the log records the server-side path
                                    // only when a file already exists there.
                                    if (File.Exists(fi.FullName.Replace(jobPath, serverPath)))
                                    {
                                        ExecuteProcedure("prossphoto_log", SourceStyleIDdFolder, colorCode, fi.FullName, fi.FullName.Replace(jobPath, serverPath));
                                    }
                                    else
                                    {
                                        ExecuteProcedure("prossphoto_log", SourceStyleIDdFolder, colorCode, fi.FullName, string.Empty);
                                    }
                                    string NASPath = ConfigurationManager.AppSettings["floderpath"].ToString();
                                    string epath = string.Empty;
                                    // epath maps the output folder into the server source tree by
                                    // replacing the floderpath text with PhotoProductSourcePath
                                    // and is created if missing.
                                    epath = pStyleFolderSECOND.Replace(NASPath, serverPath);
                                    string pstypath = string.Empty;
                                    pstypath = serverPath + EashopId;
                                    if (!Directory.Exists(epath))
                                    {
                                        Directory.CreateDirectory(epath);
                                    }
                                    if (!string.IsNullOrEmpty(EashopId))
                                    {
                                        if (!Directory.Exists(pstypath))
                                        {
                                            Directory.CreateDirectory(pstypath);
                                        }
                                        // For a split product the raw file is also copied,
                                        // overwriting, into the linked style's server folder with
                                        // its color swapped: phcolr + eColorId + the name from its
                                        // ninth character on. Example: PHCOLR12C.JPG with eColorId
                                        // 45 becomes phcolr45C.JPG.
                                        string phPath = pstypath + "\\phcolr" + eColorId + fi.Name.Substring(8);
                                        File.Copy(fi.FullName, phPath, true);
                                    }
                                    editimage.RemoveImage(fi.FullName, epath + "\\" + fi.Name);
                                }
                            }
                            catch (Exception error)
                            {
                                // A failure for one file is logged with its full path and the loop
                                // moves to the next file; outputs already written for it stay.
                                ExecuteProcedure("photoSaveLog", fi.FullName, error.Message);
                            }
                    }
                    // The source folder is removed only when no .jpg remains; all other files in
                    // it are deleted first because Directory.Delete without recursion fails on a
                    // non-empty folder.
                    sources = Directory.GetFiles(sourceStyleFolder, "*.jpg");
 
                    if (sources.Length==0)
                    {
                        sources = Directory.GetFiles(sourceStyleFolder, "*.*");
                        foreach (string file in sources)
                        {
                            File.Delete(file);
                        }
                        Directory.Delete(sourceStyleFolder);
                    }
                }
                int iremoveChannel = 10;
                string tdescPath = string.Empty;
                string tDesc = @"\\photoserver.example\productphoto\VJIAHTML\";
                string[] removeFile = null;
                if (checkStyle)
                {

                    tdescPath = SourceStyleIDdFolder.Substring(0, 8) + "*desc.jpg";
                    removeFile = Directory.GetFiles(tDesc, tdescPath);
                    for (int ij = 0; ij < removeFile.Length; ij++)
                    {
                        Processphoto_UploadToMall_delete(iremoveChannel, removeFile[ij], string.Empty);
                    }
                    tdescPath = SourceStyleIDdFolder.Substring(0, 8) + "*detalimg.jpg";
                    removeFile = Directory.GetFiles(tDesc, tdescPath);
                    for (int ij = 0; ij < removeFile.Length; ij++)
                    {
                        Processphoto_UploadToMall_delete(iremoveChannel, removeFile[ij], string.Empty);
                    }
                }
                DBClient.NonQuery(String.Format("photoSaveLog '{0}',N'{1}'", SourceStyleIDdFolder, "结束冲图"), eshopConn); 
            }
        }
        #endregion

        #region 生成EAPackage原图
        /// <summary>
        /// 生成EA原图
        /// </summary>
        private void GenPackagePhoto(string psource, string ptarget, bool pbackup, bool psharp, bool waterMark)
        {
            //文件位置
            if (!Directory.Exists(psource))
            {
                Directory.CreateDirectory(psource);
            }
            if (!Directory.Exists(ptarget))
            {
                Directory.CreateDirectory(ptarget);
            }
            // For each queued 12-character package name, reads pak*.jpg from psource\name\SEL and
            // writes sized copies into ptarget + PAK + name, creating that folder per file.
            string pStyleFolder = string.Empty;
            string pStyleFolderSECOND = string.Empty;
            string colorCode = string.Empty;
            string iMode = string.Empty;
            string view = string.Empty;
            string sideName = string.Empty;
            string[] SourceStyleIDdFolderList = _StyleList.ToArray();
            foreach (string SourceStyleIDdFolder in SourceStyleIDdFolderList)
            {
                // Entries that are not 12 characters, such as 11-character style names left in the
                // queue, are skipped.
                if (SourceStyleIDdFolder.Trim().Length != 12)
                    continue;
                pStyleFolder = psource + "\\" + SourceStyleIDdFolder + "\\SEL"; //EA 图片
                if (Directory.Exists(pStyleFolder))
                {
                    //获取所有图片
                    string[] sources = Directory.GetFiles(pStyleFolder, "pak*.jpg");
                    ExecuteProcedure("photoSaveLog", SourceStyleIDdFolder, "开始冲图,共" + sources.Length.ToString() + "张");
                    foreach (string source in sources)
                    {
                        try
                        {
                            FileInfo fi = new FileInfo(source);
                            // Names are parsed by position: characters 1-3 become colorCode, 5 the
                            // mode, 7 the view and 9 the side. Because the pattern is pak*.jpg,
                            // colorCode is always pak in some letter case; pak_1_2_3.jpg gives
                            // mode 1, view 2, side 3 and outputs such as pak1_2_3_0200_0200.jpg.
                            colorCode = fi.Name.Trim().Substring(0, 3);  //Color id
                            iMode = fi.Name.Trim().Substring(4, 1); // 性别
                            view = fi.Name.Trim().Substring(6, 1);  //view id
                            sideName = fi.Name.Trim().Substring(8, 1);  //look scoll or book id
                            pStyleFolderSECOND = ptarget + "PAK" + SourceStyleIDdFolder;
                            if (!Directory.Exists(pStyleFolderSECOND))
                            {
                                Directory.CreateDirectory(pStyleFolderSECOND);
                            }
                            if (waterMark)
                            {
                                ImageEditorNew editimage = new ImageEditorNew();
                                editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + iMode + "_" + view + "_" + sideName + "_0190_0237_PAIPAI.jpg"), 190, 237, pbackup, psharp, @"\\photoserver.example\PhotoSource\WaterMark\0190_0237_PAIPAI.png");
                                editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + iMode + "_" + view + "_" + sideName + "_0300_0375_PAIPAI.jpg"), 300, 375, pbackup, psharp, @"\\photoserver.example\PhotoSource\WaterMark\0300_0375_PAIPAI.png");
                                editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + iMode + "_" + view + "_" + sideName + "_0400_0500_PAIPAI.jpg"), 400, 500, pbackup, psharp, @"\\photoserver.example\PhotoSource\WaterMark\0400_0500_PAIPAI.png");
                                editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + iMode + "_" + view + "_" + sideName + "_0040_0050.jpg"), 40, 50, pbackup, psharp);
                                editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + iMode + "_" + view + "_" + sideName + "_0045_0056.jpg"), 45, 56, pbackup, psharp);
                                editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + iMode + "_" + view + "_" + sideName + "_0056_0070.jpg"), 56, 70, pbackup, psharp);
                                editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + iMode + "_" + view + "_" + sideName + "_0065_0081.jpg"), 65, 81, pbackup, psharp);
                                editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + iMode + "_" + view + "_" + sideName + "_0075_0093.jpg"), 75, 93, pbackup, psharp);
                                editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + iMode + "_" + view + "_" + sideName + "_0090_0112.jpg"), 90, 112, pbackup, psharp, @"\\photoserver.example\PhotoSource\WaterMark\0090_0112.png");
                                editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + iMode + "_" + view + "_" + sideName + "_0096_0120.jpg"), 96, 120, pbackup, psharp, @"\\photoserver.example\PhotoSource\WaterMark\0096_0120.png");
                                editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + iMode + "_" + view + "_" + sideName + "_0100_0125.jpg"), 100, 125, pbackup, psharp, @"\\photoserver.example\PhotoSource\WaterMark\0100_0125.png");
                                editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + iMode + "_" + view + "_" + sideName + "_0108_0135.jpg"), 108, 135, pbackup, psharp, @"\\photoserver.example\PhotoSource\WaterMark\0108_0135.png");
                                editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + iMode + "_" + view + "_" + sideName + "_0115_0144.jpg"), 115, 144, pbackup, psharp, @"\\photoserver.example\PhotoSource\WaterMark\0115_0144.png");
                                editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + iMode + "_" + view + "_" + sideName + "_0130_0162.jpg"), 130, 162, pbackup, psharp, @"\\photoserver.example\PhotoSource\WaterMark\0130_0162.png");
                                editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + iMode + "_" + view + "_" + sideName + "_0135_0168.jpg"), 135, 168, pbackup, psharp, @"\\photoserver.example\PhotoSource\WaterMark\0135_0168.png");
                                editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + iMode + "_" + view + "_" + sideName + "_0150_0188.jpg"), 150, 188, pbackup, psharp, @"\\photoserver.example\PhotoSource\WaterMark\0150_0188.png");
                                editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + iMode + "_" + view + "_" + sideName + "_0158_0197.jpg"), 158, 197, pbackup, psharp, @"\\photoserver.example\PhotoSource\WaterMark\0158_0197.png");
                                editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + iMode + "_" + view + "_" + sideName + "_0176_0220.jpg"), 176, 220, pbackup, psharp, @"\\photoserver.example\PhotoSource\WaterMark\0176_0220.png");
                                editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + iMode + "_" + view + "_" + sideName + "_0190_0237.jpg"), 190, 237, pbackup, psharp, @"\\photoserver.example\PhotoSource\WaterMark\0190_0237.png");
                                editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + iMode + "_" + view + "_" + sideName + "_0237_0291.jpg"), 237, 291, pbackup, psharp);
                                editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + iMode + "_" + view + "_" + sideName + "_0240_0300.jpg"), 240, 300, pbackup, psharp, @"\\photoserver.example\PhotoSource\WaterMark\0240_0300.png");
                                editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + iMode + "_" + view + "_" + sideName + "_0250_0313.jpg"), 250, 313, pbackup, psharp, @"\\photoserver.example\PhotoSource\WaterMark\0250_0313.png");
                                editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + iMode + "_" + view + "_" + sideName + "_0280_0351.jpg"), 280, 351, pbackup, psharp, @"\\photoserver.example\PhotoSource\WaterMark\0280_0351.png");
                                editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + iMode + "_" + view + "_" + sideName + "_0300_0375.jpg"), 300, 375, pbackup, psharp, @"\\photoserver.example\PhotoSource\WaterMark\0300_0375.png");
                                editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + iMode + "_" + view + "_" + sideName + "_0352_0440.jpg"), 352, 440, pbackup, psharp, @"\\photoserver.example\PhotoSource\WaterMark\0352_0440.png");
                                editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + iMode + "_" + view + "_" + sideName + "_0400_0500.jpg"), 400, 500, pbackup, psharp, @"\\photoserver.example\PhotoSource\WaterMark\0400_0500.png");
                                editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + iMode + "_" + view + "_" + sideName + "_0800_1000.jpg"), 800, 1000, pbackup, psharp, @"\\photoserver.example\PhotoSource\WaterMark\0800_1000.png");

                                editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + iMode + "_" + view + "_" + sideName + "_0400_0500_B2C.jpg"), 400, 500, pbackup, psharp, @"\\photoserver.example\PhotoSource\WaterMark\0400_0500_B2C.png");
                                editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + iMode + "_" + view + "_" + sideName + "_0158_0197_B2C.jpg"), 158, 197, pbackup, psharp, @"\\photoserver.example\PhotoSource\WaterMark\0158_0197_B2C.png");
                                editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + iMode + "_" + view + "_" + sideName + "_1000_1000_B2C.jpg"), 1000, 1000, pbackup, psharp, ImageEditorNew.PictureEditMode.DisortedCenter, @"\\photoserver.example\PhotoSource\WaterMark\1000_1000_B2C.png");
                                editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + iMode + "_" + view + "_" + sideName + "_0500_0500_B2C.jpg"), 500, 500, pbackup, psharp, ImageEditorNew.PictureEditMode.DisortedCenter, @"\\photoserver.example\PhotoSource\WaterMark\0500_0500_B2C.png");

                            }
                            else
                            {
                                GC.Collect();  
                                ImageEditorNew editimage = new ImageEditorNew();
                                ExecuteProcedure("photoSaveLog", SourceStyleIDdFolder, "开始冲图" + pStyleFolderSECOND);
                                editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + iMode + "_" + view + "_" + sideName + "_0200_0200.jpg"), 200, 200, pbackup, psharp);
                                editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + iMode + "_" + view + "_" + sideName + "_0375_0375.jpg"), 375, 375, pbackup, psharp);          
                                editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + iMode + "_" + view + "_" + sideName + "_0500_0500.jpg"), 500, 500, pbackup, psharp);
                                editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + iMode + "_" + view + "_" + sideName + "_1000_1000.jpg"), 1000, 1000, pbackup, psharp);
                                editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + iMode + "_" + view + "_" + sideName + "_0150_0205_B2C.jpg"), 150, 205, pbackup, psharp, ImageEditorNew.PictureEditMode.DisortedCenter);
                                editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + iMode + "_" + view + "_" + sideName + "_0400_0460_B2C.jpg"), 400, 460, pbackup, psharp, ImageEditorNew.PictureEditMode.DisortedCenter);
                                editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + iMode + "_" + view + "_" + sideName + "_0068_0068_B2C.jpg"), 68, 68, pbackup, psharp);
                                editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + iMode + "_" + view + "_" + sideName + "_0800_0800_B2C.jpg"), 800, 800, pbackup, psharp);
                                editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + iMode + "_" + view + "_" + sideName + "_0190_0237_PAIPAI.jpg"), 190, 237, pbackup, psharp);
                                editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + iMode + "_" + view + "_" + sideName + "_0300_0375_PAIPAI.jpg"), 300, 375, pbackup, psharp);
                                editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + iMode + "_" + view + "_" + sideName + "_0400_0500_PAIPAI.jpg"), 400, 500, pbackup, psharp);
                                editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + iMode + "_" + view + "_" + sideName + "_0500_0500_PAIPAI.jpg"), 500, 500, pbackup, psharp);
                                editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + iMode + "_" + view + "_" + sideName + "_1000_1000_PAIPAI.jpg"), 1000, 1000, pbackup, psharp);
                                editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + iMode + "_" + view + "_" + sideName + "_0040_0050.jpg"), 40, 50, pbackup, psharp);
                                editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + iMode + "_" + view + "_" + sideName + "_0045_0056.jpg"), 45, 56, pbackup, psharp);
                                editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + iMode + "_" + view + "_" + sideName + "_0056_0070.jpg"), 56, 70, pbackup, psharp);
                                editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + iMode + "_" + view + "_" + sideName + "_0065_0081.jpg"), 65, 81, pbackup, psharp);
                                editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + iMode + "_" + view + "_" + sideName + "_0075_0093.jpg"), 75, 93, pbackup, psharp);
                                editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + iMode + "_" + view + "_" + sideName + "_0090_0112.jpg"), 90, 112, pbackup, psharp);
                                editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + iMode + "_" + view + "_" + sideName + "_0096_0120.jpg"), 96, 120, pbackup, psharp);
                                editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + iMode + "_" + view + "_" + sideName + "_0100_0125.jpg"), 100, 125, pbackup, psharp);
                                editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + iMode + "_" + view + "_" + sideName + "_0108_0135.jpg"), 108, 135, pbackup, psharp);
                                editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + iMode + "_" + view + "_" + sideName + "_0115_0144.jpg"), 115, 144, pbackup, psharp);
                                editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + iMode + "_" + view + "_" + sideName + "_0130_0162.jpg"), 130, 162, pbackup, psharp);
                                editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + iMode + "_" + view + "_" + sideName + "_0135_0168.jpg"), 135, 168, pbackup, psharp);
                                editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + iMode + "_" + view + "_" + sideName + "_0150_0188.jpg"), 150, 188, pbackup, psharp);
                                editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + iMode + "_" + view + "_" + sideName + "_0158_0197.jpg"), 158, 197, pbackup, psharp);
                                editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + iMode + "_" + view + "_" + sideName + "_0176_0220.jpg"), 176, 220, pbackup, psharp);
                                editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + iMode + "_" + view + "_" + sideName + "_0190_0237.jpg"), 190, 237, pbackup, psharp);
                                editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + iMode + "_" + view + "_" + sideName + "_0237_0291.jpg"), 237, 291, pbackup, psharp);
                                editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + iMode + "_" + view + "_" + sideName + "_0240_0300.jpg"), 240, 300, pbackup, psharp);
                                editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + iMode + "_" + view + "_" + sideName + "_0250_0313.jpg"), 250, 313, pbackup, psharp);
                                editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + iMode + "_" + view + "_" + sideName + "_0280_0351.jpg"), 280, 351, pbackup, psharp);
                                editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + iMode + "_" + view + "_" + sideName + "_0300_0375.jpg"), 300, 375, pbackup, psharp);
                                editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + iMode + "_" + view + "_" + sideName + "_0352_0440.jpg"), 352, 440, pbackup, psharp);
                                editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + iMode + "_" + view + "_" + sideName + "_0400_0500.jpg"), 400, 500, pbackup, psharp);
                                editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + iMode + "_" + view + "_" + sideName + "_0800_1000.jpg"), 800, 1000, pbackup, psharp);
                                editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + iMode + "_" + view + "_" + sideName + "_0400_0500_B2C.jpg"), 400, 500, pbackup, psharp);
                                editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + iMode + "_" + view + "_" + sideName + "_0158_0197_B2C.jpg"), 158, 197, pbackup, psharp);
                                editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + iMode + "_" + view + "_" + sideName + "_0400_0530.jpg"), 400, 530, pbackup, psharp);
                                editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + iMode + "_" + view + "_" + sideName + "_0520_0520.jpg"), 520, 520, pbackup, psharp);
                                // These nine outputs use a compact name of color, mode, a digit
                                // 0-8 and the side; the file above gives pak103.jpg at 46x69
                                // through pak183.jpg at 64x96.
                                editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + iMode + "0" + sideName + ".jpg"), 46, 69, pbackup, psharp);
                                editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + iMode + "1" + sideName + ".jpg"), 96, 144, pbackup, psharp);
                                editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + iMode + "2" + sideName + ".jpg"), 160, 240, pbackup, psharp);
                                editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + iMode + "3" + sideName + ".jpg"), 243, 356, pbackup, psharp);
                                editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + iMode + "4" + sideName + ".jpg"), 260, 390, pbackup, psharp);
                                editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + iMode + "5" + sideName + ".jpg"), 420, 630, pbackup, psharp);
                                editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + iMode + "6" + sideName + ".jpg"), 800, 1200, pbackup, psharp);
                                editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + iMode + "7" + sideName + ".jpg"), 340, 510, pbackup, psharp);
                                editimage.Edit(fi.FullName, Path.Combine(pStyleFolderSECOND, colorCode + iMode + "8" + sideName + ".jpg"), 64, 96, pbackup, psharp);
                                // Two of the new files are recorded with
                                // Processphoto_UploadToMall, not the delete variant used by the
                                // other generators, with channel value 10.
                                int iremoveChannel = 10;
                        
                                string removePackagePath = Path.Combine(pStyleFolderSECOND, colorCode + iMode + "_" + view + "_" + sideName + "_0500_0500.jpg");
                                Processphoto_UploadToMall(iremoveChannel, removePackagePath, string.Empty);
                                removePackagePath = Path.Combine(pStyleFolderSECOND, colorCode + iMode + "_" + view + "_" + sideName + "_0300_0375.jpg");
                                Processphoto_UploadToMall(iremoveChannel, removePackagePath, string.Empty);
                                editimage = null;

                            }
                        }
                        catch (Exception error)
                        {
                            // A failure logs the source path and continues with the next pak file.
                            ExecuteProcedure("photoSaveLog", "冲图失败" + source, error.Message);
                        }
                    }
                }
                // The end entry is logged for every queued package, even when its SEL folder did
                // not exist.
                ExecuteProcedure("photoSaveLog", SourceStyleIDdFolder, "结束冲图");
            }
        }
        #endregion 
        #region 生成MeTee原图
        /// <summary>
        /// 生成MeTee原图
        /// </summary>
        private void GenMeTeePictures(string styleId)
        {
            // Derives square resizes from existing XX_6_2_?_0352_0352.jpg files in the style's
            // output folder: for each size S it keeps the first nine characters of the name and
            // appends S_S.jpg. Example: XX_6_2_a_0352_0352.jpg with size 0100 gives
            // XX_6_2_a_0100_0100.jpg at 100x100. A style without an output folder is skipped.
            ImageEditorNew editimage = new ImageEditorNew();
            string pStyleFolder = ConfigurationManager.AppSettings["PhotoProductPath"].ToString();
            List<string> styleidList = new List<string>();
            styleidList.Add(styleId);
            List<string> sizeList = new List<string>();
            sizeList.Add("0040");
            sizeList.Add("0045");
            sizeList.Add("0056");
            sizeList.Add("0065");
            sizeList.Add("0075");
            sizeList.Add("0090");
            sizeList.Add("0096");
            sizeList.Add("0100");
            sizeList.Add("0108");
            sizeList.Add("0135");
            sizeList.Add("0158");
            sizeList.Add("0176");
            sizeList.Add("0190");
            sizeList.Add("0240");
            sizeList.Add("0250");
            sizeList.Add("0300");
            foreach (string sId in styleidList)
            {
                string _pStyleFolder = Path.Combine(pStyleFolder, sId);//EA 图片
                if (!Directory.Exists(_pStyleFolder))
                {
                }
                else
                {

                    string[] files = Directory.GetFiles(_pStyleFolder, "XX_6_2_?_0352_0352.jpg");
                    foreach (string source in files)
                    {
                        foreach (string size in sizeList)
                        {
                            //save a pic
                            string fileName = Path.GetFileName(source);
                            // The first nine characters are the fixed prefix plus the side
                            // character and its underscore, so each size writes a sibling file
                            // next to the 0352 source.
                            fileName = fileName.Substring(0, 9) + size + "_" + size + ".jpg";
                            fileName = Path.Combine(_pStyleFolder, fileName);
                            editimage.Edit(source, fileName, int.Parse(size), int.Parse(size), true);
                        }
                    }
                }
            }
        }
        #endregion
        #region 冲POSTER 图片
        /// <summary>
        /// 读取冲图文件夹款式并存入图片服务器
        /// </summary>
        public void ReadPosterInFS()
        {
            // Same scan and day cache as ReadFs, but with a wider window and only the poster pass.
            string watermarkstyleid = "????????00?";
            string sourcepath = ConfigurationManager.AppSettings["PhotoProductSourcePath"].ToString();
            string targetpath = ConfigurationManager.AppSettings["PhotoProductPath"].ToString();
            DateTime date;
            date = new DateTime();
            if (date.CompareTo(DateTime.MinValue) == 0)
                date = DateTime.Today;
            // The cutoff becomes today's midnight minus 180 days, so any folder created or written
            // in roughly the last six months is queued unless today's cache already holds it
            // unchanged.
            date = date.AddDays(-180);
            string[] Folders = Directory.GetDirectories(sourcepath, watermarkstyleid);
            foreach (string Folder in Folders)
            {
                string styleFolder = Tiger.Common.SystemFunction.Right(Folder, 11);
                bool saveFolder = true;
                foreach (PhotoFile photofile in FolderControll)
                {
                    if (photofile.styleid == styleFolder && photofile.modifydate == Directory.GetLastWriteTime(Folder))
                    {
                        saveFolder = false;
                        break;
                    }
                    else
                    {
                        saveFolder = true;
                    }
                }
                if (saveFolder)
                {
                    if (Directory.GetCreationTime(Folder).CompareTo(date) > 0 || Directory.GetLastWriteTime(Folder).CompareTo(date) > 0)
                    {
                        _StyleList.Add(styleFolder);
                        FolderControll.Add(new PhotoFile(styleFolder, "", Directory.GetLastWriteTime(Folder)));
                    } 
                }
            }
            GenPosterPhoto(sourcepath, targetpath, false, false, false);
            _StyleList.Clear();
        }

        /// <summary>
        /// 指定款式生成Poster图
        /// </summary>
        public void ReadPosterInFS(string styleID)
        {
            // No date, cache or length check here; GenPosterPhoto skips a styleID that is not 11
            // characters.
            string sourcepath = ConfigurationManager.AppSettings["PhotoProductSourcePath"].ToString();
            string targetpath = ConfigurationManager.AppSettings["PhotoProductPath"].ToString();
            _StyleList.Add(styleID); 
            GenPosterPhoto(sourcepath, targetpath, false, false, false);
            _StyleList.Clear();
        }

        /// <summary>
        /// For each queued 11-character style, processes SEAL* files, writes poster variants into
        /// target + style or a linked style's folder, records upload deletions, optionally hands
        /// sources to RemoveImage, and removes the source folder once no .jpg remains.
        /// </summary>
        private void GenPosterPhoto(string source, string target, bool backup, bool sharp, bool waterMark)
        {
            if (!Directory.Exists(source))
            {
                Directory.CreateDirectory(source);
            }
            if (!Directory.Exists(target))
            {
                Directory.CreateDirectory(target);
            }
            string pStyleFolder = string.Empty;
            string targetStyleFolder = string.Empty;
            string fileName = string.Empty;
            string[] SourceFolderList = _StyleList.ToArray();
            string pngName = string.Empty;
            foreach (string SourceFolder in SourceFolderList)
            {
                if (SourceFolder.Trim().Length!=11)
                    continue;
                string cstyleid = string.Empty;
                // The style name is appended to source without a separator, so
                // PhotoProductSourcePath has to end with one here, unlike in GenEshopPhoto, which
                // inserts a backslash itself.
                pStyleFolder = source + SourceFolder;
                bool checkstyle = false;
                if (Directory.Exists(pStyleFolder))
                {
                    string[] files = Directory.GetFiles(pStyleFolder, "SEAL*");
                    ExecuteProcedure("photoSaveLog", SourceFolder, "开始冲图,共" + files.Length.ToString() + "张");
                    // fn_delposter runs once per style before any file is processed, even when no
                    // SEAL file exists.
                    ExecuteProcedure("fn_delposter", SourceFolder);
                    foreach (string file in files)
                    {
                        FileInfo fi = new FileInfo(file);
                        fileName = fi.Name.Trim().ToUpper();
                        
                        targetStyleFolder = target + SourceFolder + "\\";
                        // pngName is the upper-cased name with .JPG removed; every Edit call below
                        // gets that extension-less target and one width value.
                        pngName = fileName.Replace(".JPG", "");
                        checkstyle = true;
                        DataTable photorLink = GetProcedureData("es_photojob_getstyle", SourceFolder.Substring(0,8)).Tables[0];
                        if (photorLink != null && photorLink.Rows.Count > 0)
                            cstyleid = photorLink.Rows[0][0].ToString().Trim();
                        // The linked-style lookup is repeated per file; the linked folder path has
                        // no trailing backslash, and later uses append one themselves.
                        if (!string.IsNullOrEmpty(cstyleid) && cstyleid != SourceFolder)
                        {
                            targetStyleFolder = target + cstyleid ;
                            if (!Directory.Exists(targetStyleFolder))
                            {
                                Directory.CreateDirectory(targetStyleFolder);
                            } 
                        }

                        // The image is opened before the try and disposed on both the success and
                        // the failure path; an Image loaded from a path holds the file open until
                        // Dispose, which therefore runs before RemoveImage. If FromFile throws,
                        // the exception leaves GenPosterPhoto.
                        Image image = Image.FromFile(fi.FullName, false);
                        if (!Directory.Exists(targetStyleFolder))
                        {
                            Directory.CreateDirectory(targetStyleFolder);
                        }
                        try
                        {
                            ImageEditorNew editimage = new ImageEditorNew();
                            //编辑pic
                            editimage.Edit(fi.FullName, Path.Combine(targetStyleFolder, pngName), 720);
                            editimage.Edit(fi.FullName, Path.Combine(targetStyleFolder, pngName), 700);
                            editimage.Edit(fi.FullName, Path.Combine(targetStyleFolder, pngName), 930);
                            editimage.Edit(fi.FullName, Path.Combine(targetStyleFolder, pngName), 750);
                            editimage.Edit(fi.FullName, Path.Combine(targetStyleFolder, pngName), 740);
                            image.Dispose();
                            Processphoto_UploadToMall_delete(10, targetStyleFolder + "\\" + pngName, string.Empty);
                            string removepath = ConfigurationManager.AppSettings["REMOVEPATH"].ToString();
                            // Same REMOVEPATH handling as in GenEshopPhoto, logging with the fixed
                            // code SE in place of a color.
                            if (removepath == "Y")
                            {
                                string serverPath = ConfigurationManager.AppSettings["PhotoProductSourcePath"].ToString();
                                string jobPath = ConfigurationManager.AppSettings["PhotoJobPath"].ToString();
                                if (File.Exists(fi.FullName.Replace(jobPath, serverPath)))
                                {
                                    ExecuteProcedure("prossphoto_log", SourceFolder, "SE", fi.FullName, fi.FullName.Replace(jobPath, serverPath));
                                }
                                else
                                {
                                    ExecuteProcedure("prossphoto_log", SourceFolder, "SE", fi.FullName, string.Empty);
                                }
                            
                                string NASPath = ConfigurationManager.AppSettings["floderpath"].ToString();
                                string epath = string.Empty;
                                epath = targetStyleFolder.Replace(NASPath, serverPath);
                                if (!Directory.Exists(epath))
                                {
                                    Directory.CreateDirectory(epath);
                                }
                                editimage.RemoveImage(fi.FullName,epath + "\\"+fi.Name);
                            }
                        }
                        catch (Exception error)
                        {
                            image.Dispose();
                            ExecuteProcedure("photoSaveLog", fi.FullName, error.Message);
                        }
                    }
                    files = Directory.GetFiles(pStyleFolder, "*.jpg");
                    if (files.Length == 0)
                    {
                        files = Directory.GetFiles(pStyleFolder, "*.*");
                        foreach (string file in files)
                        {
                            File.Delete(file);
                        }
                        Directory.Delete(pStyleFolder);
                    }
                }
                // The desc file lookup runs for every queued style, but upload deletions for desc
                // and poster files are recorded only when at least one SEAL file was seen.
                int iremoveChannel = 10;
                string posterstr = SourceFolder.Substring(0, 8) + "*desc.jpg";
                string poster = @"\\photoserver.example\" + "productphoto\\" + "VJIAHTML\\";
                string[] removeFile = Directory.GetFiles(poster, posterstr);
                if (checkstyle)
                {
                    for (int k = 0; k < removeFile.Length; k++)
                    {
                        Processphoto_UploadToMall_delete(iremoveChannel, removeFile[k], string.Empty);
                    }
                    posterstr = SourceFolder.Substring(0, 8) + "*poster.jpg";
                    removeFile = Directory.GetFiles(poster, posterstr);
                    for (int k = 0; k < removeFile.Length; k++)
                    {
                        Processphoto_UploadToMall_delete(iremoveChannel, removeFile[k], string.Empty);
                    }
                }
            }
        }

        #endregion
        #region 冲TAOBAO PHOTO
        /// <summary>
        /// 检查水印是否存在 存在就拷贝，不存在就生成
        /// </summary>
        /// <param name="styleIDColr"></param>
        /// <param name="sourcefile"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="sort"></param>
        /// <param name="waterMark"></param>
        /// <returns></returns>
        public string GenTaobaoPhoto(string styleIDColr, string sourcefile, int width, int height, int sort, bool waterMark, string site="TAOBAO", string tbsplitstyle="")
        {
            // Produces one channel image and returns its path, or sourcefile if anything inside
            // the try throws. The watermark path and useLogo come from
            // UMProduct_GetStyleWaterMarkFileII for the channel style, size and site. Widths 500,
            // 750, 800 and 1000 each have watermark and plain variants; any other width returns an
            // empty string.
            string styleid = styleIDColr.Substring(0, 11);
            FileInfo fi = new FileInfo(sourcefile);

            int iMode = 1;
            if (!Directory.Exists(fi.DirectoryName))
            {
                Directory.CreateDirectory(fi.DirectoryName);
            }
            string taobaoPath = string.Empty;
            string result = string.Empty;
            // This lookup runs before the try, so a null scalar or a non-numeric value throws to
            // the caller instead of returning sourcefile.
            iMode = int.Parse(GetProcedureScalar("UMProduct_GetStyleWaterMark", styleid).ToString());
            // With a split style, the channel style is the split code plus the two color
            // characters at index 11-12 of styleIDColr. Example: split SP001 with ABCDEFGH00112
            // gives SP00112.
            string channelStyle = tbsplitstyle==""? styleIDColr:tbsplitstyle+styleIDColr.Substring(11,2);
            string channelSize = width.ToString();
            // For SS_0800_1200 files the size key is the height (1200), not the width.
            if (fi.FullName.Contains("SS_0800_1200"))
            {
                channelSize = height.ToString();
            }
            DataSet ds = GetProcedureData("UMProduct_GetStyleWaterMarkFileII", channelStyle, channelSize, site);
            bool useLogo = true;
            // A missing table, row or column falls into the catch, leaving no watermark path and
            // no logo.
            try
            {
                taobaoPath = ds.Tables[0].Rows[0]["picpath"].ToString();
                useLogo = ds.Tables[0].Rows[0]["useLogo"].ToString() == "Y";
            }
            catch
            {
                taobaoPath = string.Empty;
                useLogo = false;
            }

            // No watermark path means no watermarking, whatever the caller asked for.
            if (string.IsNullOrEmpty(taobaoPath))
                waterMark = false;
            // A relative path from the database is normalized: forward slashes become backslashes,
            // one leading backslash is dropped and the shared watermark folder is prefixed.
            // Example: /a/b.png becomes a\b.png under that folder. An empty path stays empty.
            if(!taobaoPath.Contains(@"\\photoserver.example\") && taobaoPath.Length != 0)
            {
                taobaoPath = taobaoPath.Replace("/", "\\");
                if (taobaoPath.Substring(0, 1) == "\\")
                {
                    taobaoPath = taobaoPath.Substring(1, taobaoPath.Length - 1);
                }
                taobaoPath = @"\\photoserver.example\PhotoSource\WaterMark\" + taobaoPath;
            }
            string otherwater500 = @"\\photoserver.example\workpage\TaobaoDesc\logo1.png";
            string otherwater800 = @"\\photoserver.example\workpage\TaobaoDesc\logo2.png";
            string tbbsxwater800 = @"\\photoserver.example\workpage\TaobaoDesc\logo3.png";
            string otherwater1200 = @"\\photoserver.example\workpage\TaobaoDesc\logo-1200.png";
            string otherwater750 = @"\\photoserver.example\workpage\TaobaoDesc\logo-750.png";
            // The site code compared case-insensitively here swaps in an alternate logo set; the
            // 750 logo is the same file in both sets.
            if (site.ToLower() == "tbbsx")
            {
                otherwater500 = @"\\photoserver.example\workpage\TaobaoDesc\bsx_logo1.png";
                otherwater800 = @"\\photoserver.example\workpage\TaobaoDesc\bsx_logo2.png";
                tbbsxwater800 = @"\\photoserver.example\workpage\TaobaoDesc\bsx_logo3.png";
                otherwater1200 = @"\\photoserver.example\workpage\TaobaoDesc\bsx_logo-1200.png";
                otherwater750 = @"\\photoserver.example\workpage\TaobaoDesc\logo-750.png";    
            }
            GC.Collect();
            ImageEditorNew editimage = new ImageEditorNew();
            try
            {
                if (waterMark)
                {
                    switch (width)
                    {
                        // With a logo, a 500 request is built from the sibling _0800_0800_B2C file
                        // at 800x800 through the service client, so the returned file is an
                        // 800x800 TAOBAO file, not a 500 one.
                        case 500:
                            if (useLogo)
                            {
                                string source = fi.FullName.Replace("_0500_0500.jpg", "_0800_0800_B2C.jpg");
                                string target = Path.Combine(fi.DirectoryName, "TAOBAO_" + sort + "_0800_0800.jpg");
                                using (DownLoadPhoto.DradaLio.DradaLioServiceClient client = new DownLoadPhoto.DradaLio.DradaLioServiceClient())
                                {
                                    client.PhotoAddWaterMarkII(source, target, taobaoPath, otherwater500, 800, 800, 512);
                                }
                                result = Path.Combine(fi.DirectoryName, "TAOBAO_" + sort + "_0800_0800.jpg");
                            }
                            else
                            {
                                editimage.Edit(fi.FullName, Path.Combine(fi.DirectoryName, "TAOBAO_" + sort + "_0500_0500.jpg"), width, height, false, false, taobaoPath);
                                result = Path.Combine(fi.DirectoryName, "TAOBAO_" + sort + "_0500_0500.jpg");
                            }
                            break;
                        // 750 first resizes to a 750x1000 intermediate, has the service write the
                        // II file from it, then deletes the intermediate. The logo path returns
                        // the II file; the plain path returns fi.FullName.
                        case 750:
                            if (useLogo)
                            {
                                string source = fi.FullName;
                                string target = Path.Combine(fi.DirectoryName, "TAOBAO_" + sort + "_0750_1000.jpg");
                                string temp = Path.Combine(fi.DirectoryName, "TAOBAO_" + sort + "II_0750_1000.jpg");
                                string temp1 = Path.Combine(fi.DirectoryName, "TAOBAO_" + sort + "III_0750_1000.jpg");
                                editimage.Edit(source, target, 750, 1000, false);
                                using (DownLoadPhoto.DradaLio.DradaLioServiceClient client = new DownLoadPhoto.DradaLio.DradaLioServiceClient())
                                {
                                    client.PhotoAddWaterMarkII(target, temp, taobaoPath, otherwater750, 750, 1000, 512);
                                }
                                File.Delete(target);
                                result = temp;
                            }
                            else
                            {
                                string source = fi.FullName;
                                string target = Path.Combine(fi.DirectoryName, "TAOBAO_" + sort + "_0750_1000.jpg");
                                string temp = Path.Combine(fi.DirectoryName, "TAOBAO_" + sort + "II_0750_1000.jpg");
                                editimage.Edit(source, target, 750, 1000, false);
                                using (DownLoadPhoto.DradaLio.DradaLioServiceClient client = new DownLoadPhoto.DradaLio.DradaLioServiceClient())
                                {
                                    client.PhotoAddWaterMarkII(target, temp, otherwater750, "", 750, 1000, 512);
                                }
                                File.Delete(target);
                                result = fi.FullName;
                            }
                            break;
                        // For SS_0800_1200 sources the logo path layers the 1200 logo into the III
                        // file, then the style watermark into II, and deletes III; with a split
                        // style every name gets _SP before .JPG.
                        case 800:
                            if (fi.FullName.Contains("SS_0800_1200"))
                            {
                                string saveFilePath = Path.Combine(fi.DirectoryName, "SS_0800_1200_B2CIII.JPG");
                                string saveFilePathII = Path.Combine(fi.DirectoryName, "SS_0800_1200_B2CII.JPG");
                                string saveFilePathIII = Path.Combine(fi.DirectoryName, "SS_0800_1200_B2C.JPG");
                                if (tbsplitstyle.Length > 0)
                                {
                                    saveFilePath = saveFilePath.Replace(".JPG", "_SP.JPG");
                                    saveFilePathII = saveFilePathII.Replace(".JPG", "_SP.JPG");
                                    saveFilePathIII = saveFilePathIII.Replace(".JPG", "_SP.JPG");
                                }
                                if (useLogo)
                                {

                                    editimage.Edit(fi.FullName, saveFilePath, width, height, false, false, otherwater1200);
                                    // Normalizes slashes and collapses a doubled backslash after
                                    // WaterMark before the path is handed to Edit.
                                    taobaoPath = taobaoPath.Replace(@"/", @"\").Replace(@"WaterMark\\", @"WaterMark\");
                                    editimage.Edit(saveFilePath, saveFilePathII, width, height, false, false, taobaoPath);
                                    File.Delete(saveFilePath);
                                }
                                else
                                {
                                    editimage.Edit(fi.FullName, saveFilePathII, width, height, false, false, taobaoPath);
                                }
                                FileInfo finew = new FileInfo(saveFilePathII);
                                // Re-encodes at quality 95, 90 and 85 while the file is 500000
                                // bytes or more; the q > 80 guard allows at most three passes.
                                // Example: 700000 bytes shrinking to 520000 at 95 and 480000 at 90
                                // stops after two passes.
                                int q = 95;
                                while ((finew.Length >= 500000) && (q > 80))
                                {
                                    ImageMagic.Instance.ConvertImage(saveFilePathII, saveFilePathIII, q);
                                    File.Delete(saveFilePathII);
                                    File.Move(saveFilePathIII, saveFilePathII);
                                    finew = new FileInfo(saveFilePathII);
                                    finew.Refresh();
                                    q = q - 5;
                                }
                                
                                result = saveFilePathII;
                            }
                            else
                            {
                                // The logo path leaves the whole 800x800 output to the service;
                                // only the plain path below checks the size.
                                if (useLogo)
                                {
                                    string target = Path.Combine(fi.DirectoryName, "TAOBAO_" + sort + "_0800_0800.jpg");
                                    using (DownLoadPhoto.DradaLio.DradaLioServiceClient client = new DownLoadPhoto.DradaLio.DradaLioServiceClient())
                                    {
                                        client.PhotoAddWaterMarkII(fi.FullName, target, taobaoPath, otherwater800, width, height, 512);
                                    }
                                }
                                else
                                {
                                    editimage.Edit(fi.FullName, Path.Combine(fi.DirectoryName, "TAOBAO_" + sort + "_0800_0800.jpg"), width, height, false, false, taobaoPath);
                                    string target = Path.Combine(fi.DirectoryName, "TAOBAO_" + sort + "_0800_0800.jpg");
                                    string temp = Path.Combine(fi.DirectoryName, "temp_" + sort + "_0800_0800.jpg");
                                    FileInfo ficheck = new FileInfo(target);
                                    int q = 95;
                                    // Same three-pass shrink at 95, 90 and 85, but against 512000
                                    // bytes, going through the temp file and moving it back over
                                    // the target.
                                    while ((ficheck.Length >= 512000) && (q > 80))
                                    {
                                        ImageMagic.Instance.ConvertImage(target, temp, q);
                                        q = q - 5;
                                        File.Delete(target);
                                        File.Move(temp, target);
                                        ficheck = new FileInfo(target);
                                        ficheck.Refresh();
                                    }
                                }
                                result = Path.Combine(fi.DirectoryName, "TAOBAO_" + sort + "_0800_0800.jpg");
                            }
                            break;
                        // The logo path prefers the _0800_0800_B2C sibling and falls back to
                        // _0800_0800 when it is absent, writing an 800x800 file named with the
                        // upper-cased site.
                        case 1000:
                            if (useLogo)
                            {
                                string source = fi.FullName.Replace("_1000_1000.jpg", "_0800_0800_B2C.jpg");
                                if (!File.Exists(source))
                                {
                                    source = source.Replace("_0800_0800_B2C.jpg", "_0800_0800.jpg");
                                }
                                string target = Path.Combine(fi.DirectoryName, site.ToUpper() + "_" + sort + "_0800_0800.jpg");
                                if (tbsplitstyle.Length>0)
                                    target = Path.Combine(fi.DirectoryName, site.ToUpper() + "_" + sort + "_0800_0800_SP.jpg");
                                using (DownLoadPhoto.DradaLio.DradaLioServiceClient client = new DownLoadPhoto.DradaLio.DradaLioServiceClient())
                                {
                                    client.PhotoAddWaterMarkII(source, target, taobaoPath, otherwater500, 800, 800, 512);
                                }
                                result = Path.Combine(fi.DirectoryName, site.ToUpper() + "_" + sort + "_0800_0800.jpg");
                                if (tbsplitstyle.Length > 0)
                                    result = Path.Combine(fi.DirectoryName, site.ToUpper() + "_" + sort + "_0800_0800_SP.jpg");
                            }
                            else
                            {
                                // The plain 1000 path writes the site-named file, with _SP for a
                                // split style, and then shrinks it in the same three passes
                                // against 500000 bytes.
                                if (tbsplitstyle.Length > 0)
                                    editimage.Edit(fi.FullName, Path.Combine(fi.DirectoryName, site.ToUpper() + "_" + sort + "_1000_1000_SP.jpg"), width, height, false, false, taobaoPath);
                                else
                                    editimage.Edit(fi.FullName, Path.Combine(fi.DirectoryName, site.ToUpper() + "_" + sort + "_1000_1000.jpg"), width, height, false, false, taobaoPath);
                                string target = Path.Combine(fi.DirectoryName, site.ToUpper() + "_" + sort + "_1000_1000.jpg");
                                string temp = Path.Combine(fi.DirectoryName, "temp_" + sort + "_1000_1000.jpg");
                                if (tbsplitstyle.Length > 0)
                                {
                                    target = Path.Combine(fi.DirectoryName, site.ToUpper() + "_" + sort + "_1000_1000_SP.jpg");
                                    temp = Path.Combine(fi.DirectoryName, "temp_" + sort + "_1000_1000_SP.jpg");
                                }
                                FileInfo ficheck = new FileInfo(target);
                                int q = 95;
                                while ((ficheck.Length >= 500000) && (q > 80))
                                {
                                    ImageMagic.Instance.ConvertImage(target, temp, q);
                                    File.Delete(target);
                                    File.Move(temp, target);
                                    ficheck = new FileInfo(target);
                                    ficheck.Refresh();
                                    q = q - 5;
                                }
                                result = Path.Combine(fi.DirectoryName, site.ToUpper() + "_" + sort + "_1000_1000.jpg");
                                if (tbsplitstyle.Length > 0)
                                    result = Path.Combine(fi.DirectoryName, site.ToUpper() + "_" + sort + "_1000_1000_SP.jpg");
                                // File.Delete does not throw when the file is absent, so this
                                // cleanup of a _1 intermediate is harmless when none was written.
                                File.Delete(Path.Combine(fi.DirectoryName, site.ToUpper() + "_" + sort + "_1000_1000_1.jpg"));
                            }
                            break;
                    }
                    editimage = null;
                }
                else
                {
                    switch (width)
                    {
                        // Without watermark, 500 and 800 outputs are EqualWidth resizes named
                        // TAOBAO_sort_size.
                        case 500:
                            string target500 = Path.Combine(fi.DirectoryName, "TAOBAO_" + sort + "_0500_0500.jpg");
                            editimage.Edit(fi.FullName, target500, width, height, false, false, ImageEditorNew.PictureEditMode.EqualWidth);
                            result = target500;
                            break;

                        case 750:
                            if (useLogo)
                            {
                                string source = fi.FullName;
                                string target = Path.Combine(fi.DirectoryName, "TAOBAO_" + sort + "_0750_1000.jpg");
                                string temp = Path.Combine(fi.DirectoryName, "TAOBAO_" + sort + "II_0750_1000.jpg");
                                string temp1 = Path.Combine(fi.DirectoryName, "TAOBAO_" + sort + "III_0750_1000.jpg");
                                editimage.Edit(source, target, 750, 1000, false);
                                using (DownLoadPhoto.DradaLio.DradaLioServiceClient client = new DownLoadPhoto.DradaLio.DradaLioServiceClient())
                                {
                                    client.PhotoAddWaterMarkII(target, temp, taobaoPath, otherwater750, 750, 1000, 512);
                                }
                                File.Delete(target);
                                result = temp;
                            }
                            else
                            {
                                string source = fi.FullName;
                                string target = Path.Combine(fi.DirectoryName, "TAOBAO_" + sort + "_0750_1000.jpg");
                                string temp = Path.Combine(fi.DirectoryName, "TAOBAO_" + sort + "II_0750_1000.jpg");
                                editimage.Edit(source, target, 750, 1000, false);
                                using (DownLoadPhoto.DradaLio.DradaLioServiceClient client = new DownLoadPhoto.DradaLio.DradaLioServiceClient())
                                {
                                    client.PhotoAddWaterMarkII(target, temp,otherwater750,"", 750, 1000, 512);
                                }
                                File.Delete(target);
                                result = fi.FullName;
                            }
                            break;
                        case 800:
                            if (fi.FullName.Contains("SS_0800_1200"))
                            {
                                string saveFilePathIII = Path.Combine(fi.DirectoryName, "SS_0800_1200_B2C.JPG");
                                string source = fi.FullName;
                                FileInfo ficheck = new FileInfo(source);
                                int q = 95;
                                // An SS_0800_1200 source is shrunk in place: each pass writes the
                                // B2C file at the current quality and copies it back over the
                                // source; copy errors are caught and ignored, and the q > 80 guard
                                // still ends the loop.
                                while ((ficheck.Length >= 500000) && (q > 80))
                                {
                                    ImageMagic.Instance.ConvertImage(source, saveFilePathIII, q);
                                    q = q - 5;
                                    try
                                    {
                                        File.Delete(source);
                                        File.Copy(saveFilePathIII, source);
                                        
                                    }
                                    catch (Exception ex)
                                    {
                                        string err = ex.Message ;
                                    }
                                    
                                    ficheck = new FileInfo(source);
                                    ficheck.Refresh();
                                }
                                result = source;
                            }
                            else
                            {
                                editimage.Edit(fi.FullName, Path.Combine(fi.DirectoryName, "TAOBAO_" + sort + "_0800_0800.jpg"), width, height, false, false, ImageEditorNew.PictureEditMode.EqualWidth);
                                result = Path.Combine(fi.DirectoryName, "TAOBAO_" + sort + "_0800_0800.jpg");
                            }
                            break;
                        case 1000:
                            // Only this site code at sort position 1 gets the 500 logo overlay at
                            // 1000x1000; every other 1000 request becomes a TAOBAO file re-encoded
                            // at quality 95.
                            if (site == "PDD" && sort == 1)
                            {
                                editimage.Edit(fi.FullName, Path.Combine(fi.DirectoryName, "PDD_" + sort + "_1000_1000.jpg"), width, height, false, false, otherwater500);
                                result = Path.Combine(fi.DirectoryName, "PDD_" + sort + "_1000_1000.jpg");
                            }
                            else
                            {
                                ImageMagic.Instance.ConvertImage(fi.FullName, Path.Combine(fi.DirectoryName, "TAOBAO_" + sort + "_1000_1000.jpg"), 95);
                                result = Path.Combine(fi.DirectoryName, "TAOBAO_" + sort + "_1000_1000.jpg");
                            }
                            break;
                    }
                    editimage = null;
                }
                // After either branch an SS_0800_1200 source itself is shrunk in steps of 2:
                // quality 95, 93 and so on down to 81, at most eight passes, while it is 500000
                // bytes or more; with a split style the temp name gets _SP.
                if (fi.FullName.Contains("SS_0800_1200"))
                {
                    string saveFilePathIII = Path.Combine(fi.DirectoryName, "SS_0800_1200II.JPG");
                    if (tbsplitstyle.Length > 0)
                        saveFilePathIII = saveFilePathIII.Replace(".JPG","_SP.JPG");
                    fi.Refresh();
                    int q = 95;
                    while ((fi.Length >= 500000) && (q > 80))
                    {
                        ImageMagic.Instance.ConvertImage(sourcefile, saveFilePathIII, q);
                        q = q - 2;
                        File.Delete(sourcefile);
                        File.Move(saveFilePathIII, sourcefile);
                        fi.Refresh();
                    }
                }
                return result;
            }
            catch (Exception)
            {
                // On any failure the caller gets the untouched source path instead of a generated
                // one.
                editimage = null;
                return sourcefile;
            }

        }

        /// <summary>
        /// 压缩图片直至小于512000字节
        /// </summary>
        public bool CompressTaobaoPhoto(string result)
        {
            // Re-encodes the file onto itself at 95, 93 and so on down to 81 while it is 512000
            // bytes or more, then reports whether it ended below the limit; a file already under
            // the limit returns true unchanged.
            bool isCompressed = false;
            FileInfo fi = new FileInfo(result);
            int q = 95;
            while ((fi.Length >= 512000) && (q > 80))
            {
                ImageMagic.Instance.ConvertImage(result, result, q);
                fi = new FileInfo(result);
                fi.Refresh();
                q = q - 2;
            }
            fi = new FileInfo(result);
            if (fi.Length < 512000)
            {
                isCompressed = true;
            }
            return isCompressed;
        }

        /// <summary>
        /// 检查图片是否小于500000字节，否则压缩
        /// </summary>
        public bool IsValidPhotoForTaoBaoSize(string filepath, out string outputPath, int qualitity)
        {
            // Files under 500000 bytes pass unchanged with outputPath set to filepath. Larger ones
            // are optimized and re-encoded in place at the given quality; when still too large,
            // only paths containing PP or WW get one more try at quality minus 5. On failure
            // outputPath is empty and the file keeps its last re-encoded content.
            bool isValid = false;
            outputPath = string.Empty;
            FileInfo fi = new FileInfo(filepath);
            if (fi.Length >= 500000)
            {
                string source = filepath;
                string target = filepath;
                ImageMagic.Instance.OptimizerImage(source);
                ImageMagic.Instance.ConvertImage(source, target, qualitity);
                fi = new FileInfo(target);
                if (fi.Length >= 500000)
                {
                    // Source and target are the same path, so this retry re-encodes an already
                    // re-encoded file rather than the original.
                    if (source.Contains("PP") || source.Contains("WW"))
                    {
                        ImageMagic.Instance.ConvertImage(source, target, qualitity - 5);
                        fi = new FileInfo(target);
                        if (fi.Length >= 500000)
                        {
                            outputPath = string.Empty;
                            isValid = false;
                        }
                        else
                        {
                            outputPath = target;
                            isValid = true;
                        }
                    }
                    else
                    {
                        outputPath = string.Empty;
                        isValid = false;
                    }
                }
                else
                {
                    outputPath = target;
                    isValid = true;
                }
            }
            else
            {
                outputPath = filepath;
                isValid = true;
            }
            return isValid;
        }

        /// <summary>
        /// 检查图片是否小于指定字节数，否则压缩
        /// </summary>
        public bool IsValidPhotoForTaoBaoSizeInput(string filepath, out string outputPath, int qualitity, long length)
        {
            // Same as IsValidPhotoForTaoBaoSize with a caller-chosen byte limit and a single
            // re-encode, with no second try.
            bool isValid = false;
            outputPath = string.Empty;
            FileInfo fi = new FileInfo(filepath);
            if (fi.Length >= length)
            {
                string source = filepath;
                string target = filepath;
                ImageMagic.Instance.OptimizerImage(source);
                ImageMagic.Instance.ConvertImage(source, target, qualitity);
                fi = new FileInfo(target);
                if (fi.Length >= length)
                {
                    outputPath = string.Empty;
                    isValid = false;
                }
                else
                {
                    outputPath = target;
                    isValid = true;
                }
            }
            else
            {
                outputPath = filepath;
                isValid = true;
            }
            return isValid;
        }

        /// <summary>
        /// 优先压缩1000图，不成功再压缩800图
        /// </summary>
        public string CompressTaoBaoPhoto(string styleIDColr, string photoPath1000, string photoPath0800, bool mustOutput = false)
        {
            // Tries the 1000 file at quality 95 and then 90; only if both fail and the 800 path
            // differs does it try the 800 file at 95 and 90. When the 1000 file is missing it goes
            // straight to the 800 file. Returns the accepted path or an empty string, and each
            // attempt re-encodes the file in place, so the 90 try starts from the 95 try's output.
            string outputPath = string.Empty;
            string photoPath = photoPath1000;
            if (File.Exists(photoPath))
            {
                outputPath = string.Empty;
                int quality = 95;
                bool isValid = IsValidPhotoForTaoBaoSize(photoPath, out outputPath, quality);
                if (!isValid)
                {
                    quality = quality - 5;
                    outputPath = string.Empty;
                    isValid = IsValidPhotoForTaoBaoSize(photoPath, out outputPath, quality);
                }
                // When both paths are the same, the second pair of tries would only repeat the
                // first, so it is skipped.
                if (photoPath0800 != photoPath1000)
                {
                    if (!isValid)
                    {
                        photoPath = photoPath0800;
                        quality = 95;
                        outputPath = string.Empty;
                        isValid = IsValidPhotoForTaoBaoSize(photoPath, out outputPath, quality);
                    }
                    if (!isValid)
                    {
                        quality = quality - 5;
                        outputPath = string.Empty;
                        isValid = IsValidPhotoForTaoBaoSize(photoPath, out outputPath, quality);
                    }
                }
            }
            else
            {
                photoPath = photoPath0800;
                if (File.Exists(photoPath))
                {
                    outputPath = string.Empty;
                    int quality = 95;
                    bool isValid = IsValidPhotoForTaoBaoSize(photoPath, out outputPath, quality);
                    if (!isValid)
                    {
                        quality = quality - 5;
                        outputPath = string.Empty;
                        isValid = IsValidPhotoForTaoBaoSize(photoPath, out outputPath, quality);
                    }
                }
            }
            return outputPath;
        }

        /// <summary>
        /// 按渠道的大小限制压缩图片
        /// </summary>
        public string CompressTaoBaoPhotoBySite(string site, string styleIDColr, string photoPath1000, string photoPath0800, bool mustOutput = false)
        {
            // Same order of tries as CompressTaoBaoPhoto, but each check uses a per-site byte
            // limit.
            string outputPath = string.Empty;
            string photoPath = photoPath1000;
            // The limit is 500000 bytes, lowered to 100000 for the one site code tested below.
            long maxLength = 500000;
            if (site == "PDD")
            {
                maxLength = 100000;
            }
            if (File.Exists(photoPath))
            {
                outputPath = string.Empty;
                int quality = 95;
                bool isValid = IsValidPhotoForTaoBaoSizeInput(photoPath, out outputPath, quality, maxLength);
                if (!isValid)
                {
                    quality = quality - 5;
                    outputPath = string.Empty;
                    isValid = IsValidPhotoForTaoBaoSizeInput(photoPath, out outputPath, quality, maxLength);
                }
                if (photoPath0800 != photoPath1000)
                {
                    if (!isValid)
                    {
                        photoPath = photoPath0800;
                        quality = 95;
                        outputPath = string.Empty;
                        isValid = IsValidPhotoForTaoBaoSizeInput(photoPath, out outputPath, quality, maxLength);
                    }
                    if (!isValid)
                    {
                        quality = quality - 5;
                        outputPath = string.Empty;
                        isValid = IsValidPhotoForTaoBaoSizeInput(photoPath, out outputPath, quality, maxLength);
                    }
                }
            }
            else
            {
                photoPath = photoPath0800;
                if (File.Exists(photoPath))
                {
                    outputPath = string.Empty;
                    int quality = 95;
                    bool isValid = IsValidPhotoForTaoBaoSizeInput(photoPath, out outputPath, quality, maxLength);
                    if (!isValid)
                    {
                        quality = quality - 5;
                        outputPath = string.Empty;
                        isValid = IsValidPhotoForTaoBaoSizeInput(photoPath, out outputPath, quality, maxLength);
                    }
                }
            }
            return outputPath;
        }

        /// <summary>
        /// 按渠道生成C2C图片
        /// </summary>
        public string GenTBC2CPhoto(string styleID, string sourcefile, int width, int height, int sort, bool waterMark, string site = "TBC2C")
        {
            // Site-keyed counterpart of GenTaobaoPhoto: the lookup uses the full styleID and site,
            // outputs are named after the site, oversized files are shrunk with a single
            // ImageChange.Thumbnail pass instead of repeated re-encoding, and there is no 750
            // case. Returns sourcefile if anything inside the try throws.
            FileInfo fi = new FileInfo(sourcefile);
            int iMode = 1;
            if (!Directory.Exists(fi.DirectoryName))
            {
                Directory.CreateDirectory(fi.DirectoryName);
            }
            string taobaoPath = string.Empty;
            string result = string.Empty;
            iMode = int.Parse(GetProcedureScalar("UMProduct_GetStyleWaterMark", styleID).ToString());
            string channelSize = width.ToString();
            if (fi.FullName.Contains("SS_0800_1200"))
            {
                channelSize = height.ToString();
            }
            DataSet ds = GetProcedureData("UMProduct_GetStyleWaterMarkFileII", styleID, channelSize, site);
            bool useLogo = true;
            try
            {
                taobaoPath = ds.Tables[0].Rows[0]["picpath"].ToString();
                useLogo = ds.Tables[0].Rows[0]["useLogo"].ToString() == "Y";
            }
            catch
            {
                taobaoPath = string.Empty;
                useLogo = false;
            }

            if (string.IsNullOrEmpty(taobaoPath))
                waterMark = false;
            // Unlike GenTaobaoPhoto, the folder prefix is added even to an empty path, so
            // taobaoPath is never empty after this; waterMark was already switched off above in
            // that case.
            if (!taobaoPath.Contains(@"\\photoserver.example\"))
            {
                taobaoPath = @"\\photoserver.example\PhotoSource\WaterMark\" + taobaoPath;
            }
            string otherwater500 = @"\\photoserver.example\workpage\TaobaoDesc\logo1.png";
            string otherwater800 = @"\\photoserver.example\workpage\TaobaoDesc\logo2.png";
            string otherwater1200 = @"\\photoserver.example\workpage\TaobaoDesc\logo-1200.png";
            if (site.ToLower() == "tbbsx")
            {
                otherwater500 = @"\\photoserver.example\workpage\TaobaoDesc\bsx_logo1.png";
                otherwater800 = @"\\photoserver.example\workpage\TaobaoDesc\bsx_logo2.png";
                otherwater1200 = @"\\photoserver.example\workpage\TaobaoDesc\bsx_logo-1200.png";
            }
            GC.Collect();
            ImageEditorNew editimage = new ImageEditorNew();
            try
            {
                if (waterMark)
                {
                    switch (width)
                    {
                        case 500:
                            if (useLogo)
                            {
                                string source = fi.FullName.Replace("_0500_0500.jpg", "_0800_0800_B2C.jpg");
                                string target = Path.Combine(fi.DirectoryName, site + "_" + sort + "_0800_0800.jpg");
                                using (DownLoadPhoto.DradaLio.DradaLioServiceClient client = new DownLoadPhoto.DradaLio.DradaLioServiceClient())
                                {
                                    client.PhotoAddWaterMarkII(source, target, taobaoPath, otherwater500, 800, 800, 512);
                                }
                                result = Path.Combine(fi.DirectoryName, site + "_" + sort + "_0800_0800.jpg");
                            }
                            else
                            {
                                editimage.Edit(fi.FullName, Path.Combine(fi.DirectoryName, site + "_" + sort + "_0500_0500.jpg"), width, height, false, false, taobaoPath);
                                result = Path.Combine(fi.DirectoryName, site + "_" + sort + "_0500_0500.jpg");
                            }
                            break;
                        case 800:
                            // The SS logo path lets the service write SS_0800_1200 plus the site
                            // name at 800x1200 and returns that file.
                            if (fi.FullName.Contains("SS_0800_1200"))
                            {
                                string saveFilePathII = Path.Combine(fi.DirectoryName, "SS_0800_1200_B2CII.JPG");
                                string saveFilePathIII = Path.Combine(fi.DirectoryName, "SS_0800_1200_B2C.JPG");
                                string siteFilePath = Path.Combine(fi.DirectoryName, "SS_0800_1200_" + site + ".JPG");
                                if (useLogo)
                                {
                                    using (DownLoadPhoto.DradaLio.DradaLioServiceClient client = new DownLoadPhoto.DradaLio.DradaLioServiceClient())
                                    {
                                        client.PhotoAddWaterMarkII(fi.FullName, siteFilePath, taobaoPath, otherwater1200, 800, 1200, 512);
                                    }
                                    result = siteFilePath;
                                }
                                else
                                {
                                    editimage.Edit(fi.FullName, saveFilePathII, width, height, false, false, taobaoPath);
                                    FileInfo finew = new FileInfo(saveFilePathII);
                                    // A watermarked SS file of 500000 bytes or more gets one
                                    // Thumbnail pass at quality 90 through the B2C name and is
                                    // then moved back over the II name.
                                    if (finew.Length >= 500000)
                                    {
                                        ImageChange img1 = new ImageChange();
                                        img1.Thumbnail(saveFilePathII, saveFilePathIII, 1200, 800, 90, ImageChange.ImgThumbnailType.H, 1);
                                        File.Delete(saveFilePathII);
                                        File.Move(saveFilePathIII, saveFilePathII);
                                    }
                                    result = Path.Combine(fi.DirectoryName, "SS_0800_1200_B2CII.JPG");
                                }
                            }
                            else
                            {
                                if (useLogo)
                                {
                                    string target = Path.Combine(fi.DirectoryName, site + "_" + sort + "_0800_0800.jpg");
                                    using (DownLoadPhoto.DradaLio.DradaLioServiceClient client = new DownLoadPhoto.DradaLio.DradaLioServiceClient())
                                    {
                                        client.PhotoAddWaterMarkII(fi.FullName, target, taobaoPath, otherwater800, width, height, 512);
                                    }
                                }
                                else
                                {
                                    editimage.Edit(fi.FullName, Path.Combine(fi.DirectoryName, site + "_" + sort + "_0800_0800.jpg"), width, height, false, false, taobaoPath);
                                    string target = Path.Combine(fi.DirectoryName, site + "_" + sort + "_0800_0800.jpg");
                                    string temp = Path.Combine(fi.DirectoryName, "temp_" + sort + "_0800_0800.jpg");
                                    FileInfo ficheck = new FileInfo(target);
                                    // An 800 output of 512000 bytes or more is regenerated into
                                    // temp and thumbnailed back over the target at quality 95,
                                    // then temp is deleted.
                                    if (ficheck.Length >= 512000)
                                    {
                                        editimage.Edit(fi.FullName, temp, width, height, false, false, taobaoPath);
                                        ImageChange img1 = new ImageChange();
                                        img1.Thumbnail(temp, target, 800, 800, 95, ImageChange.ImgThumbnailType.H, 1);
                                        File.Delete(temp);
                                    }
                                }
                                result = Path.Combine(fi.DirectoryName, site + "_" + sort + "_0800_0800.jpg");
                            }
                            break;
                        case 1000:
                            if (useLogo)
                            {
                                string source = fi.FullName.Replace("_1000_1000.jpg", "_0800_0800_B2C.jpg");
                                string target = Path.Combine(fi.DirectoryName, site + "_" + sort + "_0800_0800.jpg");
                                using (DownLoadPhoto.DradaLio.DradaLioServiceClient client = new DownLoadPhoto.DradaLio.DradaLioServiceClient())
                                {
                                    client.PhotoAddWaterMarkII(source, target, taobaoPath, otherwater500, 800, 800, 512);
                                }
                                result = Path.Combine(fi.DirectoryName, site + "_" + sort + "_0800_0800.jpg");
                            }
                            else
                            {
                                editimage.Edit(fi.FullName, Path.Combine(fi.DirectoryName, site + "_" + sort + "_1000_1000.jpg"), width, height, false, false, taobaoPath);
                                string target = Path.Combine(fi.DirectoryName, site + "_" + sort + "_1000_1000.jpg");
                                string temp = Path.Combine(fi.DirectoryName, "temp_" + sort + "_1000_1000.jpg");
                                FileInfo ficheck = new FileInfo(target);
                                if (ficheck.Length >= 500000)
                                {
                                    editimage.Edit(fi.FullName, temp, width, height, false, false, taobaoPath);
                                    ImageChange img1 = new ImageChange();
                                    img1.Thumbnail(temp, target, 1000, 1000, 90, ImageChange.ImgThumbnailType.H, 1);
                                    File.Delete(temp);
                                }
                                result = Path.Combine(fi.DirectoryName, site + "_" + sort + "_1000_1000.jpg");
                                File.Delete(Path.Combine(fi.DirectoryName, site + "_" + sort + "_1000_1000_1.jpg"));
                            }
                            break;
                    }
                    editimage = null;
                }
                else
                {
                    switch (width)
                    {
                        case 500:
                            string target500 = Path.Combine(fi.DirectoryName, site + "_" + sort + "_0500_0500.jpg");
                            editimage.Edit(fi.FullName, target500, width, height, false, false, ImageEditorNew.PictureEditMode.EqualWidth);
                            result = target500;
                            break;
                        case 800:
                            if (fi.FullName.Contains("SS_0800_1200"))
                            {
                                string saveFilePathIII = Path.Combine(fi.DirectoryName, "SS_0800_1200_B2C.JPG");
                                string source = fi.FullName;
                                FileInfo ficheck = new FileInfo(source);
                                // A large SS source is thumbnailed into the B2C name; a smaller
                                // one is copied there unless it already is that file, compared
                                // case-insensitively, so a file is not copied onto itself.
                                if (ficheck.Length >= 500000)
                                {
                                    ImageChange img1 = new ImageChange();
                                    img1.Thumbnail(source, saveFilePathIII, 1200, 800, 90, ImageChange.ImgThumbnailType.H, 1);
                                }
                                else if (source.ToUpper() != saveFilePathIII.ToUpper())
                                    File.Copy(source, saveFilePathIII, true);
                                result = Path.Combine(fi.DirectoryName, "SS_0800_1200_B2C.JPG");
                            }
                            else
                            {
                                editimage.Edit(fi.FullName, Path.Combine(fi.DirectoryName, site + "_" + sort + "_0800_0800.jpg"), width, height, false, false, ImageEditorNew.PictureEditMode.EqualWidth);
                                result = Path.Combine(fi.DirectoryName, site + "_" + sort + "_0800_0800.jpg");
                            }
                            break;
                        case 1000:
                            editimage.Edit(fi.FullName, Path.Combine(fi.DirectoryName, site + "_" + sort + "_1000_1000.jpg"), width, height, false, false, ImageEditorNew.PictureEditMode.EqualWidth);
                            result = Path.Combine(fi.DirectoryName, site + "_" + sort + "_1000_1000.jpg");
                            break;
                    }
                    editimage = null;
                }
                // The source of an SS request is also shrunk in place with one Thumbnail pass at
                // quality 90 when it is 500000 bytes or more.
                if (fi.FullName.Contains("SS_0800_1200"))
                {
                    string saveFilePathIII = Path.Combine(fi.DirectoryName, "SS_0800_1200II.JPG");
                    if (fi.Length >= 500000)
                    {
                        ImageChange img1 = new ImageChange();
                        img1.Thumbnail(sourcefile, saveFilePathIII, 1200, 800, 90, ImageChange.ImgThumbnailType.H, 1);
                        File.Delete(sourcefile);
                        File.Move(saveFilePathIII, sourcefile);
                    }
                }
                return result;
            }
            catch (Exception)
            {
                editimage = null;
                return sourcefile;
            }
        }

        /// <summary>
        /// 检查水印是否存在 存在就拷贝，不存在就生成
        /// </summary>
        /// <param name="styleID"></param>
        /// <param name="sourcefile"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="sort"></param>
        /// <param name="waterMark"></param>
        /// <returns></returns>
        public string GenTaobaoC2CPhoto(string styleID, string sourcefile, int width, int height, int sort, bool waterMark)
        {
            // TBC2C variant with the site fixed: logos are added by two chained Edit calls through
            // a _1 intermediate that is then deleted, no service client is used, and the result is
            // returned the same way as in GenTBC2CPhoto.
            FileInfo fi = new FileInfo(sourcefile);
            int iMode = 1;
            if (!Directory.Exists(fi.DirectoryName))
            {
                Directory.CreateDirectory(fi.DirectoryName);
            }
            string taobaoPath = string.Empty;
            string result = string.Empty;
            iMode = int.Parse(GetProcedureScalar("UMProduct_GetStyleWaterMark", styleID).ToString());
            string channelSize = width.ToString();
            if (fi.FullName.Contains("SS_0800_1200"))
            {
                channelSize = height.ToString();
            }
            DataSet ds = GetProcedureData("UMProduct_GetStyleWaterMarkFileII", styleID, channelSize, "TBC2C");
            bool useLogo = true;
            try
            {
                taobaoPath = ds.Tables[0].Rows[0]["picpath"].ToString();
                useLogo = ds.Tables[0].Rows[0]["useLogo"].ToString() == "Y";
            }
            catch
            {
                taobaoPath = string.Empty;
                useLogo = false;
            }

            if (string.IsNullOrEmpty(taobaoPath))
                waterMark = false;
            if (!taobaoPath.Contains(@"\\photoserver.example\"))
            {
                taobaoPath = @"\\photoserver.example\PhotoSource\WaterMark\" + taobaoPath;
            }
            string otherwater500 = @"\\photoserver.example\workpage\TaobaoDesc\logo1.png";
            string otherwater800 = @"\\photoserver.example\workpage\TaobaoDesc\logo2.png";
            // The 500 logo case overlays this file on top of the style watermark.
            string tbbsxwater800 = @"\\photoserver.example\workpage\TaobaoDesc\logo3.png";
            GC.Collect();
            ImageEditorNew editimage = new ImageEditorNew();
            try
            {
                if (waterMark)
                {
                    switch (width)
                    {
                        case 500:
                            // With a logo the style watermark goes into the _1 file first, then
                            // the logo is added into the final name and the _1 file is deleted.
                            if (useLogo)
                            {
                                editimage.Edit(fi.FullName, Path.Combine(fi.DirectoryName, "TBC2C_" + sort + "_0500_0500_1.jpg"), width, height, false, false, taobaoPath);
                                editimage.Edit(Path.Combine(fi.DirectoryName, "TBC2C_" + sort + "_0500_0500_1.jpg"), Path.Combine(fi.DirectoryName, "TBC2C_" + sort + "_0500_0500.jpg"), width, height, false, false, tbbsxwater800);
                                File.Delete(Path.Combine(fi.DirectoryName, "TBC2C_" + sort + "_0500_0500_1.jpg"));
                            }
                            else
                            {
                                editimage.Edit(fi.FullName, Path.Combine(fi.DirectoryName, "TBC2C_" + sort + "_0500_0500.jpg"), width, height, false, false, taobaoPath);
                            }
                            result = Path.Combine(fi.DirectoryName, "TBC2C_" + sort + "_0500_0500.jpg");
                            break;
                        case 800:
                            if (fi.FullName.Contains("SS_0800_1200"))
                            {
                                string saveFilePathII = Path.Combine(fi.DirectoryName, "SS_0800_1200_B2CII.JPG");
                                string saveFilePathIII = Path.Combine(fi.DirectoryName, "SS_0800_1200_B2C.JPG");
                                editimage.Edit(fi.FullName, saveFilePathII, width, height, false, false, taobaoPath);
                                FileInfo finew = new FileInfo(saveFilePathII);
                                // A large watermarked SS file is thumbnailed into the B2C name and
                                // the II file deleted; a smaller one is passed to RemoveImage with
                                // the B2C name as destination.
                                if (finew.Length >= 500000)
                                {
                                    ImageChange img1 = new ImageChange();
                                    img1.Thumbnail(saveFilePathII, saveFilePathIII, 1200, 800, 90, ImageChange.ImgThumbnailType.H, 1);
                                    File.Delete(saveFilePathII);
                                }
                                else
                                    editimage.RemoveImage(saveFilePathII, saveFilePathIII);

                                result = Path.Combine(fi.DirectoryName, "SS_0800_1200_B2C.JPG");
                            }
                            else
                            {
                                if (useLogo)
                                {
                                    editimage.Edit(fi.FullName, Path.Combine(fi.DirectoryName, "TBC2C_" + sort + "_0800_0800_1.jpg"), width, height, false, false, taobaoPath);
                                    editimage.Edit(Path.Combine(fi.DirectoryName, "TBC2C_" + sort + "_0800_0800_1.jpg"), Path.Combine(fi.DirectoryName, "TBC2C_" + sort + "_0800_0800.jpg"), width, height, false, false, otherwater800);
                                    File.Delete(Path.Combine(fi.DirectoryName, "TBC2C_" + sort + "_0800_0800_1.jpg"));
                                }
                                else
                                {
                                    editimage.Edit(fi.FullName, Path.Combine(fi.DirectoryName, "TBC2C_" + sort + "_0800_0800.jpg"), width, height, false, false, taobaoPath);
                                }
                                result = Path.Combine(fi.DirectoryName, "TBC2C_" + sort + "_0800_0800.jpg");
                            }
                            break;
                        case 1000:
                            if (useLogo)
                            {
                                editimage.Edit(fi.FullName, Path.Combine(fi.DirectoryName, "TBC2C_" + sort + "_1000_1000_1.jpg"), width, height, false, false, taobaoPath);
                                editimage.Edit(Path.Combine(fi.DirectoryName, "TBC2C_" + sort + "_1000_1000_1.jpg"), Path.Combine(fi.DirectoryName, "TBC2C_" + sort + "_1000_1000.jpg"), width, height, false, false, otherwater500);
                            }
                            else
                            {
                                editimage.Edit(fi.FullName, Path.Combine(fi.DirectoryName, "TBC2C_" + sort + "_1000_1000.jpg"), width, height, false, false, taobaoPath);
                            }
                            result = Path.Combine(fi.DirectoryName, "TBC2C_" + sort + "_1000_1000.jpg");
                            File.Delete(Path.Combine(fi.DirectoryName, "TBC2C_" + sort + "_1000_1000_1.jpg"));
                            break;
                    }
                    editimage = null;
                }
                else
                {
                    switch (width)
                    {
                        case 500:
                            string target500 = Path.Combine(fi.DirectoryName, "TBC2C_" + sort + "_0500_0500.jpg");
                            editimage.Edit(fi.FullName, target500, width, height, false, false,ImageEditorNew.PictureEditMode.EqualWidth);
                            result = target500;
                            break;
                        case 800:
                            if (fi.FullName.Contains("SS_0800_1200"))
                            {
                                // Without watermark an SS request returns the B2C path without
                                // writing it, so that file has to exist already from an earlier
                                // run.
                                result = Path.Combine(fi.DirectoryName, "SS_0800_1200_B2C.JPG");
                            }
                            else
                            {
                                editimage.Edit(fi.FullName, Path.Combine(fi.DirectoryName, "TBC2C_" + sort + "_0800_0800.jpg"), width, height, false, false, ImageEditorNew.PictureEditMode.EqualWidth);
                                result = Path.Combine(fi.DirectoryName, "TBC2C_" + sort + "_0800_0800.jpg");
                            }
                            break;
                        case 1000:
                            editimage.Edit(fi.FullName, Path.Combine(fi.DirectoryName, "TBC2C_" + sort + "_1000_1000.jpg"), width, height, false, false, ImageEditorNew.PictureEditMode.EqualWidth);
                            result = Path.Combine(fi.DirectoryName, "TBC2C_" + sort + "_1000_1000.jpg");
                            break;
                    }
                    editimage = null;
                }
                if (fi.FullName.Contains("SS_0800_1200"))
                {
                    string saveFilePathIII = Path.Combine(fi.DirectoryName, "SS_0800_1200II.JPG");
                    if (fi.Length >= 500000)
                    {
                        ImageChange img1 = new ImageChange();
                        img1.Thumbnail(sourcefile, saveFilePathIII, 1200, 800, 90, ImageChange.ImgThumbnailType.H, 1);
                        File.Delete(sourcefile);
                        File.Move(saveFilePathIII, sourcefile);
                    }
                }
                return result;
            }
            catch (Exception)
            {
                editimage = null;
                return sourcefile;
            }

        }
        #endregion
        #endregion

        #region GenTBwhitepic 生成淘宝白底图
        /// <summary>
        /// Crops the region found by Graphcutout out of sourcefile through the service client and
        /// returns site_SOURCE_sort_0800_0800.jpg beside the source, or an empty string on any
        /// failure. The service writes its result under a new GUID in a shared temp folder, which
        /// is then copied or thumbnailed into place and deleted.
        /// </summary>
        public string GenTBwhitepic(string styleID,string sourcefile, int width, int height, int sort,string site)
        {
            FileInfo fi = new FileInfo(sourcefile);
            if (!Directory.Exists(fi.DirectoryName))
            {
                Directory.CreateDirectory(fi.DirectoryName);
            }
            string resultPic = string.Empty;
            GC.Collect();
            ImageEditorNew editimage = new ImageEditorNew();
            try
            {
                DownLoadPhoto.DradaLio.DradaLioServiceClient client = new DownLoadPhoto.DradaLio.DradaLioServiceClient();
                Graphcutout personPicture = new Graphcutout();
                System.Drawing.Bitmap bm = new System.Drawing.Bitmap(Path.GetFullPath(sourcefile));
                personPicture.ReadPicPoint(bm);
                Guid imageid = Guid.NewGuid();
                int l = 0;
                int t = 0;
                int substractwidth = 0;
                int substractheight = 0;
                // The crop box is the found extreme points widened by 4 pixels on each side.
                // Example: left 100 and right 500 give l = 96 and width 408, so the box runs from
                // 96 to 504; top and bottom work the same way.
                l = personPicture.Left.X - 4;
                substractwidth = personPicture.Right.X - personPicture.Left.X+8;
                t = personPicture.Top.Y - 4;
                substractheight = personPicture.Bottom.Y - personPicture.Top.Y+8;
                client.cutwholeimagepoint2(sourcefile, substractheight, substractwidth, l, t, width, height, imageid, 3);
                client.Close();

                resultPic = Path.Combine(fi.DirectoryName, site + "_SOURCE_"  + sort + "_0800_0800.jpg");
                string newPicPath = @"\\photoserver.example\e-shop\photostemp\" + imageid + ".jpg";
                FileInfo finew = new FileInfo(newPicPath);
                // Results of 300000 bytes or more are thumbnailed to 800x800 at quality 85;
                // smaller ones are copied as they are, overwriting, and the temp file is deleted
                // in both cases.
                if (finew.Length >= 300000)
                {
                    ImageChange imageEdit = new ImageChange();
                    imageEdit.Thumbnail(newPicPath, resultPic, 800, 800, 85, ImageChange.ImgThumbnailType.H, 1);
                    File.Delete(newPicPath);
                }
                else
                {
                    File.Copy(newPicPath, resultPic, true);
                    File.Delete(newPicPath);
                }
            }
            catch (Exception)
            {
                resultPic = "";
            }
            return resultPic;
        }
        #endregion


        #region 删除图片 3个半月前就删除
        /// <summary>
        /// 获取所有款式
        /// </summary>
        private List<string> GetAllStyle(int fiter)
        {
            // Collects the styleid column of every row the procedure returns for the given filter;
            // an empty result gives an empty list.
            List<string> styleList = new List<string>();
            DataTable dt = DBClient.GetDBData(String.Format("ProcessPhoto_GetStyle {0}", fiter), eshopConn).Tables[0];
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    styleList.Add(dr["styleid"].ToString());
                }
            }
            return styleList;
        }
        /// <summary>
        /// 删除图片
        /// </summary>
        /// <returns></returns>
        public void DelImageToData()
        {
            // Walks every style returned for filter 0 and removes database photo records whose
            // files are gone.
            List<string> styleList = GetAllStyle(0);
            foreach (string styleID in styleList)
            {
                DelImageByStyle(styleID);
            }
        }
        private void DelImageByStyle(string styleID)
        {
            // For each photo record of the style, rebuilds the expected file path and deletes the
            // record through ProcessPhoto_delStyle only when no matching file exists; this method
            // removes database records only, never files.
            string sourcepath = ConfigurationManager.AppSettings["PhotoProductSourcePath"].ToString();
            string targetpath = ConfigurationManager.AppSettings["PhotoProductPath"].ToString();
            DataTable dTable = GetProcedureData("ProcessPhoto_SearchStyle", styleID).Tables[0];
            if (dTable.Rows.Count > 0)
            {
                foreach (DataRow dr in dTable.Rows)
                {
                    //输出的文件是文件路径+编码+款式+颜色+图片
                    string sistyl = dr["sistyl"].ToString();
                    string sicolr = dr["sicolr"].ToString();
                    string siview = dr["siview"].ToString();
                    string filepath = string.Empty;
                    // Views containing phcolr in either of the two letter cases tested are raw
                    // sources under the source root; all other views are generated files under the
                    // output root.
                    if (siview.Contains("phcolr") || siview.Contains("PHCOLR"))
                    {
                        filepath = sourcepath + sistyl + "\\" + siview + ".jpg";
                    }
                    else
                    {
                        filepath = targetpath + sistyl + "\\" + siview + ".jpg";
                    }
                    if (!File.Exists(filepath))
                    {
                        // Views containing 0240_0800 may also be stored as .png, so that extension
                        // is checked before the record is treated as missing. Example:
                        // STYLE\x_0240_0800.jpg absent but STYLE\x_0240_0800.png present keeps the
                        // record.
                        if (filepath.Contains("0240_0800"))
                        {
                            filepath = filepath.Replace(".jpg", ".png");
                        }
                        if (!File.Exists(filepath))
                        {
                            ExecuteProcedure("ProcessPhoto_delStyle", sistyl, sicolr, siview);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 图片上图
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="filepath"></param>
        /// <param name="url"></param>
        private void Processphoto_UploadToMall(int channel,string filepath, string url)
        {
            // Passes channel, path and url as @p0, @p1 and @p2; the delete wrapper below calls a
            // different procedure with the same three parameters.
            ExecuteProcedure("Processphoto_UploadToMall", channel, filepath, url);
        }
        private void Processphoto_UploadToMall_unused(int channel, string filepath, string url)
        {
            ExecuteProcedure("Processphoto_UploadToMall", channel, filepath, url);   
        }
        private void Processphoto_UploadToMall_delete(int channel, string filepath, string url)
        {
            ExecuteProcedure("Processphoto_UploadToMall_delete", channel, filepath, url);
        }
        #endregion
        #region 处理图片编辑
        /// <summary>
        /// 生成图片 图片居中 竖白屏
        /// </summary>
        /// <param name="sourcepath"></param>
        public string GenImage(string sourcepath, string savePath, int width, int height)
        {
            // Resizes the source to width x height in EqualHeight mode through ProcessPhoto into a
            // temp JPEG, fills the side bands by copying columns, saves at JPEG quality 100 to
            // savePath and returns savePath.
            int left = 0;
            int right = 0;
            string tempPath = @"C:\imageEdittemp\" + Guid.NewGuid().ToString() + ".jpg";
            FileInfo fi = new FileInfo(tempPath);
            if (!Directory.Exists(fi.DirectoryName))
            {
                Directory.CreateDirectory(fi.DirectoryName);
            }
            ProcessPhoto.Instance.Edit(sourcepath, tempPath, width, height, false, false, ProcessPhoto.PictureEditMode.EqualHeight);

            // left marks where the centred height-wide content begins. Example: 800x600 gives left
            // 100, so columns 0-103 copy column 105 and columns 697-799 copy column 695,
            // overwriting the content's outer 3 pixels on each side.
            left = (width - height) / 2;
            right = (width - height) / 2;
            Bitmap img = new Bitmap(Path.GetFullPath(tempPath));
            Color sameColor;
           
            for (int i = left + 3; i >=0; i--)
            {
                for (int j = 0; j < height;j++ )
                {
                    sameColor = img.GetPixel(left + 5, j);
                    img.SetPixel(i, j, sameColor);
                }
            }
            // When width is well below height, left is negative and both fill loops run zero
            // times, leaving the resized image unchanged.
            for (int i = left + height - 3; i < width ; i++)
            {
                for (int j = 0; j < height; j++)
                {
                    sameColor = img.GetPixel(left + height - 5, j);
                    img.SetPixel(i, j, sameColor);
                }
            }
            ImageCodecInfo myImageCodecInfo;
            myImageCodecInfo = GetCodecInfo("image/jpeg");
            img.Save(Path.GetFullPath(savePath), myImageCodecInfo, GetEncoderParameters());
             
            // The bitmap is disposed before the temp file is deleted because a Bitmap loaded from
            // a path keeps that file open.
            img.Dispose();
            if(File.Exists(tempPath))
            File.Delete(tempPath);
            return savePath;
        }

        #endregion
        /// <summary>
        /// One encoder parameter: JPEG quality 100, the top of the 0-100 scale.
        /// </summary>
        private EncoderParameters GetEncoderParameters()
        { 
            EncoderParameters myEncoderParameters;
            myEncoderParameters = new EncoderParameters(1);

            myEncoderParameters.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, 100L);//注意这行代码

            return myEncoderParameters;
        }

        /// <summary>
        /// Returns the first installed encoder whose MIME type matches exactly, or null when none
        /// does; Image.Save rejects a null codec with an exception.
        /// </summary>
        private static ImageCodecInfo GetCodecInfo(string mimeType)
        {
            ImageCodecInfo ret = null;
            ImageCodecInfo[] myEncoders;

           
            myEncoders = ImageCodecInfo.GetImageEncoders();

            foreach (ImageCodecInfo ici in myEncoders)
            {
                if (ici.MimeType == mimeType)
                {
                    ret = ici;
                    break;
                }
            }
            return ret;
        }
    }
}
