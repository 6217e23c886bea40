// Example: starts the SQL Server stand-in, then opens the backup dialog and the restore dialog
// for one account book on it, as the system's Database.DatabaseBackup/DatabaseRestore do.
// Usage: XBackup.exe [port] [folder]; the server stops when the restore dialog closes.
using System;
using System.Data.SqlClient;
using System.IO;
using BelmeRex.XBackup;
using SqlServerStandIn;

class Program
{
    [STAThread]
    static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 14339;
        string folder = Path.GetFullPath(args.Length > 1 ? args[1] : "xbackup-example");
        string host = "127.0.0.1," + port, password = "sa-example";
        using (SqlServerHost server = new SqlServerHost(Path.Combine(folder, "data"), port, password))
        {
            server.Start();
            using (SqlConnection c = new SqlConnection("data source=" + host + ";database=master;user id=sa;pwd=" + password + ";pooling=false"))
            {
                c.Open();
                try
                {
                    new SqlCommand("create database [XBook]", c).ExecuteNonQuery();
                    new SqlCommand("use [XBook] create table Voucher (id int, memo nvarchar(20))", c).ExecuteNonQuery();
                }
                catch (SqlException) { }   // made by an earlier run
            }
            Console.WriteLine("SQL Server stand-in on " + host + "; back up XBook into " + folder);
            new Backup(host, "XBook", "示例账套", password).ShowDialog();
            new RestoreDataBase(host, "XBook", "示例账套", password).ShowDialog();
        }
    }
}
