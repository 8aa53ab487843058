// Stand-in for the maker's Updatephoto library, which is not available here: records a style's
// photo files in the e-shop database's photo table (the one ProcessPhoto_SearchStyle reads).
using System;
using System.Configuration;
using System.Data.SqlClient;
using System.IO;

namespace Updatephoto
{
    public class SaveImage
    {
        public string StyleCode { get; set; }
        public DateTime StartDate { get; set; }

        /// <summary>
        /// Records each .jpg under PhotoProductPath\{StyleCode} changed since StartDate as (style,
        /// colour, file name without .jpg); with saveSourcePhoto the style's phcolr source photos
        /// under PhotoProductSourcePath too. With replace the style's earlier rows go first.
        /// </summary>
        public void LoadStylePhotoInDB(bool saveSourcePhoto, bool replace)
        {
            string conn = ConfigurationManager.AppSettings["EShopConnection"];
            using (SqlConnection cn = new SqlConnection(conn))
            {
                cn.Open();
                if (replace)
                {
                    Execute(cn, "delete from photo where sistyl = @style", "@style", StyleCode);
                }
                Record(cn, ConfigurationManager.AppSettings["PhotoProductPath"], "*.jpg");
                if (saveSourcePhoto)
                {
                    Record(cn, ConfigurationManager.AppSettings["PhotoProductSourcePath"], "phcolr*.jpg");
                }
            }
        }

        private void Record(SqlConnection cn, string root, string pattern)
        {
            string folder = root + StyleCode;
            if (!Directory.Exists(folder))
                return;
            foreach (string file in Directory.GetFiles(folder, pattern))
            {
                if (File.GetLastWriteTime(file) < StartDate)
                    continue;
                string view = Path.GetFileNameWithoutExtension(file);
                string colour = view.StartsWith("phcolr", StringComparison.OrdinalIgnoreCase) ? view.Substring(6, 2) : view.Split('_')[0];
                Execute(cn, "delete from photo where sistyl = @style and siview = @view; insert into photo (sistyl, sicolr, siview, modifydate) values (@style, @colour, @view, @date)",
                    "@style", StyleCode, "@view", view, "@colour", colour, "@date", File.GetLastWriteTime(file));
            }
        }

        private static void Execute(SqlConnection cn, string sql, params object[] parameters)
        {
            using (SqlCommand cmd = new SqlCommand(sql, cn))
            {
                for (int i = 0; i < parameters.Length; i += 2)
                    cmd.Parameters.AddWithValue((string)parameters[i], parameters[i + 1]);
                cmd.ExecuteNonQuery();
            }
        }
    }
}
