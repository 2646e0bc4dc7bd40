using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using cz.belletix.isor.Utils;

namespace cz.belletix.isor.Frame
{
	/// <summary>
	/// Zakladni predek vsech kontrolek
	/// </summary>
	public class BaseControl : System.Web.UI.UserControl
	{
		/// <summary>
		/// Null until the hosting frame assigns it. Alert, the AsyncAlert helpers and AsyncConfirm
		/// dereference it without a check. Only CodeLanguage falls back.
		/// </summary>
		public MainFrame mMainFrame;

        /// <summary>
        /// kod jazyka aktualniho uzivatele, pouzit v runtime.config
        /// </summary>
        public string CodeLanguage
        {
            get { return (mMainFrame != null) ? mMainFrame.CodeLanguage : MainFrame.GetCodeLanguage(); }
        }

		/// <summary>
		/// GetString se vola z podrizenych kontrolek. Volani do singletonu trvalo prilis dlouho. Tohle je rychlejsi.
		/// </summary>
		/// <param name="name">Klic pro  GetString</param>
		/// <returns></returns>
		public static string GetString(string name)
		{
			return Resource.GetString(name);
		}

		/// <summary>
		/// GetImagePath se vola z podrizenych kontrolek. Volani do singletonu trvalo prilis dlouho. Tohle je rychlejsi.
		/// </summary>
		/// <param name="filename">Filename pro  GetImagePath</param>
		/// <returns>Vraci cestu k obrazku pro aktualni theme</returns>
		public static string GetImagePath(string filename)
		{
			return Resource.GetImagePath(filename);
		}

		protected void Alert(string text)
		{
			mMainFrame.Alert(text);
		}

		protected void AsyncAlert(string text)
		{
			mMainFrame.AsyncAlert(text);
		}

		public void AsyncAlertAndRedirect(string aText, string url)
		{
			mMainFrame.AsyncAlertAndRedirect(aText, url);
		}

		protected void AsyncAlertDelayed(string text)
		{
			mMainFrame.AsyncAlertDelayed(text);
		}

		/// <summary>
		/// Pouze nastavi Session["ALERT"], ktery je po OnPreRender zobrazen - vola se v Page_Load;
		/// vola se primo, ne pres mMainFrame;
		/// </summary>
		/// <param name="text"></param>
		protected void SetSessionAlert(string text)
		{
			// The first alert is stored as is, to avoid a leading newline. Later alerts in the
			// same request are appended on new lines so all of them are shown.
			if (Session["ALERT"] == null || String.IsNullOrEmpty(Session["ALERT"].ToString()))
			{
				Session["ALERT"] = text;
			}
			else
			{
				Session["ALERT"] = Session["ALERT"] + "\n" + text;
			}
		}

		protected Control GetAsyncPostbackSender()
		{
			Control asyncPostbackSender = null;

			// GetCurrent returns null when the page has no ScriptManager, so this method requires
			// one on the page.
			ScriptManager sm = System.Web.UI.ScriptManager.GetCurrent(this.Page);
			if (sm.IsInAsyncPostBack)
			{
				//	Taky dostanu Control, ktery vyvolal async postback
				asyncPostbackSender = this.Page.FindControl(sm.AsyncPostBackSourceElementID);
			}

			// Null outside an async postback, or when Page.FindControl does not find the source
			// ID.
			return asyncPostbackSender;
		}

		/// <summary>
		/// Zobrazi modalni okno (modal popup extender) s nastavitelnym chovanim
		/// </summary>
		/// <param name="stText">Text zobrazeny v okne</param>
		/// <param name="stInputTypeHiddenId">Promenna reprezentujici odpoved ANO/NE, po submit se nastavi
		/// na 1(ANO) nebo 0(NE)</param>
		/// <param name="asyncButtonId">Button, ktery ma byt stisknut</param>
		public void AsyncConfirm(string stText, string stInputTypeHiddenId, string asyncButtonId)
		{
			AsyncConfirm(stText, stInputTypeHiddenId, asyncButtonId, false);
		}

		public void AsyncConfirm(string stText, string stInputTypeHiddenId, string asyncButtonId, bool bSubmitOnlyOK)
		{
			mMainFrame.Confirm(stText, stInputTypeHiddenId, asyncButtonId, bSubmitOnlyOK);
		}
		
		public void SetCalendarButton(ImageButton aImageButton, TextBox aTextBox)
		{
			// Rendered ClientIDs are passed because the script works on the client elements.
			// Returning its result lets a false value cancel the image button's postback.
			aImageButton.Attributes.Add("onclick", "return f_showcalendar('" + aTextBox.ClientID +
											"','" + aImageButton.ClientID + "')");
			Util.SetCalendar(this.Page);
		}

		/// <summary>
		///		Vraci bazovou cast URL serveru v podobe ("http://SERVER_NAME[:SERVER_PORT]").
		///		T.j. dosadi se SERVER_NAME ze zadosti a pokud je SERVER_PORT ruzny od 80, dosadi
		///		se i SERVER_PORT (bez koncoveho lomitka "/").
		/// </summary>
		/// <returns>
		///		%URL% v podobe "http://SERVER_NAME[:SERVER_PORT]".
		/// </returns>
		public string GetServerBaseUrl()
		{
			int port = Convert.ToInt32(HttpContext.Current.Request.ServerVariables["SERVER_PORT"]);
			string url = "http://" + HttpContext.Current.Request.ServerVariables["SERVER_NAME"];

			if (port != 80)
			{
				url = url + ":" + port.ToString();
			}

			return url;
		}

