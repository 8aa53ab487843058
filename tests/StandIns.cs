using System;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;

/// <summary>
/// Starts the stand-ins of stubs/ once for the test run (a fresh database each run) and stops
/// them when the run ends; gives the tests a way to put rows in place and read them back.
/// </summary>
public static class StandIns
{
    private static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", ".."));
    private static Process _sql, _dradaLio;

    public static readonly string Connection = System.Configuration.ConfigurationManager.AppSettings["EShopConnection"];

    public static void Start()
    {
        lock (Root)
        {
            if (_sql != null)
                return;
            _sql = Launch("stubs/SqlServer/bin/Debug/net48/SqlServer.exe", 14330);
            _dradaLio = Launch("stubs/DradaLio/bin/Debug/net48/DradaLio.exe", 18080);
        }
    }

    private static Process Launch(string exe, int port)
    {
        ProcessStartInfo info = new ProcessStartInfo("mono", Path.Combine(Root, exe)) { UseShellExecute = false };
        info.EnvironmentVariables.Remove("LD_PRELOAD");
        Process process = Process.Start(info);
        AppDomain.CurrentDomain.DomainUnload += (s, e) => { if (!process.HasExited) process.Kill(); };
        for (DateTime until = DateTime.Now.AddSeconds(30); ; Thread.Sleep(200))
        {
            try
            {
                using (new TcpClient("127.0.0.1", port))
                    return process;
            }
            catch (SocketException)
            {
                if (DateTime.Now > until || process.HasExited)
                    throw new InvalidOperationException(exe + " did not start");
            }
        }
    }

    /// <summary>Runs SQL text with parameters @p0, @p1, ... on the stand-in.</summary>
    public static DataTable Sql(string sql, params object[] args)
    {
        DataTable table = new DataTable();
        using (SqlConnection cn = new SqlConnection(Connection))
        using (SqlDataAdapter da = new SqlDataAdapter(sql, cn))
        {
            for (int i = 0; i < args.Length; i++)
                da.SelectCommand.Parameters.AddWithValue("@p" + i, args[i]);
            da.Fill(table);
        }
        return table;
    }
}
