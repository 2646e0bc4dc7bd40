/*
 * Frames every screen of the application. Page_Init reads the user's tabs, the request parameters
 * and the HeaderInfo cookie. Page_Load logs request timing, checks maintenance and renders the tab
 * strip. Page_PreRender builds the breadcrumb history, the partner and folder header, and the menu
 * tree. The selected partner and folder ids live in the HeaderInfo cookie: assigning IdSelPartner
 * or IdSelFolder rewrites it, while the initial read sets the backing fields directly. Content
 * pages call its public helpers to raise alerts and confirm dialogs through the ScriptManager,
 * check page rights and copy URL parameters, and a performance log id in session links Page_Load
 * to Page_PreRender.
 */
using System;
using System.Text;
using NORSATIX.Isor.Common.Utils.Extensions;
using cz.belletix.isor.Utils;
using System.Data;
using System.Configuration;
using System.Collections.Generic;
using cz.belletix.db;
using Db = cz.belletix.isor.Utils.Db;
using NORSATIX.Isor.Common.Services;

namespace cz.belletix.isor.Frame {

	public partial class MainPage : System.Web.UI.MasterPage {

		#region ========== INTERNAL TYPES ==========

		/// <summary>
		/// One node of the menu tree returned by UserRightsDb.GetUserMenuItems. It renders itself
		/// as an anchor through ToString, and WriteMenu must set AppUrlPars before that happens.
		/// </summary>
		public class MenuItem {

			public int Id { get; set; }

			public int? ParentId { get; set; }

			public string Name { get; set; }

			public string PageUrl { get; set; }

			public string UrlPars { get; set; }

			public string AppUrlPars { get; set; }

			public bool IsSubMenu { get; set; }

			public bool IsSubSubMenu { get; set; }

			public List<MenuItem> Children {
				get;
				set;
			}

			/// <summary>
			/// idMenuItemOver is a raw database value, and DBNull leaves ParentId null. Example:
			/// DBNull with isSubMenu true gives IsSubMenu true and IsSubSubMenu false. Parent 7
			/// with isSubMenu true gives IsSubMenu false and IsSubSubMenu true. Children starts
			/// empty and is filled by whoever builds the tree.
			/// </summary>
			public MenuItem(int id, object idMenuItemOver, string name, string pageUrl, string urlPars, bool isSubMenu) {
				this.Id = id;

				if (!Convert.IsDBNull(idMenuItemOver))
					this.ParentId = Convert.ToInt32(idMenuItemOver);

				this.Name = name;
				this.PageUrl = pageUrl;
				this.UrlPars = urlPars;
				this.IsSubMenu = !ParentId.HasValue;
				this.IsSubSubMenu = !ParentId.HasValue ? false : isSubMenu;
				this.Children = new List<MenuItem>();
			}

			/// <summary>
			/// Builds MainFrame.PgUrl + "?" + AppUrlPars, then "&amp;" + UrlPars when non-empty,
			/// then "&amp;InvokedFromMenu=Yes". Example: AppUrlPars "a=1" and UrlPars "b=2" give
			/// "...?a=1&amp;b=2&amp;InvokedFromMenu=Yes". An empty PageUrl returns null, which
			/// ToString renders as an empty href.
			/// </summary>
			private string GetUrl() {
				if (string.IsNullOrEmpty(PageUrl))
					return null;

				var url = string.Format("{0}?{1}", MainFrame.PgUrl, AppUrlPars);

				if (UrlPars.Length > 0)
					url += string.Format("&{0}", UrlPars);

				//when opening language form, we don't want enable back button - which will appear after adding InvokedFromMenuParamString to URL
				if (PageUrl != "EssCorp/CodeLanguageChange.ascx")
					url += string.Format("&{0}", GetInvokedFromMenuParamString());

				return url;
			}

			/// <summary>
			/// StringBuilder.Append(object) in WriteMenu calls this, so the URL is computed from
			/// whatever AppUrlPars holds at that moment.
			/// </summary>
			public override string ToString() {
				return $"<a href=\"{GetUrl()}\"><span>{Name}</span></a>";
			}
		}

		#endregion ========== INTERNAL TYPES ==========

		#region ========== CLASS MEMBERS ==========

		/// <summary>
		/// Shared by alerts, the performance logging paths and the header error handlers.
		/// </summary>
		private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Keys and cookie name shared by SetHeaderInfoCookie (writing) and InitHeaderInfoParams
		/// (reading); both sides must use the same strings.
		/// </summary>
		public const string IdSelPartnerValueName = "IdSelPartner";
		public const string IdSelFolderValueName = "IdSelFolder";
		public const string HeaderInfoCookieName = "HeaderInfo";

		/// <summary>
		/// Session key read in Page_Load. Its text is shown through Alert on the next request that
		/// loads this master, then set to null, so each message appears once.
		/// </summary>
		public const string SessionAlert = "ALERT";

		// Identifikator url parametru, ktery signalizuje stranku byla otevrena ze stranky MenuPage
		private const string InvokedFromMenuUrlParamIdent = "InvokedFromMenu";
		/// <summary>
		/// With the identifier this forms "InvokedFromMenu=Yes", which is appended to tab,
		/// active-module and menu links. IsPageInvokedFromMenu matches it case-sensitively.
		/// </summary>
		private const string InvokedFromMenuUrlParamValue = "Yes";

		// Identifikator url parametru, ktery signalizuje stranku byla otevrena ze stranky HeaderInfo
		private const string InvokedFromHeaderUrlParamIdent = "InvokedFromHeader";
		/// <summary>
		/// Forms "InvokedFromHeader=Yes". Every tab link and the active-module link carry it as
		/// well.
		/// </summary>
		private const string InvokedFromHeaderUrlParamValue = "Yes";

		/// <summary>
		/// Filled by InitParamsFromRequest in Page_Init, only for logged-in users. GetParams hands
		/// out new instances, so setting properties on those does not touch this object.
		/// </summary>
		private readonly AppUrlParameters urlPars = new AppUrlParameters();
		/// <summary>
		/// The user's tabs from ReadTabs. It stays null on anonymous requests; FindTab then returns
		/// null and the repeater binds to nothing.
		/// </summary>
		private DataTable dtTabs;
		/// <summary>
		/// IdTab of the first tab row, used when the request carries no IdTab. It stays empty if
		/// the user has no tabs.
		/// </summary>
		private string firstIdTab = string.Empty;
		/// <summary>
		/// Empty unless CheckMaintenance finds planned maintenance. The text already contains
		/// &amp;nbsp; entities.
		/// </summary>
		protected string MaintenanceMessage = string.Empty;
		/// <summary>
		/// Copy of the IdTab taken in Page_Load, after InitParamsFromRequest has applied its
		/// aliases and the first-tab fallback.
		/// </summary>
		protected string logoIdTab;

		/// <summary>
		/// Backing field. InitHeaderInfoParams assigns it directly, so reading the cookie does not
		/// trigger a cookie rewrite or partner sync.
		/// </summary>
		private long? idSelPartner;

		/// <summary>
		/// Backing field, assigned directly by InitHeaderInfoParams for the same reason as
		/// idSelPartner.
		/// </summary>
		private long? idSelFolder;

		/// <summary>
		/// Partner type ids compared with IdPartnerType and IdPartnerType2 in
		/// GetPartnerNameAndIdent. The value 4 is also the one the partner query's DECODE treats
		/// specially.
		/// </summary>
		public const int COMPANY = 1;
		public const int CITIZEN = 2;
		public const int ENTREPRENEUR = 3;
		public const int SUBJECTDIRECTORY = 4;

		/// <summary>
		/// Every assignment, even of the same id, rewrites the HeaderInfo cookie. When the value is
		/// non-null it also runs the partner lookup and save, which may raise an alert.
		/// </summary>
		public long? IdSelPartner
		{
			get
			{
				return idSelPartner;
			}

			set
			{
				idSelPartner = value;
				SetHeaderInfoCookie();
			}
		}

		/// <summary>
		/// Setting a folder rewrites the whole cookie from both current values. This includes the
		/// partner sync whenever IdSelPartner has a value.
		/// </summary>
		public long? IdSelFolder
		{
			get
			{
				return idSelFolder;
			}

			set
			{
				idSelFolder = value;
				SetHeaderInfoCookie();
			}
		}

		#endregion ========== CLASS MEMBERS ==========
		/// <summary>
		/// Example: with ISOR_Version unset or empty the title is "RB". A configured value v gives
		/// "RB - v".
		/// </summary>
		protected string IsorTitle {
			get {
				string sVersion = ConfigurationManager.AppSettings["ISOR_Version"]; //verzi do titulku jen, pokud je v app.config nastavena
				return $"RB{ (!string.IsNullOrEmpty(sVersion) ? " - " + sVersion : "") }";
			}
		}

