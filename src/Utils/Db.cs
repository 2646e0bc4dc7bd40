/*
 * Gives each thread its own database connection objects, created lazily from the connection string
 * named by ConnectionStringName. All threads share the connection string, which is read from
 * configuration either explicitly through InitConnectionString or on the first get. The DBLib
 * slots are ThreadStatic, so a request served on another thread gets a different instance. Each
 * Close method closes one slot and clears it, so the next get creates a new one.
 */
using System;
using System.Configuration;
using cz.belletix.db;

namespace cz.belletix.isor.Utils
{
    /// <summary>
    /// Pripojeni k databazi pro aktualni thread.
    /// </summary>
    public class Db
    {
        public const string ConnectionStringName = "ISOR";

        private static string connectionString;

        /// <summary>
        /// ThreadStatic fields start as null on every thread. In this class only db is ever filled;
        /// the other slots are only closed here.
        /// </summary>
        [ThreadStatic] private static DBLib db;
        [ThreadStatic] private static DBLib connection;
        [ThreadStatic] private static DBLib connectionRtl;
        [ThreadStatic] private static DBLib connectionTS;
        [ThreadStatic] private static DBLib connectionDWH;
        [ThreadStatic] private static DBLib connectionWF;

        public static void InitConnectionString()
        {
            // The ConnectionStrings indexer returns null for an unknown name, so a missing entry
            // throws NullReferenceException here.
            connectionString = ConfigurationManager.ConnectionStrings[ConnectionStringName].ConnectionString;
        }

        public static DBLib GetConnectionDB()
        {
            if (db == null)
            {
                if (connectionString == null)
                    InitConnectionString();
                db = new DBLib(connectionString);
            }
            return db;
        }

        public static void CloseConnectionDB() { Close(ref db); }
        public static void CloseConnection() { Close(ref connection); }
        public static void CloseConnectionRtl() { Close(ref connectionRtl); }
        public static void CloseConnectionTS() { Close(ref connectionTS); }
        public static void CloseConnectionDWH() { Close(ref connectionDWH); }
        public static void CloseConnectionWF() { Close(ref connectionWF); }

        private static void Close(ref DBLib lib)
        {
            // Closing an empty slot does nothing, so each Close method may be called repeatedly.
            if (lib == null) return;
            lib.Close();
            lib = null;
        }
    }
}
