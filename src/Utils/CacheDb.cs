/*
 * Caches query results in the ASP.NET application cache for a fixed ten minutes from the moment
 * they are stored. An instance binds one key to a DataTable, while the static generic method
 * caches a list built row by row, with an optional post-processing step. Both check the cache
 * first and query the database only on a miss.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.Caching;
using cz.belletix.db;

namespace cz.belletix.isor.Utils
{
    /// <summary>
    /// Vysledky dotazu drzene v ASP.NET cache pod klicem po pevnou dobu.
    /// </summary>
    public class CacheDb
    {
        public const int CacheMinutes = 10;

        /// <summary>
        /// The key alone identifies the entry: sql and p are not part of it, so different queries
        /// under one key share the same cached result until it expires.
        /// </summary>
        private readonly string key;

        public CacheDb(string key)
        {
            this.key = key;
        }

        public DataTable GetData(DBLib db, string sql, ParameterCollection p)
        {
            DataTable dt = HttpRuntime.Cache[key] as DataTable;
            if (dt == null)
            {
                dt = db.GetDataTable(sql, p);
                Store(key, dt);
            }
            return dt;
        }

        public static List<T> GetData<T>(string key, DBLib db, string sql, ParameterCollection p,
            Func<DataRow, T> build, Func<List<T>, List<T>> postBuild)
        {
            List<T> list = HttpRuntime.Cache[key] as List<T>;
            if (list == null)
            {
                list = new List<T>();
                foreach (DataRow dr in db.GetDataTable(sql, p).Rows)
                    list.Add(build(dr));
                if (postBuild != null)
                    list = postBuild(list);
                Store(key, list);
            }
            return list;
        }

        private static void Store(string key, object value)
        {
            // Absolute expiration with sliding expiration turned off, so reading an entry does not
            // extend its lifetime.
            HttpRuntime.Cache.Insert(key, value, null, DateTime.Now.AddMinutes(CacheMinutes), Cache.NoSlidingExpiration);
        }
    }
}