		// === EVENTS ===
		protected void Page_Init(object sender, System.EventArgs e) {
			// Attached in Init so the handler is in place before Page_Load calls DataBind.
			rptTabs.ItemDataBound += new System.Web.UI.WebControls.RepeaterItemEventHandler(this.rptTabs_ItemDataBound);

			// Stored on every request. CheckPerformanceLogging and Save_PerformanceLog cast it
			// back to DateTime as the server-side start time.
			Session["Session_ServerAccessTime"] = System.DateTime.Now;

			if (UserIdentity.Current != null) 
			{
				// Order matters: ReadTabs must run first because InitParamsFromRequest falls back
				// to firstIdTab and searches dtTabs through TabDefaultPage. InitHeaderInfoParams
				// may then query the main borrower.
				ReadTabs();
				InitParamsFromRequest();
				InitHeaderInfoParams();
			}
			else {
				// Anonymous requests only clear PgUrl; the other parameters keep their defaults.
				urlPars.PgUrl = string.Empty;
			}

			if (UserIdentity.Current != null)
				Util.SetSessionLoggedUser(System.Web.HttpContext.Current.ApplicationInstance.Application, System.Web.HttpContext.Current.Session.SessionID, UserIdentity.Current.IdUser);
		}

		protected void Page_Load(object sender, System.EventArgs e) {
			// Runs first so the performance row is created, and its id stored in session, before
			// the rest of the page logic.
			CheckPerformanceLogging();
			CheckMaintenance();
			logoIdTab = urlPars.IdTab;

			if (UserIdentity.Current != null)
				Link_Logout.Text = UserIdentity.Current.DisplayName;

			// DataBind raises rptTabs_ItemDataBound once per tab row.
			rptTabs.DataSource = dtTabs;
			rptTabs.DataBind();

			int index;
			DataRow dr = FindTab(urlPars.IdTab, out index);
			if (dr != null) {
				// Example: IdTab "MS", DefaultPage "X.ascx", UrlParams "p=1" give
				// "MainFrame.aspx?IdTab=MS&PgUrl=X.ascx&p=1&InvokedFromMenu=Yes&InvokedFromHeader=Yes".
				// The link stays unset when the current IdTab is not among the user's tabs.
				linkActiveModule.NavigateUrl = string.Format("MainFrame.aspx?IdTab={0}&PgUrl={1}&{2}&{3}&{4}", dr["IdTab"], dr["DefaultPage"], dr["UrlParams"], GetInvokedFromMenuParamString(), GetInvokedFromHeaderParamString());
				linkActiveModule.Text = (string) dr["Name"];
			}

			if (!IsPostBack)
			{
				// Only a first GET coming from a menu or tab link resets the NavigationStack;
				// postbacks keep it.
				if (IsPageInvokedFromMenu()) {
					NavigationStack.GetNS().Clear();
				}
			}

			// The cast assumes the markup has a BODY control. The class attribute is only set when
			// BasePage.PageTheme returns something.
			System.Web.UI.HtmlControls.HtmlGenericControl bodyCtrl = (System.Web.UI.HtmlControls.HtmlGenericControl) FindControl("BODY");
			string bodyClass = BasePage.PageTheme();
			if (!string.IsNullOrEmpty(bodyClass))
				bodyCtrl.Attributes["class"] = bodyClass;

			// Calls the client function f_wait whenever the browser leaves the page.
			bodyCtrl.Attributes.Add("onbeforeunload", "f_wait()");

			// Clearing the session value right after showing it makes the alert a one-shot.
			if (this.Session[SessionAlert] != null) {
				Alert(this.Session[SessionAlert].ToString());
				this.Session[SessionAlert] = null;
			}
		}

		/// <summary>
		/// Runs after the content page's event handlers, so the header and menu reflect selections
		/// changed during this request.
		/// </summary>
		protected void Page_PreRender(object sender, System.EventArgs e) {
			// ShowHeaderInfo may assign IdSelPartner, which rewrites the cookie and can raise
			// alerts. BindMenu runs last.
			InitHistory();
			ShowHeaderInfo();
			if (UserIdentity.Current != null) {
				BindMenu();
			}

			// On a redirect the performance id stays in session. The next request's
			// CheckPerformanceLogging then records it as a redirect.
			if (Response.IsRequestBeingRedirected)
				return;

			if (PerformanceLog.Logging) {
				try {
					// Throws when no id is in session. The exception is caught below and only
					// logged.
					Int64 id = (Int64)Session["Session_IdLogPerformance"];
					Performance_IdLog.Text = id.ToString();
					PerformanceLog.SaveServerResponse(Db.GetConnectionDB(), id, System.DateTime.Now);
					// Cleared so the next request starts a new performance row.
					Session["Session_IdLogPerformance"] = null;
				} catch (Exception ex) {
					log.ErrorFormat("Nastala chyba performance testování SaveServerResponse:  {0}", ex);
				}

			}
		}

		/// <summary>
		/// Only data rows are rendered; header, footer and separator items are skipped.
		/// </summary>
		private void rptTabs_ItemDataBound(object sender, System.Web.UI.WebControls.RepeaterItemEventArgs e) {
			if (!e.Item.ItemType.In(System.Web.UI.WebControls.ListItemType.Item, System.Web.UI.WebControls.ListItemType.AlternatingItem))
				return;

			DataRowView dr = e.Item.DataItem as System.Data.DataRowView;
			if (dr == null)
				return;

			System.Web.UI.WebControls.Literal ltTab = e.Item.FindControl("ltTab") as System.Web.UI.WebControls.Literal;
			if (ltTab == null)
				return;

			// Example: row IdTab "ms" with request IdTab "MS" compares equal under the
			// culture-aware, case-insensitive check. The item becomes "<li class="active">" with
			// label "MS".
			bool isActiveTab = String.Equals(dr["IdTab"].ToString(), urlPars.IdTab, System.StringComparison.CurrentCultureIgnoreCase);
			ltTab.Text = string.Format("<li {0}><a href=\"MainFrame.aspx?IdTab={1}&PgUrl={2}&{3}&{4}&{5}\">{6}</a></li>",
				isActiveTab ? "class=\"active\"" : null,
				dr["IdTab"],
				dr["DefaultPage"],
				dr["UrlParams"],
				GetInvokedFromMenuParamString(),
				GetInvokedFromHeaderParamString(),
				dr["IdTab"].ToString().ToUpper()
			);
		}

		// === PUBLIC METHODS ===
		public AppUrlParameters GetParams() {
			// Returns a new object, so callers such as BindMenu can change PgUrl without affecting
			// urlPars.
			return new AppUrlParameters(urlPars);
		}

		// Vrati string, ktery signalizuje ze stranka byla otevrena ze stranky MenuPage
		public static string GetInvokedFromMenuParamString() {
			// Returns "InvokedFromMenu=Yes" without a leading separator; callers add the "&".
			return InvokedFromMenuUrlParamIdent + "=" + InvokedFromMenuUrlParamValue;
		}

		// Vrati string, ktery signalizuje, ze stranka byla otevrena ze stranky HeaderInfo
		public static string GetInvokedFromHeaderParamString() {
			return InvokedFromHeaderUrlParamIdent + "=" + InvokedFromHeaderUrlParamValue;
		}

		public static bool IsPageInvokedFromMenu() {
			// Exact, case-sensitive match; a value of "yes" does not count.
			return Util.GetUrlStringParameter(InvokedFromMenuUrlParamIdent) == InvokedFromMenuUrlParamValue;
		}

		public static bool IsPageInvokedFromHeader() {
			return Util.GetUrlStringParameter(InvokedFromHeaderUrlParamIdent) == InvokedFromHeaderUrlParamValue;
		}

		public void SetHiddenNoWait(bool nowait) {
			// Writes "1" for true and "0" for false into the hidden field.
			hiddenNoWait.Value = nowait ? "1" : "0";
		}

		/// <summary>
		/// The message goes through Util.ConvertStringForJS before it is placed in the quoted
		/// literal, and the alert fires after a 100 ms timeout. The ScriptManager ignores a second
		/// registration with the same type and key, so only the first Alert of a request appears.
		/// </summary>
		public void Alert(string msg) {
			log.InfoFormat("ALERT: {0}", msg);
			StringBuilder jsSB = new StringBuilder();

			jsSB.AppendLine("<script language='javascript' type='text/javascript'>");
			jsSB.AppendLine("  var txt = '" + Util.ConvertStringForJS(msg) + "';");
			jsSB.AppendLine("  setTimeout('alert(txt)',100)");
			jsSB.AppendLine("</script>");

			// ScriptManager.GetCurrent must find a manager on the page, which this master
			// provides. Async postbacks need the block registered on the update panel so it
			// travels with the partial response.
			if (System.Web.UI.ScriptManager.GetCurrent(Page).IsInAsyncPostBack) {
				//asynchronni postback probehl -> nastavime vystupni Block tak, aby byl spusten na klientovi.
				//je treba na nem spustit prikazy Js posilane z asynchronniho postbacku.
				System.Web.UI.ScriptManager.RegisterClientScriptBlock(upNoWait, upNoWait.GetType(), "AsyncAlert", jsSB.ToString(), false);
			}
			else {
				//synchronni postback probehl -> nastavime vystupni Block tak, aby byl spusten az po nacteni
				//stranky na klientovi
				System.Web.UI.ScriptManager.RegisterStartupScript(this, GetType(), "Alert", jsSB.ToString(), false);
			}
		}