		/// <summary>
		/// Odstrani vsechny polozky historie ulozene v session.
		/// </summary>		
		public static void ResetHistory()
		{
			HttpContext httpContext = HttpContext.Current;
			History hist = (History)httpContext.Session[History.KEY_HISTORY];
			// Without a history in session there is nothing to reset. This method never creates
			// one.
			if (hist == null) return;
			hist.RemoveAllHItems();
			httpContext.Session.Add(History.KEY_HISTORY, hist);
		}

		/// <summary>
		///		RemoveHItemsAt - provede zruseni 1 a vice prvku v history 
		/// </summary>
		/// <param name="aPageId"></param>
		public static void SetHistoryExtra(string aPageId)
		{
			HttpContext httpContext = HttpContext.Current;
			History hist = (History)httpContext.Session[History.KEY_HISTORY];
			if (hist == null) return;
			hist.RemoveHItemsAt(aPageId);
			httpContext.Session.Add(History.KEY_HISTORY, hist);
		}

		/// <summary>
		/// Vlozi do historie predchozi stranku (podle udaju ulozenych v session),
		/// ulozi do session udaje o aktualni strance a vlozi aktualni stranku do historie.
		/// </summary>
		/// <param name="aPageId">Aktualni idTab PageId </param>
		/// <param name="aPageUrl">URL aktualni page</param>
		public static void SetHistory(string aPageId, string aPageUrl)
		{
			// Order matters: the previous page is recorded first, then session is overwritten with
			// the current page. Swapping these would record the current page as its own
			// predecessor.
			HttpContext httpContext = HttpContext.Current;
			History hist = (History)httpContext.Session[History.KEY_HISTORY];
			// The history must already exist in session. Without it, the session page keys are not
			// updated either.
			if (hist == null) return;

			//	0.	Naplneni aktualni adresy - v oddeleni od PAge url protoze se muze menit zavisle na tom jestli se meni query string
			string aPageFullUrl = MainFrame.PgUrl + '?' + httpContext.Request.ServerVariables["QUERY_STRING"];

			//	1.	INSERT DO HItemu;
			//	1.1	Natahnuti informaci z Session do promennych oldPageId=<aPageId>, oldPageName=<aPageUrl>
			string oldPageId = (string)httpContext.Session[History.KEY_PAGEID];
			string oldPageName = (string)httpContext.Session[History.KEY_PAGENAME];
			string oldPageFullUrl = (string)httpContext.Session[History.KEY_FULLURL];
			 
			//	1.2	INSERT DO HISTORY
			if (oldPageId != null && oldPageId != string.Empty)
			{
				
				string uriPrviPredHItemem = string.Empty;

				string urlPar = Util.GetUrlStringParameter("ReturnUrl");
				
				// ReturnUrl is used unless there is a referrer and either no stored page name or a
				// decoded ReturnUrl that lacks it. In those cases the referrer's path is used.
				if (urlPar != string.Empty) // je nastaveno ReturnUrl
				{
					uriPrviPredHItemem = urlPar;					
					//	1.2.0	Jdu z Gridu provedu kontrollu URL referrer a pagename
					Uri uri = HttpContext.Current.Request.UrlReferrer;
					if (uri != null) //vracim se z detailu do gridu
					{
						if (oldPageName == null)
							uriPrviPredHItemem = uri.PathAndQuery;
						else if (HttpContext.Current.Server.UrlDecode(uriPrviPredHItemem).IndexOf(oldPageName.ToString()) == -1) //vracim se z jinejch formulari (i add<>detail)
							uriPrviPredHItemem = uri.PathAndQuery;
					}
					
				}
				else
				{
					//	1.2.2	Z detailu se vracim do Gridu,   
					NavigationStack ns = NavigationStack.GetNS();
					// When the top of the navigation stack is the previous page, its stored full
					// URL is used.
					if (!ns.IsEmpty && ns.GetTopPgUrl()== oldPageName)  //pageName==pgUrl
					{
						uriPrviPredHItemem = ns.GetTopFullUrl();
					}
					else
					{
						//	1.2.3	Jinak se pouzije posledni kompletni url ze session
						uriPrviPredHItemem = oldPageFullUrl;
					}
				}
				
				hist.InsertParamHItem(oldPageId, uriPrviPredHItemem);
			}

			//2.	Nastav informace do session
			httpContext.Session.Add(History.KEY_PAGEID, aPageId);
			httpContext.Session.Add(History.KEY_PAGENAME, aPageUrl);
			httpContext.Session.Add(History.KEY_FULLURL, aPageFullUrl);

			//3.	Vlozeni aktualniho formulare do historie
			hist.InsertHItem(aPageId, "");
      
			httpContext.Session.Add(History.KEY_HISTORY, hist);
		}

	}
}
