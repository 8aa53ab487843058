// Stand-in for the maker's e-shop controller library (Tiger.EShop.Controller), which is not
// available here: runs the SQL text on the given connection string with System.Data.SqlClient.
using System.Data;
using System.Data.SqlClient;

namespace Tiger.EShop.Controller
{
    public static class DBClient
    {
        /// <summary>Runs sql and returns every result set it gives.</summary>
        public static DataSet GetDBData(string sql, string connection)
        {
            DataSet ds = new DataSet();
            using (SqlConnection cn = new SqlConnection(connection))
            using (SqlDataAdapter da = new SqlDataAdapter(sql, cn))
            {
                da.Fill(ds);
            }
            return ds;
        }

        /// <summary>Runs sql and returns the number of rows it changed.</summary>
        public static int NonQuery(string sql, string connection)
        {
            using (SqlConnection cn = new SqlConnection(connection))
            using (SqlCommand cmd = new SqlCommand(sql, cn))
            {
                cn.Open();
                return cmd.ExecuteNonQuery();
            }
        }
    }
}