		/// <summary>
		/// Za behu asynchronního postbacku - spustí na klientovi (v browseru)
		/// funkci, která okamžitě zobrazí upozornění Alert
		/// </summary>
		/// <param name="msg">Text zprávy</param>
		public void AsyncAlert(string msg) {
			// Simply delegates, so it behaves like Alert: a startup script on full postbacks and
			// an update-panel block on async ones.
			Alert(msg);
		}

		/// <summary>
		/// Shows the alert, then navigates to url. It uses the same "AsyncAlert" key as Alert's
		/// async path and AsyncAlertDelayed, so only the first of them registered in a request
		/// runs.
		/// </summary>
		public void AsyncAlertAndRedirect(string msg, string url) {
			StringBuilder jsSB = new StringBuilder();

			jsSB.AppendLine("<script language='javascript' type='text/javascript'>");
			jsSB.AppendLine("alert('" + Util.ConvertStringForJS(msg) + "');");
			jsSB.AppendFormat("window.location = '{0}';\n", url);
			jsSB.AppendLine("</script>");

			System.Web.UI.ScriptManager.RegisterClientScriptBlock(upNoWait, upNoWait.GetType(), "AsyncAlert", jsSB.ToString(), false);
		}

		/// <summary>
		/// Unlike Alert, this always registers on upNoWait, whatever the postback type.
		/// </summary>
		public void AsyncAlertDelayed(string msg) {
			StringBuilder jsSB = new StringBuilder();

			jsSB.AppendLine("<script language='javascript' type='text/javascript'>");
			jsSB.AppendLine("  var txt = '" + Util.ConvertStringForJS(msg) + "';");
			jsSB.AppendLine("  setTimeout('alert(txt)', 100);");
			jsSB.AppendLine("</script>");

			//postback zatím neproběhl - zaregistruj vystupní blok javascriptu
			System.Web.UI.ScriptManager.RegisterClientScriptBlock(upNoWait, upNoWait.GetType(), "AsyncAlert", jsSB.ToString(), false);
		}

		/// <summary>
		/// Ve stránce zaregistruj confirm a po kliknutí na toto tlačítko se na klientovi spustí funkce
		/// Zachycení tohoto volání a zpráce na klientovi není asynchronně - stránka se obnoví celá.
		/// Pro asynchronní spuštění použijte Confirm(...), kdy volateli postačuje, že do hidden TypeInputId se zapije
		/// volba uživatele (OK|CANCEL) a pomocí Async* tlačtika pošle požadavek na dootažení stránky z Atlasu.
		/// </summary>
		/// <param name="msg">Text otázky - zpravy</param>
		/// <param name="stInputTypeHiddenId">ID klientského hidden pole, které se plní odpovědí</param>
		/// <param name="asyncButtonId">ID tlačítka, které vyvolá asynchronní postback</param>
		/// <param name="bSubmitOnlyOK">Je potřeba po kliknutí na storno odeslat postback nebo ne.</param>
		public void Confirm(string msg, string stInputTypeHiddenId, string asyncButtonId, bool bSubmitOnlyOK) {

			// The hidden id is pasted into JavaScript names, so it must be valid inside an
			// identifier. Example: "hfOk" gives txtConfirmhfOk and getConfirmResulthfOk. Keys of
			// "Confirm" plus the id let confirms for different hidden fields coexist in one
			// request.
			if (System.Web.UI.ScriptManager.GetCurrent(Page).IsInAsyncPostBack) {
				//asynchronni postback probehl -> nastavime vystupni Block tak, aby byl spusten na klientovi.
				//je treba na nem spustit prikazy Js posilane z asynchronniho postbacku.
				StringBuilder js = new StringBuilder();
				js.Append("<script language='javascript' tye='text/javascript'>");
				js.AppendFormat("var txtConfirm{0} = '{1}';", stInputTypeHiddenId, Util.ConvertStringForJS(msg));
				js.AppendFormat("setTimeout('getConfirmResult{0}(txtConfirm{0})',100);", stInputTypeHiddenId);
				js.AppendFormat("function getConfirmResult{0}(txtPrompt)", stInputTypeHiddenId);
				js.Append("{");
				js.Append("var bResul = confirm(txtPrompt);");
				js.AppendFormat("var oHidden = document.getElementById('{0}');", stInputTypeHiddenId);
				js.Append("oHidden.value = (bResul ? '1' : '0');"); //nastavení hidden
				// The hidden value is always written. With bSubmitOnlyOK, the emitted "if
				// (bResul)" guards only the following click, so Cancel sends nothing.
				if (bSubmitOnlyOK)
					js.Append("if (bResul)");
				// Clicking the given button posts back asynchronously; the server then reads "1"
				// or "0" from the hidden field.
				js.AppendFormat("document.getElementById('{0}').click();", asyncButtonId); //odeslani hodnoty na server v asynchronnim postbacku
				js.Append("}");
				js.Append("</script>");
				System.Web.UI.ScriptManager.RegisterClientScriptBlock(upNoWait, upNoWait.GetType(), "Confirm" + stInputTypeHiddenId, js.ToString(), false);
			}
			else {
				//synchronni postback probehl -> nastavime vystupni Block tak, aby byl spusten az po nacteni stranky na klientovi

				StringBuilder js = new StringBuilder();
				js.Append("<script language='javascript'>");
				js.AppendFormat("var txtConfirm{0} = '{1}';", stInputTypeHiddenId, Util.ConvertStringForJS(msg));
				js.AppendFormat("setTimeout('getConfirmResult{0}(txtConfirm{0})',100);", stInputTypeHiddenId);
				js.AppendFormat("function getConfirmResult{0}(txtPrompt)", stInputTypeHiddenId);
				js.Append("{");
				js.Append("var bResul = confirm(txtPrompt);");
				js.AppendFormat("var oHidden = document.getElementById('{0}');", stInputTypeHiddenId);
				js.Append("oHidden.value = (bResul ? '1' : '0');");
				if (bSubmitOnlyOK)
					js.Append("if (bResul)");
				// The synchronous variant submits the first form on the page instead;
				// asyncButtonId plays no part in this branch.
				js.Append("document.forms[0].submit();");
				js.Append("}");
				js.Append("</script>");
				System.Web.UI.ScriptManager.RegisterStartupScript(this, GetType(), "Confirm" + stInputTypeHiddenId, js.ToString(), false);
			}
		}

		/// <summary>
		/// Static pass-through to BasePage.GetString for localized texts.
		/// </summary>
		public static string GetString(string name) {
			return BasePage.GetString(name);
		}

		//vrati hodnotu -1 pokud není aktivní uživatel a IdForm v ostatních případech
		public int IsAllowedPage(string pageUrl) {
			// Returns -1 for anonymous users or pages not in the allowed list; otherwise the
			// IdForm of the first matching row.
			if (UserIdentity.Current == null)
				return -1;
			DataTable dtAllow = UserRightsDb.GetUserAllowedPages(Db.GetConnectionDB(), UserIdentity.Current.IdUser);
			// Single quotes are doubled for DataTable.Select filter syntax. Example: "A'b.ascx"
			// becomes Page='A''b.ascx'. A null pageUrl yields Page=''.
			DataRow[] pomRow = dtAllow.Select("Page='" + pageUrl?.Replace("'", "''") + "'");
			if (pomRow.Length > 0)
				return Convert.ToInt32(pomRow[0]["IdForm"]);
			else
				return -1;
		}

		/// <summary>
		/// Example: idForm 12 shows "FID 12" with the tooltip on hover.
		/// </summary>
		public void ShowIdentForm(int idForm, string tooltip) {
			Label_IdentForm.Text = $"FID {idForm}";
			Label_IdentForm.ToolTip = tooltip;
		}

		#region ========== PRIVATE METHODS ==========

