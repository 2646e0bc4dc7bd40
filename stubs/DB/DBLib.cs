// Stand-in for the maker's DB library cz.belletix.db (not available): one MySqlConnector connection
// to the MariaDB server in Oracle mode that replaces the Oracle database here (see db/db.sh).
using System;
using System.Data;
using MySqlConnector;

namespace cz.belletix.db
{
    public class DBLib
    {
        private readonly MySqlConnection connection;
        private MySqlTransaction transaction;

        public DBLib(string connectionString)
        {
            connection = new MySqlConnection(connectionString);
            connection.Open();
        }

        public void Close()
        {
            if (transaction != null)
            {
                transaction.Dispose();
                transaction = null;
            }
            connection.Close();
        }

        public DataTable GetDataTable(string sql, ParameterCollection p)
        {
            DataTable dt = new DataTable();
            FillDataTable(dt, sql, p);
            return dt;
        }

        public void FillDataTable(DataTable dt, string sql, ParameterCollection p)
        {
            using (MySqlCommand cmd = CreateCommand(sql, p))
            using (MySqlDataAdapter adapter = new MySqlDataAdapter(cmd))
            {
                adapter.Fill(dt);
            }
        }

        /// <summary>
        /// Prvni bunka vysledku jako long; 0 kdyz neni radek nebo je NULL.
        /// </summary>
        public long GetLongResult(string sql, ParameterCollection p)
        {
            object o = GetScalar(sql, p);
            return o == null ? 0 : Convert.ToInt64(o);
        }

        /// <summary>
        /// Prvni bunka vysledku jako text; "" kdyz neni radek nebo je NULL.
        /// </summary>
        public string GetResult(string sql, ParameterCollection p)
        {
            object o = GetScalar(sql, p);
            return o == null ? string.Empty : Convert.ToString(o);
        }

        public int ExecuteNonQuery(string sql, ParameterCollection p)
        {
            using (MySqlCommand cmd = CreateCommand(sql, p))
            {
                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Otevre transakci; true jen kdyz ji otevrel tento volajici (false, kdyz uz jedna bezi).
        /// </summary>
        public bool BeginTransaction()
        {
            if (transaction != null)
                return false;

            transaction = connection.BeginTransaction();
            return true;
        }

        public void CommitTransaction()
        {
            transaction.Commit();
            transaction.Dispose();
            transaction = null;
        }

        private object GetScalar(string sql, ParameterCollection p)
        {
            using (MySqlCommand cmd = CreateCommand(sql, p))
            {
                object o = cmd.ExecuteScalar();
                return o == null || o is DBNull ? null : o;
            }
        }

        private MySqlCommand CreateCommand(string sql, ParameterCollection p)
        {
            MySqlCommand cmd = new MySqlCommand(OracleSql.ToMariaDb(sql), connection, transaction);
            if (p != null)
            {
                foreach (var item in p.Items)
                    cmd.Parameters.AddWithValue("@" + item.Key, item.Value);
            }
            return cmd;
        }
    }
}
