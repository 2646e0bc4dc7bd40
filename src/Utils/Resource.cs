using System.Configuration;
using System.Globalization;
using System.Resources;

namespace cz.belletix.isor.Utils
{
    /// <summary>
    /// Texty a obrazky webu.
    /// </summary>
    public class Resource
    {
        public const string BaseName = "cz.belletix.isor.Frame.Resources.Strings";

        private static readonly ResourceManager manager = new ResourceManager(BaseName, typeof(Resource).Assembly);

        /// <summary>
        /// Text pro aktualni UI culture; klic bez textu vrati klic.
        /// </summary>
        public static string GetString(string key)
        {
            return manager.GetString(key, CultureInfo.CurrentUICulture) ?? key;
        }

        /// <summary>
        /// URL obrazku pro aktualni theme (nastaveni Placement).
        /// </summary>
        public static string GetImagePath(string file)
        {
            return Util.AppPathWithSlash() + "images/" + ConfigurationManager.AppSettings["Placement"].ToUpper() + "/" + file;
        }
    }
}