		/// <summary>
		/// Zjistí IdPartnera hlavního dlužníka u zadané kauzy
		/// </summary>
		/// <param name="db">Připojení do DB</param>
		/// <param name="idFolder">IdKauzy</param>
		/// <returns>IdPartnera, který je hlavním dlužníkem</returns>
		protected long? GetFolderMainBorrower(DBLib db, int idFolder) {
			// Follows folder-partner links whose link type has code MAINBORROWER. Any result of
			// zero or less maps to null.
			ParameterCollection par = new ParameterCollection(db);
			par.AddLong("IDFOLDER", idFolder);

			long ret = db.GetLongResult(
				@"SELECT P.IDPARTNER
								FROM RM_PARTNERFOLDER PF, RM_PARTNERFOLDERTYPE PFT, RM_PARTNER P
								WHERE PF.IDFOLDER = @IDFOLDER
									AND PF.IDPARTNERFOLDERTYPE = PFT.IDPARTNERFOLDERTYPE
									AND PFT.CODE = 'MAINBORROWER'
									AND PF.IDPARTNER = P.IDPARTNER", par);

			return ret > 0 ? ret : (long?)null;
		}

		/// <summary>
		/// Zjistí informace o kauze - název, stav
		/// </summary>
		/// <param name="db">Připojení do DB</param>
		/// <param name="idFolder">IdKauzy</param>
		/// <returns>Vrací záznam, který obsahuje následující info: 
		///		FolderName - Název folderu,
		///		CreatedAt - Datum vytvoření,
		///		DateClosed - Datum uzavření
		/// </returns>
		protected DataRow GetFolderInfo(DBLib db, int idFolder) {
			// Also returns StateName and FolderTypeCode, which ShowHeaderInfo uses. Yields null
			// when the folder id matches no row.
			ParameterCollection par = new ParameterCollection(db);
			par.AddLong("IDFOLDER", idFolder);

			DataTable dt = db.GetDataTable(
				@"SELECT f.name as FolderName, f.createdat, f.dateclosed,
									fst.name as StateName, ft.code as FolderTypeCode 
								FROM rm_folder f
								JOIN rm_folderstatetype fst ON fst.idfolderstatetype = f.idfolderstatetype
								JOIN rm_foldertype ft ON ft.idfoldertype = f.idfoldertype
								WHERE f.idfolder = @IDFOLDER", par);

			if (dt.Rows.Count > 0)
				return dt.Rows[0];
			else
				return null;
		}

		/// <summary>
		/// Získá informace o partnerovi
		/// </summary>
		/// <param name="db">Připojení do DB</param>
		/// <param name="idPartner">IdPartnera</param>
		/// <returns>Vrací záznam, který obsahuje následující info: 
		///		IdPartnerType  - Typ partnera
		///		Name - Název
		///		Surname - Příjmení
		///		FirstName1 - Jméno
		///		IdentNumber - Rodné číslo
		///		IdentificationNumber - IČO 
		///		PartnerTypeCode - Typ partnera
		///		IDPARTNER_SUCCESSOR - Id partnera, který je nástupnickým partnerem
		///		FUSION_ACCEPTEDAT - Datum akceptování fúze
		///		COCONUT - Coconut
		///		SIEBEL - Klientské číslo v Siebel
		/// </returns>
		protected DataRow GetPartnerInfo(DBLib db, int idPartner) {
			// DECODE takes the code of the second partner type when the primary type is 4,
			// otherwise the primary code. The detail row valid at @NOW is left-joined, so a
			// partner without one still returns a row, with nulls in those columns.
			ParameterCollection par = new ParameterCollection(db);
			par.AddLong("IDPARTNER", idPartner);
			par.AddDateTime("NOW", DateTime.Now);

			DataTable dt = db.GetDataTable(
				@"SELECT P.IDPARTNER, P.IDPARTNERTYPE, P.IDPARTNERTYPE2,
							P.NAME, P.SURNAME, P.FIRSTNAME1,
							P.IDENTNUMBER, P.IDENTIFICATIONNUMBER,
							DECODE(PT1.IDPARTNERTYPE, 4, PT2.CODE, PT1.CODE) AS PARTNERTYPECODE,
							p.IDPARTNER_SUCCESSOR, p.FUSION_ACCEPTEDAT, 
							RM_Partner_pkg.GetPartnerSiebel(P.IDPARTNER) SIEBEL, P.COCONUT, PD.REGISTR_SMLUV, PD.SBE
							FROM RM_PARTNER P
							JOIN RM_PARTNERTYPE PT1 ON PT1.IDPARTNERTYPE = P.IDPARTNERTYPE
							LEFT JOIN RM_PARTNERDETAIL PD ON (PD.IDPARTNER = P.IDPARTNER AND @NOW BETWEEN PD.VALIDFROM AND PD.VALIDTO)
							LEFT JOIN RM_PARTNERTYPE PT2 ON PT2.IDPARTNERTYPE = P.IDPARTNERTYPE2
							WHERE P.IDPARTNER = @IDPARTNER", par);

			if (dt.Rows.Count > 0)
				return dt.Rows[0];
			else
				return null;
		}

		/// <summary>
		/// Získá informace o detailu partnera
		/// </summary>
		/// <param name="db">Připojení do DB</param>
		/// <param name="idPartner">IdPartnera</param>
		/// <returns>Vrací záznam, který obsahuje následující info: 
		///		REGISTR_SMLUV - příznak že partner měl obchod s registrem smluv
		///		SBE - příznak že partner je v seznamu SBE
		///	</returns>
		protected DataRow GetPartnerDetail(DBLib db, long idPartner) {
			// Only the detail row whose validity interval contains the current time is read; it
			// returns null when none covers it.
			ParameterCollection par = new ParameterCollection(db);
			par.AddLong("IDPARTNER", idPartner);
			par.AddDateTime("NOW", DateTime.Now);

			DataTable dt = db.GetDataTable(
				@"SELECT PD.IDPARTNER, PD.REGISTR_SMLUV, PD.SBE
								 FROM RM_PARTNERDETAIL PD
								 WHERE PD.IDPARTNER = @IDPARTNER AND @NOW BETWEEN PD.VALIDFROM AND PD.VALIDTO", par);

			if (dt.Rows.Count > 0)
				return dt.Rows[0];
			else
				return null;
		}

		/// <summary>
		/// Zjistí OKEČ partnera
		/// </summary>
		/// <param name="db">Připojení do DB</param>
		/// <param name="idPartner">IdPartnera</param>
		/// <returns>Najde poslední OKEC podle validTo a někdy i naposledy vloženého OKEC</returns>		
		protected string GetPartnerOkec(DBLib db, int idPartner) {
			// The int id is formatted straight into the SQL text, and the package function decides
			// which code is newest.
			string sql = string.Format("SELECT rm_dtutils_pkg.GetNewestOKEC({0}) from dual", idPartner.ToString());
			string okec = db.GetResult(sql, null);
			return okec;
		}

		/// <summary>
		/// Zjistí název LM skupiny collateralizované pro kauzu
		/// </summary>
		/// <param name="db">Připojení do DB</param>
		/// <param name="idFolder">id Kauzy</param>
		/// <returns>Najde název LM skupiny collateralizované pro kauzu</returns>		
		protected string GetLMGroupTitle(DBLib db, int idFolder) {
			// Same pattern as GetPartnerOkec, with the title computed by the package function.
			string sql = string.Format("SELECT rm_folder_pkg.GetCorpLMGroupTitle({0}) from dual", idFolder.ToString());
			string title = db.GetResult(sql, null);
			return title;
		}

		/// <summary>
		/// Zjistí zda existuje alespoň jeden financovaný dlužník v aktivní kolaterální skupině, který má obchod RS
		/// </summary>
		/// <param name="db">Připojení do DB</param>
		/// <param name="aIdFolder">id Kauzy</param>
		/// <returns>Vrací false/true</returns>		
		protected bool ExistRegistrSmluvInLMGroup(DBLib db, int aIdFolder) {

			// Works in two queries. First it takes the newest approval procedure of type 11101 for
			// the folder, ordered by CREATEDAT. It then counts group members of that folder and
			// procedure who are still in the group (OUTFROMGROUP 'N'), financed, and have a
			// currently valid detail with REGISTR_SMLUV 'Y'.
			DataTable sqlRS = new DataTable();
			long idAp;
			string sqlRSComm = @"SELECT IDAPPROVALPROCEDURE 
									 FROM RM_APPROVALPROCEDURE 
									 WHERE IDFOLDER = @IDFOLDER AND IDAPPROVALPROCEDURETYPE = 11101 
									 ORDER BY CREATEDAT DESC";
			string sqlPomWhere = "";

			ParameterCollection par = new ParameterCollection(db);
			par.AddLong("IDFOLDER", aIdFolder);
			db.FillDataTable(sqlRS, sqlRSComm, par);
			// Without an approval procedure, long.MinValue is passed as IDAP rather than skipping
			// the count.
			idAp = sqlRS.Rows.Count > 0 ? Convert.ToInt64(sqlRS.Rows[0]["IDAPPROVALPROCEDURE"]) : long.MinValue;

			par = new ParameterCollection(db);
			par.AddLong("IDF", aIdFolder);
			par.AddLong("IDAP", idAp);
			par.AddDateTime("NOW", DateTime.Now);
			return db.GetLongResult(string.Format(@"SELECT COUNT(1)
								 FROM RM_PARTNERDETAIL PD
								 WHERE PD.IDPARTNER IN 
									(SELECT GM.IDPARTNER
									 FROM ID_LMGROUP G
									 JOIN ID_LMGROUPMEMBER GM ON (GM.IDLMGROUP = G.IDLMGROUP) 
									 WHERE G.IDFOLDER = @IDF 
										   AND G.IDAPPROVALPROCEDURE = @IDAP 
										   AND GM.OUTFROMGROUP = 'N' 
										   AND GM.FINANCED = 'Y' 
									) 
									AND @NOW BETWEEN PD.VALIDFROM AND PD.VALIDTO
									AND PD.REGISTR_SMLUV = 'Y'", sqlPomWhere), par) > 0;
		}

		/// <summary>
		/// Zjistí zda existuje alespoň jeden financovaný dlužník v aktivní kolaterální skupině, který je v SBE
		/// </summary>
		/// <param name="db">Připojení do DB</param>
		/// <param name="aIdFolder">id Kauzy</param>
		/// <returns>Vrací false/true</returns>		
		protected bool ExistSbeInLMGroup(DBLib db, int aIdFolder) {

			// Same two-step query as ExistRegistrSmluvInLMGroup; only the final condition tests
			// SBE instead of REGISTR_SMLUV.
			DataTable sqlRS = new DataTable();
			long idAp;
			string sqlRSComm = @"SELECT IDAPPROVALPROCEDURE 
									 FROM RM_APPROVALPROCEDURE 
									 WHERE IDFOLDER = @IDFOLDER AND IDAPPROVALPROCEDURETYPE = 11101 
									 ORDER BY CREATEDAT DESC";
			string sqlPomWhere = "";

			ParameterCollection par = new ParameterCollection(db);
			par.AddLong("IDFOLDER", aIdFolder);
			db.FillDataTable(sqlRS, sqlRSComm, par);
			idAp = sqlRS.Rows.Count > 0 ? Convert.ToInt64(sqlRS.Rows[0]["IDAPPROVALPROCEDURE"]) : long.MinValue;

			par = new ParameterCollection(db);
			par.AddLong("IDF", aIdFolder);
			par.AddLong("IDAP", idAp);
			par.AddDateTime("NOW", DateTime.Now);
			return db.GetLongResult(string.Format(
				$@"SELECT COUNT(1)
								 FROM RM_PARTNERDETAIL PD
								 WHERE PD.IDPARTNER IN 
									(SELECT GM.IDPARTNER
									 FROM ID_LMGROUP G
									 JOIN ID_LMGROUPMEMBER GM ON (GM.IDLMGROUP = G.IDLMGROUP) 
									 WHERE G.IDFOLDER = @IDF 
										   AND G.IDAPPROVALPROCEDURE = @IDAP 
										   AND GM.OUTFROMGROUP = 'N' 
										   AND GM.FINANCED = 'Y' 
									) 
									AND @NOW BETWEEN PD.VALIDFROM AND PD.VALIDTO
									AND PD.SBE = 'Y'", sqlPomWhere), par) > 0;
		}

		/// <summary>
		/// Zjistí zda existuje v dokumentu uskutečněné zajištění alespoň jeden dlužník, který má obchod RS
		/// </summary>
		/// <param name="db">Připojení do DB</param>
		/// <param name="aIdFolder">id Kauzy</param>
		/// <returns>Vrací false/true</returns>		
		public static bool ExistInSignedPartnersRS(DBLib db, int aIdFolder) {

			// Counts partners linked to the folder's non-canceled documents of type C_OLI/001
			// through items of type C_LIM. It uses relation type 2 valid now and requires a
			// current detail with REGISTR_SMLUV 'Y'. Being static, it is callable without a page
			// instance.
			string sql =
				$@"SELECT COUNT(1)
								 FROM RM_DOCINFOLDER DF 
								 JOIN RM_DOCUMENT D ON (DF.IDDOCUMENT = D.IDDOCUMENT) 
								 JOIN RM_DOCUMENTTYPE DT ON (D.IDDOCUMENTTYPE = DT.IDDOCUMENTTYPE AND DT.CODE = 'C_OLI/001') 
								 JOIN RM_DOCUMENTSTATETYPE DS ON (D.IDDOCUMENTSTATETYPE = DS.IDDOCUMENTSTATETYPE AND DS.CODE <> 'CANCELED') 
								 JOIN RM_DOCUMENTITEM DI ON (DI.IDDOCUMENT = D.IDDOCUMENT)
								 JOIN RM_DOCUMENTITEMTYPE DIT ON (DIT.IDDOCUMENTITEMTYPE = DI.IDDOCUMENTITEMTYPE AND DIT.CODE = 'C_LIM')
								 JOIN ID_CORPLIMITPARTNERREL R ON R.IDDOCUMENTITEM = DI.IDDOCUMENTITEM AND R.IDCORPLIMITPARTNERRELTYPE = 2 AND @NOW BETWEEN R.VALIDFROM AND R.VALIDTO
								 JOIN RM_PARTNERDETAIL PD ON (PD.IDPARTNER = R.IDPARTNER AND @NOW BETWEEN PD.VALIDFROM AND PD.VALIDTO AND PD.REGISTR_SMLUV = 'Y') 
								 WHERE DF.IDFOLDER = @ID";

			ParameterCollection par = new ParameterCollection(db);
			par.AddLong("ID", aIdFolder);
			par.AddDateTime("NOW", DateTime.Now);
			return db.GetLongResult(sql, par) > 0;
		}

		/// <summary>
		/// Zjistí zda existuje v dokumentu uskutečněné zajištění alespoň jeden dlužník, který je v SBE
		/// </summary>
		/// <param name="db">Připojení do DB</param>
		/// <param name="aIdFolder">id Kauzy</param>
		/// <returns>Vrací false/true</returns>		
		public static bool ExistInSignedPartnersSbe(DBLib db, int aIdFolder) {

			// Same join chain as ExistInSignedPartnersRS, testing SBE instead.
			string sql =
				$@"SELECT COUNT(1)
								 FROM RM_DOCINFOLDER DF 
								 JOIN RM_DOCUMENT D ON (DF.IDDOCUMENT = D.IDDOCUMENT) 
								 JOIN RM_DOCUMENTTYPE DT ON (D.IDDOCUMENTTYPE = DT.IDDOCUMENTTYPE AND DT.CODE = 'C_OLI/001') 
								 JOIN RM_DOCUMENTSTATETYPE DS ON (D.IDDOCUMENTSTATETYPE = DS.IDDOCUMENTSTATETYPE AND DS.CODE <> 'CANCELED') 
								 JOIN RM_DOCUMENTITEM DI ON (DI.IDDOCUMENT = D.IDDOCUMENT)
								 JOIN RM_DOCUMENTITEMTYPE DIT ON (DIT.IDDOCUMENTITEMTYPE = DI.IDDOCUMENTITEMTYPE AND DIT.CODE = 'C_LIM')
								 JOIN ID_CORPLIMITPARTNERREL R ON R.IDDOCUMENTITEM = DI.IDDOCUMENTITEM AND R.IDCORPLIMITPARTNERRELTYPE = 2 AND @NOW BETWEEN R.VALIDFROM AND R.VALIDTO
								 JOIN RM_PARTNERDETAIL PD ON (PD.IDPARTNER = R.IDPARTNER AND @NOW BETWEEN PD.VALIDFROM AND PD.VALIDTO AND PD.SBE = 'Y') 
								 WHERE DF.IDFOLDER = @ID";
			ParameterCollection par = new ParameterCollection(db);
			par.AddLong("ID", aIdFolder);
			par.AddDateTime("NOW", DateTime.Now);
			return db.GetLongResult(sql, par) > 0;
		}

		/// <summary>
		/// Zjistí Partnera, který je u kauzy v kolaterální skupině financovaný hlavní žadatel, v případě že existuje více žadatelů, tak spolupracující žadatel nebo první další žadatel
		/// </summary>
		/// <param name="db">Připojení do DB</param>
		/// <param name="idFolder">id Kauzy</param>
		/// <returns>Vrací id Partnera</returns>	
		protected long? GetCorpPartnerId(DBLib db, int idFolder) {
			// A result of zero or less maps to null.
			string sql = string.Format("SELECT rm_folder_pkg.GetCorpPartnerId({0}) from dual", idFolder.ToString());
			long partnerId = db.GetLongResult(sql, null);
			return (partnerId > 0) ? (long?)partnerId : null;
		}

		/// <summary>
		/// Nastaví sdílený cookie aplikací v případě idPartnera nebo idKauzy
		/// </summary>
		private void SetHeaderInfoCookie() {
			// The cookie is rebuilt from both properties on each call, and Response.Cookies.Set
			// replaces any earlier one of this name in the response, so the last assignment wins.
			// Without Expires it is a session cookie.
			System.Web.HttpCookie cookie = new System.Web.HttpCookie(HeaderInfoCookieName);

			if (IdSelPartner.HasValue) {
				cookie.Values[IdSelPartnerValueName] = IdSelPartner.ToString();
				// Requires a logged-in user. The partner is read from the directory service and
				// saved into the local partner data, with an out message for errors.
				Partner partner = NORSATIX.Isor.Common.Services.SubjectDirectory.GetPartnerByIdPartner(Db.GetConnectionDB(), Convert.ToInt64(idSelPartner), UserIdentity.Current.ShortName);
				long updateIsrPartner = NORSATIX.Isor.Common.Services.IsrPartner.SavePartnerFromSd(Db.GetConnectionDB(), partner, UserIdentity.Current, false, out string sdMessage);
				// Result 1 shows an info alert and -1 shows an error alert with the message; any
				// other result stays silent.
				if (updateIsrPartner == 1) {
					Alert("Informace o partnerovi byly aktualizovány.");
				}
				else if (updateIsrPartner == -1) {
					Alert(string.Format("Při aktualizaci informací o partnerovi došlo k chybě. {0} Podrobnosti o chybě byly zaznamenány v aplikačním logu.", sdMessage));
				}
			}
			else {
				try {
					cookie.Values.Remove(IdSelPartnerValueName);
				} catch (Exception ex) {
					log.Error(ex);
				}
			}

			if (IdSelFolder.HasValue) {
				cookie.Values[IdSelFolderValueName] = IdSelFolder.ToString();
			}
			else {
				try {
					cookie.Values.Remove(IdSelFolderValueName);
				} catch (Exception ex) {
					log.Error(ex);
				}
			}

			Response.Cookies.Set(cookie);
		}

		private void BindMenu() {
			// Works on a copy because WriteMenu overwrites PgUrl for every item.
			AppUrlParameters pars = GetParams();

			List<MenuItem> items = UserRightsDb.GetUserMenuItems(UserIdentity.Current.IdUser, pars.IdTab);

			StringBuilder sb = new StringBuilder();
			WriteMenu(sb, items, pars);

			// Each PreRender adds one literal holding the whole nested list.
			pnMenuBar.Controls.Add(new System.Web.UI.WebControls.Literal {
				Text = sb.ToString()
			});
		}

		/// <summary>
		/// Emits nested ul and li markup. Each item's AppUrlPars is serialized from pars right
		/// after PgUrl is set to the item's page and before recursion, because children overwrite
		/// pars.PgUrl. Example: A with child B gives ul, li, A's anchor, an inner ul with B, then
		/// closing tags.
		/// </summary>
		private void WriteMenu(System.Text.StringBuilder sb, List<MenuItem> menuItems, AppUrlParameters pars) {
			sb.AppendLine("<ul>");

			foreach (MenuItem item in menuItems) {
				pars.PgUrl = item.PageUrl;
				item.AppUrlPars = pars.GetUrlParamString();
				sb.Append("<li>");
				sb.Append(item);

				if (item.Children.Count > 0)
					WriteMenu(sb, item.Children, pars);

				sb.Append("</li>");
			}

			sb.AppendLine("</ul>");
		}

		private void ReadTabs() {
			// firstIdTab comes from the first returned row and stays empty when there are none.
			dtTabs = UserRightsDb.GetUserTabs(Db.GetConnectionDB(), UserIdentity.Current.IdUser);
			if (dtTabs.Rows.Count > 0)
				firstIdTab = dtTabs.Rows[0]["IdTab"].ToString();
		}

		/// <summary>
		/// Linear, culture-aware, case-insensitive search. Returns the row and its position, or
		/// null and -1 when not found or when dtTabs is null.
		/// </summary>
		private DataRow FindTab(string idTab, out int index) {
			index = -1;
			if (dtTabs != null) {
				for (int i = 0; i < dtTabs.Rows.Count; i++) {
					DataRow dr = dtTabs.Rows[i];
					if (String.Equals(dr["IdTab"].ToString(), idTab, StringComparison.CurrentCultureIgnoreCase)) {
						index = i;
						return dr;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the tab's DefaultPage and UrlParams, or two empty strings when the tab is
		/// unknown.
		/// </summary>
		private string TabDefaultPage(string idTab, out string urlParams) {
			int index;
			DataRow dr = FindTab(idTab, out index);
			if (dr != null) {
				urlParams = dr["UrlParams"].ToString();
				return dr["DefaultPage"].ToString();
			}

			urlParams = string.Empty;
			return string.Empty;
		}

		private void InitParamsFromRequest() {
			// Aliases are checked case-insensitively: "dm" becomes "MS" and "sg" becomes "ESSK".
			// The empty check runs after them, so an empty IdTab falls back to the first tab.
			urlPars.IdTab = Request["IdTab"];
			if (urlPars.IdTab.ToUpper() == "DM")
				urlPars.IdTab = "MS";
			if (urlPars.IdTab.ToUpper() == "SG")
				urlPars.IdTab = "ESSK";
			if (urlPars.IdTab.Length == 0)
				urlPars.IdTab = firstIdTab;

			urlPars.PgUrl = Request["PgUrl"];

			urlPars.IdFolderType = Request["IdFolderType"];
			urlPars.FolderTypeCode = Request["FolderTypeCode"];
			urlPars.ClientSubmitTime = Request["ClientTime"];

			// Only when the request names no page are the tab's default page and UrlParams used,
			// and then the three known keys override the request values. Example:
			// "IdFolderType=3&FolderTypeCode=X" sets IdFolderType "3" and FolderTypeCode "X";
			// other keys are ignored.
			if (urlPars.PgUrl.Length == 0) {
				string urlParams;
				urlPars.PgUrl = TabDefaultPage(urlPars.IdTab, out urlParams);
				if (urlParams.Length > 0) {
					string[] parts = urlParams.Split('&');
					foreach (string part in parts) {
						string[] idVal = part.Split('=');
						if (idVal[0] == "IdFolderType")
							urlPars.IdFolderType = idVal[1];
						else if (idVal[0] == "FolderTypeCode")
							urlPars.FolderTypeCode = idVal[1];
						else if (idVal[0] == "ClientTime")
							urlPars.ClientSubmitTime = idVal[1];
					}
				}
			}
		}

		private void InitHeaderInfoParams() {
			// Without the cookie both fields keep their previous values. Values are parsed as
			// Int32, so a number outside that range throws OverflowException.
			System.Web.HttpCookie cookie = Request.Cookies[HeaderInfoCookieName];
			if (cookie != null) {

				string s = cookie.Values[IdSelPartnerValueName];
				if (s != null)
					idSelPartner = Convert.ToInt32(s);
				else
					idSelPartner = null;

				s = cookie.Values[IdSelFolderValueName];
				if (s != null)
					idSelFolder = Convert.ToInt32(s);
				else
					idSelFolder = null;

				// A folder without a partner gets its main borrower, assigned to the field so no
				// cookie is rewritten here.
				if (IdSelFolder.HasValue && !IdSelPartner.HasValue) {
					idSelPartner = GetFolderMainBorrower(Db.GetConnectionDB(), Convert.ToInt32(IdSelFolder));
				}
			}
		}

		/// <summary>
		/// Vykreslí informace v hlavičce.
		/// </summary>
		private void ShowHeaderInfo() {
			// Builds two HTML fragments: sbFolder for folder lines and sbPar for partner lines. RS
			// and SBE lines go into registrSmluvInfo, which is appended to the partner literal. A
			// selected folder takes precedence, and its main borrower or corporate partner
			// replaces IdSelPartner. Without a folder, the selected partner is shown directly.
			StringBuilder sbPar = new StringBuilder();
			StringBuilder sbFolder = new StringBuilder();

			long? partnerId = null;
			string registrSmluvInfo = string.Empty;
			string s;   //pomocný string

			// Zobrazení kauzy
			if (IdSelFolder != null && IdSelFolder > 0) {
				try {
					int folderId = Convert.ToInt32(IdSelFolder);
					DataRow dr = GetFolderInfo(Db.GetConnectionDB(), folderId);

					// An unknown folder returns before either literal is assigned.
					if (dr == null)
						return;

					//Název
					string name = dr["FolderName"].ToString();
					// AdjustHeaderName HTML-encodes and may shorten name. It returns a title
					// attribute or null, which fills the {2} slot in "<span{2}>".
					string td = AdjustHeaderName(ref name, 40);
					sbFolder.AppendFormat("<div><span>{0}&nbsp;</span>{1}<span{2}>{3}&nbsp;</span></div>",
						GetString("HeaderInfo_FolderName"), null, td, name);

					//Stav
					sbFolder.AppendFormat("<div><span>{0}&nbsp;</span><span>{1}&nbsp;</span></div>",
						GetString("HeaderInfo_FolderState"), System.Web.HttpUtility.HtmlEncode(dr["StateName"]));

					//Datum otevření
					sbFolder.AppendFormat("<div><span>{0}&nbsp;</span><span>{1}&nbsp;</span></div>",
						GetString("HeaderInfo_InsertDate"), Format.DateToString(dr["CreatedAt"]));


					//Datum uzavření
					sbFolder.AppendFormat("<div><span>{0}&nbsp;</span><span>{1}&nbsp;</span></div>",
						GetString("HeaderInfo_CloseDate"), Format.DateToString(dr["DateClosed"]));


					//Pokus o nastavení Id vybraného partnera
					partnerId = GetFolderMainBorrower(Db.GetConnectionDB(), folderId);
					// Assigning the property rewrites the cookie and syncs the partner, possibly
					// raising an alert.
					if (partnerId.HasValue)
						IdSelPartner = partnerId;

					// Corporate approval files show a group title when one exists, or else a
					// preferred partner from the group.
					if (dr["FolderTypeCode"].ToString() == "APPROVALFILE_CORP")
					{
						string title = GetLMGroupTitle(Db.GetConnectionDB(), folderId);
						if (!string.IsNullOrEmpty(title))
						{
							//Název
							string name2 = title;
							string td2 = AdjustHeaderName(ref name2, 40);
							sbPar.AppendFormat("<div><span>{0}&nbsp;</span>{1}<span{2}>{3}&nbsp;</span></div>",
								GetString("HeaderInfo_CompanyName"), null, td2 + " class=\"maininfovaluespec\"", name2);

							// Yes when any active financed group member, or any partner on a
							// signed document, has the flag.
							bool exsitsRSvLM = ExistRegistrSmluvInLMGroup(Db.GetConnectionDB(), folderId); 
							exsitsRSvLM = exsitsRSvLM || ExistInSignedPartnersRS(Db.GetConnectionDB(), folderId);
							sbPar.AppendFormat("<div><span>{0}&nbsp;</span><span>{1}&nbsp;</span></div>",
								GetString("HeaderInfo_RegistrSmluv"), (exsitsRSvLM ? GetString("Yes") : GetString("No")));


							bool exsitsSBEvLM = ExistSbeInLMGroup(Db.GetConnectionDB(), folderId); 
							exsitsSBEvLM = exsitsSBEvLM || ExistInSignedPartnersSbe(Db.GetConnectionDB(), folderId);
							sbPar.AppendFormat("<div><span>{0}&nbsp;</span><span>{1}&nbsp;</span></div>",
								GetString("HeaderInfo_SBE"), (exsitsSBEvLM ? GetString("Yes") : GetString("No")));

							//Přenastavení všech zpracovaných partnerů na běžného partnera
							IdSelPartner = null;
							// With both nulled, the partner section below is skipped and only the
							// group lines appear.
							partnerId = null;
						}
						else
						{
							//Z kolaterální skupiny se zkusí vytáhnout spolupráčník nebo další dlužník
							partnerId = GetCorpPartnerId(Db.GetConnectionDB(), folderId);

							//Pokud se našel tak se nastaví podrobnosti za něj v patičce místo za hlavního
							if (partnerId.HasValue)
							{
								// The preferred partner replaces the main borrower both in the
								// cookie and in the partner section below.
								IdSelPartner = partnerId;
								DataRow dr1 = GetPartnerDetail(Db.GetConnectionDB(), partnerId.Value);

								bool exsitsRSvLM = dr1 != null && dr1["REGISTR_SMLUV"].ToString() == "Y";
								exsitsRSvLM = exsitsRSvLM || ExistInSignedPartnersRS(Db.GetConnectionDB(), folderId);
								bool exsitsSBEvLM = dr1 != null && dr1["SBE"].ToString() == "Y";
								exsitsSBEvLM = exsitsSBEvLM || ExistInSignedPartnersSbe(Db.GetConnectionDB(), folderId);

								// Prefilled with "Yes" or an empty value, never "No". Being
								// non-empty, it keeps the partner section from overwriting it.
								registrSmluvInfo = string.Format("<div><span>{0}&nbsp;</span><span>{1}&nbsp;</span></div>", 
									GetString("HeaderInfo_RegistrSmluv"), (exsitsRSvLM ? GetString("Yes") : "")) +
									string.Format("<div><span>{0}&nbsp;</span><span>{1}&nbsp;</span></div>", 
									GetString("HeaderInfo_SBE"), (exsitsSBEvLM ? GetString("Yes") : ""));

							}
						}
					}
				}
				catch (Exception ex) {
					// Any exception logs and returns, leaving both literals untouched.
					log.ErrorFormat("ShowHeaderFolder exception: {0}", ex);
					return;
				}
			} 
			else 
			{
				if (IdSelPartner != null && IdSelPartner > 0)
				{
					// Without a folder, the partner section shows the selected partner, if
					// positive.
					partnerId = IdSelPartner;
				}			
			}

			// Zobrazení informací o partnerovi
			if (partnerId != null && partnerId > 0)
			{
				try
				{
					// partnerId is converted to Int32 for the lookup; a value out of range throws
					// and is caught below.
					DataRow dr = GetPartnerInfo(Db.GetConnectionDB(), Convert.ToInt32(partnerId));

					if (dr != null)
					{
						//Klentské číslo v Siebel
						sbPar.AppendFormat("<div><span>{0}&nbsp;</span><span>{1}&nbsp;</span></div>",
							GetString("HeaderInfo_ClientNumber"), System.Web.HttpUtility.HtmlEncode(dr["SIEBEL"]));

						sbPar.AppendFormat("<div><span>{0}&nbsp;</span><span>{1}&nbsp;</span></div>",
							GetString("HeaderInfo_PartnerID"), dr["IdPartner"]);

						sbPar.AppendFormat("<div><span>{0}&nbsp;</span><span>{1}&nbsp;</span></div>",
							GetString("HeaderInfo_PartnerType"), System.Web.HttpUtility.HtmlEncode(dr["PartnerTypeCode"]));

						//Název, RČ
						this.GetPartnerNameAndIdent(dr, out string oName, out string rcIco);

						//Ikony
						string sImg = null;
						// An accepted fusion takes precedence over a pending successor; otherwise
						// no icon is shown.
						if (!String.IsNullOrEmpty(dr["FUSION_ACCEPTEDAT"].ToString())) {
							sImg = String.Format("<img src=\"{0}\" alt=\"{1}\" title=\"{1}\" />",
								Resource.GetImagePath("i_cross.gif"),
								"Neaktivní partner, fúze akceptována " + Format.DateToStringShort(dr["FUSION_ACCEPTEDAT"].ToString()));
						}
						else if (!String.IsNullOrEmpty(dr["IDPARTNER_SUCCESSOR"].ToString())) {
							sImg = String.Format("<img src=\"{0}\" alt=\"{1}\" title=\"{1}\" />",
								Resource.GetImagePath("i_exclamation.gif"),
								"Neakceptovaná fúze");
						}

						//Obchodní název
						s = AdjustHeaderName(ref oName, 40);
						// The optional icon sits in the {1} slot between label and value.
						sbPar.AppendFormat("<div><span>{0}&nbsp;</span>{1}<span{2}>{3}&nbsp;</span></div>", GetString("HeaderInfo_CompanyName"), sImg, s + " class=\"maininfovaluespec\"", oName);
						//RČ / IČO
						sbPar.AppendFormat("<div><span>{0}&nbsp;</span><span>{1}&nbsp;</span></div>", GetString("HeaderInfo_ICO"), System.Web.HttpUtility.HtmlEncode(rcIco));
						//Coconut
						sbPar.AppendFormat("<div><span>{0}&nbsp;</span><span>{1}&nbsp;</span></div>", GetString("HeaderInfo_COCONUT"), System.Web.HttpUtility.HtmlEncode(dr["COCONUT"]));

						//Zaznameny obchod RS
						DataRow dr1 = GetPartnerDetail(Db.GetConnectionDB(), partnerId.Value);
						// Yes or No from the current detail row, or empty when there is no row or
						// the column is DBNull.
						string s1 = dr1 != null && dr1["REGISTR_SMLUV"] != DBNull.Value ? (dr1["REGISTR_SMLUV"].ToString() == "Y" ? GetString("Yes") : GetString("No")) : "";
						//Je v SBE
						string s2 = dr1 != null && dr1["SBE"] != DBNull.Value ? (dr1["SBE"].ToString() == "Y" ? GetString("Yes") : GetString("No")) : "";

						//Pokud info z LM skupiny pro danou kauzu neexistuje tak se do informaci o partnerovi dosadí informace o prvním z upřednostňovaných partnerů
						if (string.IsNullOrEmpty(registrSmluvInfo))
						{
							// Only filled here when the folder branch left registrSmluvInfo empty.
							registrSmluvInfo = string.Format("<div><span>{0}&nbsp;</span><span>{1}&nbsp;</span></div>", 
								GetString("HeaderInfo_RegistrSmluv"), s1) + 
								string.Format("<div><span>{0}&nbsp;</span><span>{1}&nbsp;</span></div>", GetString("HeaderInfo_SBE"), s2);
						}
					}

					// OKEC appears only when the URL IdTab is "RCB", case-insensitive, and goes
					// into the folder literal even when no folder is selected.
					string url = Util.GetUrlStringParameter("IdTab");
					if (url != null && url.ToUpper() == "RCB")
					{
						string okec = GetPartnerOkec(Db.GetConnectionDB(), Convert.ToInt32(partnerId));
						//OKEC
						s = AdjustHeaderName(ref okec, 40);
						sbFolder.AppendFormat("<div><span>{0}&nbsp;</span>{1}<span{2}>{3}&nbsp;</span></div>", GetString("Header_OKEC"), null, s, okec);
					}
				}
				catch (Exception ex) {
					// An exception here discards everything built so far, folder lines included,
					// and leaves both literals unchanged.
					log.ErrorFormat("ShowHeaderPartner exception: {0}", ex);
					return;
				}
			}

			// Partner lines come first, then the RS and SBE lines.
			ltPartnerInfo.Text = sbPar.ToString() + registrSmluvInfo;
			ltFolderInfo.Text = sbFolder.ToString();
		}
		
		/// <summary>
		/// Because &amp;&amp; binds tighter than ||, a citizen is type 2, or type 4 with second
		/// type 2. Example: type 4 with second type 2 gives "Surname FirstName1" and IdentNumber.
		/// Type 1 gives Name and IdentificationNumber.
		/// </summary>
		private void GetPartnerNameAndIdent(DataRow dr, out string partnerName, out string partnerRcIco) {
			int ipt = Convert.ToInt32(dr["IdPartnerType"]);
			object o = dr["IdPartnerType2"];

			bool isP2ok = ipt == CITIZEN || ipt == SUBJECTDIRECTORY && o != DBNull.Value && Convert.ToInt32(o) == CITIZEN;

			if (!isP2ok) {
				partnerName = dr["Name"].ToString();
				partnerRcIco = dr["IdentificationNumber"].ToString();
			}
			else {
				partnerName = string.Format("{0} {1}", dr["Surname"], dr["FirstName1"]);
				partnerRcIco = dr["IdentNumber"].ToString();
			}
		}

		/// <summary>
		/// Example with length 40: a 45-character name gets a title attribute holding the full
		/// encoded name. It is cut to 37 characters plus an ellipsis, then encoded with spaces
		/// turned into &amp;nbsp;. A name of 40 characters or fewer is only encoded, and the method
		/// returns null.
		/// </summary>
		private static string AdjustHeaderName(ref string name, int length)
		{
			string title = null;
			if (name.Length > length)
			{
				//Nastavení zobrazení plného jména partnera v tooltipu
				title = string.Format(" title=\"{0}\"", System.Web.HttpUtility.HtmlAttributeEncode(name));

				//Oseknutí jména partnera maxielně na zadaný počet zanků.
				name = string.Format("{0}…", name.Substring(0, length - 3));
			}

			// Encoding after truncation keeps entities from being cut in half.
			name = System.Web.HttpUtility.HtmlEncode(name).Replace(" ", "&nbsp;");
			return title;
		}

		private void InitHistory() {
			History history;

			//Vezmi historii z Session a vloz do ní aktuální stránku avýpiš na hlavičku
			if (Session[History.KEY_HISTORY] == null) {
				history = new History();
				this.Session.Add(History.KEY_HISTORY, history);
			}
			else {
				history = (History)Session[History.KEY_HISTORY];
			}

			// Schovej historii
			for (int i = 1; i <= 5; i++) {
				// All five links are hidden first, so only slots that have a history item become
				// visible.
				this.pnHistory.FindControl("hl_history_" + i).Visible = false;
			}

			// Zobraz historii
			H_Item itemHistory = history.GetHItem(0);
			// Each newly shown slot is disabled and re-enables the previous one, so only the last
			// shown link is not clickable. Example: three items leave links 1 and 2 enabled and
			// link 3 disabled.
			if (itemHistory != null) {
				hl_history_1.Enabled = false;
				hl_history_1.Visible = true;
				hl_history_1.Text = GetString(itemHistory.pageId);
				hl_history_1.NavigateUrl = itemHistory.pageParam;
			}
			itemHistory = history.GetHItem(1);
			if (itemHistory != null) {
				// Enables the previous slot now that a later item exists.
				hl_history_1.Enabled = true;
				hl_history_2.Visible = true;
				hl_history_2.Enabled = false;
				hl_history_2.Text = " - " + GetString(itemHistory.pageId);
				hl_history_2.NavigateUrl = itemHistory.pageParam;
			}

			itemHistory = history.GetHItem(2);
			if (itemHistory != null) {
				hl_history_2.Enabled = true;
				hl_history_3.Visible = true;
				hl_history_3.Enabled = false;
				hl_history_3.Text = " - " + GetString(itemHistory.pageId);
				hl_history_3.NavigateUrl = itemHistory.pageParam;
			}

			itemHistory = history.GetHItem(3);
			if (itemHistory != null) {
				hl_history_3.Enabled = true;
				hl_history_4.Visible = true;
				hl_history_4.Enabled = false;
				hl_history_4.Text = " - " + GetString(itemHistory.pageId);
				hl_history_4.NavigateUrl = itemHistory.pageParam;
			}

			itemHistory = history.GetHItem(4);
			if (itemHistory != null) {
				hl_history_4.Enabled = true;
				hl_history_5.Visible = true;
				hl_history_5.Enabled = false;
				hl_history_5.Text = " - " + GetString(itemHistory.pageId);
				hl_history_5.NavigateUrl = itemHistory.pageParam;
			}
		}

		/// <summary>
		/// Zjisti, zda je naplánována údržba a případně uloží zprávu o údržbě
		/// </summary>
		private void CheckMaintenance() {
			// First checks active maintenance against "../pub/Upgrade.aspx", then planned
			// maintenance.
			MaintenanceDb maintenanceDb = new MaintenanceDb();

			//Test aktivní údržby
			maintenanceDb.ShowMaintenance(Db.GetConnectionDB(), "../pub/Upgrade.aspx");

			//Test plánu údržby
			bool wasMaintenanced = false;
			// Planned maintenance is only checked for logged-in users.
			if (UserIdentity.Current != null)
				wasMaintenanced = maintenanceDb.WillBeMaintenanced(Db.GetConnectionDB());

			if (wasMaintenanced) {
				// Joins the localized labels with reason, start, end and the user who set it,
				// separated by &nbsp; entities.
				MaintenanceMessage =
					GetString("WillBeUpgrade") + "&nbsp;&nbsp;" +
					GetString("Upgrade_Reason") + ": " + maintenanceDb.reason + ".&nbsp;&nbsp;" +
					GetString("Upgrade_ValidFrom") + ": " + maintenanceDb.validFrom + ".&nbsp;&nbsp;" +
					GetString("Upgrade_ValidTo") + ": " + maintenanceDb.validTo + ".&nbsp;&nbsp;" +
					GetString("Upgrade_SettedBy") + ": " + maintenanceDb.user + ".";
			}
		}

		/// <summary>
		/// A session id left by a request that redirected before PreRender is recorded as a
		/// redirect. Otherwise, when logging is on, a new row is started. The checkbox mirrors the
		/// logging state.
		/// </summary>
		private void CheckPerformanceLogging() {
			try {
				if (Session["Session_IdLogPerformance"] != null) {
					PerformanceLog.SaveRedirect(Db.GetConnectionDB(), Convert.ToInt64(Session["Session_IdLogPerformance"]), Request.Url.ToString(), urlPars.PgUrl);
				}
				else {
					if (PerformanceLog.Logging) {
						this.Performance_Logging.Checked = true;
						if (IsPostBack) {
							// Expects six slash-separated integers: year, month, day, hour, minute
							// and second. Non-numeric parts throw FormatException, handled below
							// as an Ajax postback.
							string[] clientTime = Performance_ClientTime.Text.Split(new char[] { '/' });
							DateTime clientSubmitTime = new DateTime(Convert.ToInt32(clientTime[0]), Convert.ToInt32(clientTime[1]), Convert.ToInt32(clientTime[2]), Convert.ToInt32(clientTime[3]), Convert.ToInt32(clientTime[4]), Convert.ToInt32(clientTime[5]));
							Save_PerformanceLog(clientSubmitTime, (DateTime)Session["Session_ServerAccessTime"], "PostBack from " + Performance_SubmitSender.Text);
						}
						else if (urlPars.ClientSubmitTime != null) {
							// GET requests use the client time from the URL parameters.
							DateTime clientSubmitTime = (DateTime)urlPars.ClientSubmitTime;
							Save_PerformanceLog(clientSubmitTime, (DateTime)Session["Session_ServerAccessTime"], "Redirect");
						}
						else {
							// Without a client time, DateTime.MinValue is stored as the client
							// submit time.
							Save_PerformanceLog(DateTime.MinValue, (DateTime)Session["Session_ServerAccessTime"], "Redirect");
						}
					}
					else {
						this.Performance_Logging.Checked = false;
					}
				}
			} catch (FormatException) {
				// v případě AJAX postbacku nelze z controlu Performance_ClientTime získat datetime
				Save_PerformanceLog((DateTime)Session["Session_ServerAccessTime"], (DateTime)Session["Session_ServerAccessTime"], "Ajax postback " + Performance_SubmitSender.Text);
			} catch (Exception ex) {
				// Other failures, such as too few parts in the client time, are only logged.
				log.ErrorFormat("Nastala chyba performance testování:  {0}", ex);
			}
		}

		/// <summary>
		/// Requires a logged-in user. The returned id is kept in session for Page_PreRender to
		/// complete.
		/// </summary>
		private void Save_PerformanceLog(DateTime aClientSubmitTime, DateTime aServerTime, string aAction) {
			long id = PerformanceLog.SaveRequest(Db.GetConnectionDB(), Request.UserHostAddress, aClientSubmitTime, Request.Url.ToString(), urlPars.PgUrl, aAction, aServerTime, UserIdentity.Current.ShortName, UserIdentity.Current.IdUser);
			Session["Session_IdLogPerformance"] = id;
		}
	}
	#endregion ========== PRIVATE METHODS ==========
}
