/*
 * Records request timings in the RM_LOGPERFORMANCE table, one row per request. SaveRequest takes a
 * new id from the RM_LOGPERFORMANCE_SEQ sequence, inserts the row and returns that id.
 * SaveRedirect, SaveServerResponse and SaveClientResponse then update the same row by that id.
 * SaveExtraCode finds the id in the session under "Session_IdLogPerformance". Logging reads an
 * on/off flag from app settings and caches it.
 */
using log4net;
using System.Reflection;
using System;
using System.Web.Caching;
using cz.belletix.db;
using cz.belletix.isor.Utils;

namespace cz.belletix.isor.Frame
{
	/// <summary>
	/// Class for logging performance impact of ISOR parts
	/// </summary>
	public class PerformanceLog
	{
		//log instance
		private static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

		#region General

		/// <summary> Is system logging performance? </summary>
		public static bool Logging {
			get {
				object oc = System.Web.HttpContext.Current.Cache.Get("LoggingPerformance");
				// On a cache miss the flag is read from configuration, and a missing or empty
				// setting becomes "0". It is then cached with a 20-minute absolute expiry, so a
				// changed setting can take up to 20 minutes to show.
				if (oc == null)
				{
					oc = System.Configuration.ConfigurationManager.AppSettings["LoggingPerformance"];
					if (oc == null || oc.ToString() == string.Empty)
						oc = "0";

					System.Web.HttpContext.Current.Cache.Add("LoggingPerformance", oc, null, DateTime.Now.AddMinutes(20), System.Web.Caching.Cache.NoSlidingExpiration,
						CacheItemPriority.Normal, null);
				}
				// Only the value 1 enables logging: "1" gives true, while "0" or "2" give false.
				return Convert.ToInt32(oc) == 1;
			}
		}

		/// <summary> Save log of request performance. </summary>
		public static long SaveRequest(DBLib aDb, string aIP, DateTime aClientSubmit, string aURL, string aForm, string aAction, DateTime aServerAccess, string aUser, long aIdUser) {
			// The id is fetched before the insert so the same value can be stored in IDLOG and
			// returned to the caller for later updates.
			string sql = "SELECT RM_LOGPERFORMANCE_SEQ.NextVal FROM DUAL";
			long iD = aDb.GetLongResult(sql, null);
			// URL_TO and FORM_TO start equal to URL and FORM, so a row never passed to
			// SaveRedirect shows its source as its target.
			sql = @"INSERT INTO RM_LOGPERFORMANCE (IDLOG, IP, URL, FORM, URL_TO, FORM_TO, ACTION, CLIENTREQUEST, SERVERREQUEST, USERNAME, IDUSER)
										 VALUES (@ID, @IP, @URL, @FRM, @URL, @FRM, @ACT, @CR, @SR, @U, @IDU)";

			ParameterCollection p = new ParameterCollection(aDb);
			p.AddLong("ID", iD);
			p.AddString("IP", aIP);
			p.AddString("URL", Util.CutString(aURL, 1000));
			p.AddString("FRM", aForm);
			p.AddString("ACT", aAction);
			p.AddDateTime("CR", aClientSubmit);
			p.AddDateTime("SR", aServerAccess);
			p.AddString("U", aUser);
			p.AddLong("IDU", aIdUser);

			aDb.ExecuteNonQuery(sql, p);

			return iD;
		}

		/// <summary> Save redirrect of request. </summary>
		public static void SaveRedirect(DBLib aDb, long aIdLog, string aURL, string aForm) {
			string sql = @"UPDATE RM_LOGPERFORMANCE SET URL_TO = @URL, FORM_TO = @FRM WHERE IDLOG = @ID";

			ParameterCollection p = new ParameterCollection(aDb);
			p.AddLong("ID", aIdLog);
			p.AddString("URL", Util.CutString(aURL, 1000));
			p.AddString("FRM", aForm);

			aDb.ExecuteNonQuery(sql, p);
		}

		/// <summary> Save server response. </summary>
		public static void SaveServerResponse(DBLib aDb, long aIdLog, DateTime aTime) {
			string sql = @"UPDATE RM_LOGPERFORMANCE SET SERVERRESPONSE = @SR WHERE IDLOG = @ID";

			ParameterCollection p = new ParameterCollection(aDb);
			p.AddLong("ID", aIdLog);
			p.AddDateTime("SR", aTime);

			aDb.ExecuteNonQuery(sql, p);
		}

		/// <summary> Save client response. </summary>
		public static long SaveClientResponse(DBLib aDb, long aIdLog, DateTime aTime) {
			try
			{
				string sql = @"UPDATE RM_LOGPERFORMANCE SET CLIENTRESPONSE = @CR WHERE IDLOG = @ID";

				ParameterCollection p = new ParameterCollection(aDb);
				p.AddLong("ID", aIdLog);
				p.AddDateTime("CR", aTime);

				aDb.ExecuteNonQuery(sql, p);
				return aIdLog;
			}
			catch (Exception)
			{
				// Any failure is swallowed and -1 is returned instead of the id, so the caller can
				// tell the update did not happen.
				return -1;
			}

		}

		/// <summary> Save extra code. </summary>
		public static void SaveExtraCode(DBLib aDb,  string aCode) {
			try
			{
				// If the session holds no id, unboxing null throws, and the catch below logs it
				// instead of failing the request.
				long aIdLog = (long)System.Web.HttpContext.Current.Session["Session_IdLogPerformance"];
				string sql = @"UPDATE RM_LOGPERFORMANCE SET EXTRACODE = @C WHERE IDLOG = @ID";

				ParameterCollection p = new ParameterCollection(aDb);
				p.AddLong("ID", aIdLog);
				p.AddString("C", aCode);

				aDb.ExecuteNonQuery(sql, p);
			}catch(Exception ex)
			{
				log.Error(ex);
			}
		}

		#endregion
	}
}
