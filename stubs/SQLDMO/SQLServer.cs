// Stand-in for SQL-DMO's SQLServer object: remembers the server and login given to Connect and
// runs each statement on that server through System.Data.SqlClient.
using System.Data;
using System.Data.SqlClient;

namespace SQLDMO
{
    public interface SQLServer
    {
        bool LoginSecure { get; set; }
        Databases Databases { get; }
        void Connect(string serverName, string login, string password);
        void DisConnect();
    }

    public class SQLServerClass : SQLServer
    {
        private bool loginSecure;
        private string connect;

        public bool LoginSecure
        {
            get { return loginSecure; }
            set { loginSecure = value; }
        }

        public void Connect(string serverName, string login, string password)
        {
            string cs = "data source=" + serverName + ";pooling=false;user id=" + login + ";pwd=" + password;
            // Connecting proves the server and login, as the real Connect does.
            using (SqlConnection conn = new SqlConnection(cs))
                conn.Open();
            connect = cs;
        }

        public void DisConnect()
        {
            connect = null;
        }

        public Databases Databases
        {
            get { return new Databases(connect); }
        }
    }

    public class Databases
    {
        private string connect;

        internal Databases(string connect)
        {
            this.connect = connect;
        }

        public Database Item(string name, string owner)
        {
            return new Database(connect + ";database=" + name);
        }
    }

    public class Database
    {
        private string connect;

        internal Database(string connect)
        {
            this.connect = connect;
        }

        /// <summary>Runs the batch (callers pass length 0: all of it).</summary>
        public DataSet ExecuteWithResults(string command, int length)
        {
            DataSet ds = new DataSet();
            using (SqlConnection conn = new SqlConnection(connect))
            {
                SqlCommand cmd = new SqlCommand(command, conn);
                cmd.CommandTimeout = 0;
                new SqlDataAdapter(cmd).Fill(ds);
            }
            return ds;
        }
    }
}
