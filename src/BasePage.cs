/*
 * Static helpers shared by pages: resource strings and image paths go to Resource, the theme comes
 * from configuration, and alerts go through Util.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Resources ;
using System.Configuration;

using cz.belletix.isor.Utils;

namespace cz.belletix.isor.Frame
{
	/// <summary>
	/// Top: zakladni predek pro vsechny page. Vyuziti: static property.
	/// </summary>
	public class BasePage : Page
	{
		public  static string GetString(string name)
		{
			return Resource.GetString(name);
		}

		public  static string GetImagePath(string filename)
		{
			return Resource.GetImagePath(filename);
		}

		public static string PageTheme()
		{
			// Upper-cases the Placement app setting, which must be present.
			return ConfigurationManager.AppSettings["Placement"].ToUpper();
		}

		public void Alert(string text)
		{
			Util.Alert(this, text);
		}

		public string GetCurrentLanguageCode()
		{
			// Always returns CZ, whatever the user's culture.
			return "CZ";
		}
	}
}
