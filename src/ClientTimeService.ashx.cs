/*
 * HTTP handler that records a client's response time against a performance log entry. When the
 * cached LoggingPerformance flag is 1, it parses ClientTime and saves it through PerformanceLog,
 * answering Y if the returned id matches the request's id and N otherwise. With the flag off it
 * answers NOT.
 */
using System;
using System.Web;
using System.Web.SessionState;
using cz.belletix.db;
using cz.belletix.isor.Utils;

namespace cz.belletix.isor.Frame
{
	/// <summary>
	/// Uklada cas odezvy klienta do logu vykonu.
	/// </summary>
	public class ClientTimeLogService : IHttpHandler
	{
		private object mIdLog;
		private object mClientTime;

		public void ProcessRequest(HttpContext context)
		{

			try
			{   
				context.Response.ClearContent();

                object loggingPerformance = System.Web.HttpContext.Current.Cache.Get("LoggingPerformance");

                // A missing flag, or any value other than 1, turns the handler off.
                if (loggingPerformance == null || Convert.ToInt32(loggingPerformance) != 1)
                {
                    context.Response.Write("NOT");
                    return;
                }

                mIdLog = System.Web.HttpContext.Current.Request.Params["id"];
				mClientTime = System.Web.HttpContext.Current.Request.Params["ClientTime"];

				// ClientTime must hold six slash-separated integers: year, month, day, hour,
				// minute, second. Fewer parts or bad values throw, and the response body stays
				// empty.
				string[] parts = mClientTime.ToString().Split('/');

				DateTime dt = new DateTime(Convert.ToInt32(parts[0]), Convert.ToInt32(parts[1]), Convert.ToInt32(parts[2]), 
					Convert.ToInt32(parts[3]), Convert.ToInt32(parts[4]), Convert.ToInt32(parts[5]));

				long result =  cz.belletix.isor.Frame.PerformanceLog.SaveClientResponse(Db.GetConnectionDB(), Convert.ToInt64(mIdLog), dt);
				
				context.Response.Write( result == Convert.ToInt64(mIdLog) ? "Y" : "N");
			}

			catch (Exception)
			{
				
			}

		}

		public bool IsReusable
		{
			// Instances are not reused, so the per-request fields are not shared between requests.
			get{ return false;}
		}
	}
}
