/*
 * Hosts one user control inside the MainPage master page, choosing the control from the URL
 * parameters the master page parses. Page_Init checks access through the master page and retries
 * two Rcb pages under RcbCorp before falling back to AccessDenied.ascx; a control that fails to
 * load is replaced by LoadFail.ascx with the error message. The constructor subscribes Page_Init,
 * and Page_Init calls InitializeComponent, which subscribes Page_Load, so the load handler exists
 * only after Init has run. Static properties read service URLs and credentials from appSettings
 * once and keep them for the application domain. Page_Load copies the posted scroll position
 * through the session back into the page.
 */
using System;
using System.Collections.Generic;
using cz.belletix.db;
using cz.belletix.isor.Utils;
using log4net;
using System.Reflection;

using System.Web;
using System.Web.Security;
using System.Web.Services;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data;



using System.Configuration;

namespace cz.belletix.isor.Frame
{
    /// <summary>
    /// Zakladny web frame (layout - nastavene master page, text v zahlavi)
    /// </summary>
    public partial class MainFrame : BasePage
    {
        /// <summary>
        /// ViewState Item, kde se upulozni adresa referrera.
        /// </summary>
        public const string referrerViewStateItem = "UrlReferrer";
        /// <summary>
        /// Jméno modulu: "MainFrame.aspx"
        /// </summary>
        public const string Name = "MainFrame.aspx";
        /// <summary>
        /// Stored on the master page, not here; the setter passes any object through
        /// Util.ConvertObjectToNullableLong before storing it.
        /// </summary>
        public object IdSelFolder
        {
            get { return this.MasterPage().IdSelFolder; }
            set { this.MasterPage().IdSelFolder = Util.ConvertObjectToNullableLong(value); }
        }
        /// <summary>
        /// Same arrangement as IdSelFolder, for the selected partner.
        /// </summary>
        public object IdSelPartner
        {
            get { return this.MasterPage().IdSelPartner; }
            set { this.MasterPage().IdSelPartner = Util.ConvertObjectToNullableLong(value); }
        }
        /// <summary>
        /// Numeric subsystem identifiers; GetDefaultSubsystemUrl looks such an id up as IDSUBSYSTEM
        /// in RM_SUBSYSTEM.
        /// </summary>
        public const int SUBSYSTEM_ESS = 1;
        public const int SUBSYSTEM_RCB = 2;
        public const int SUBSYSTEM_ADMIN = 3;
        public const int SUBSYSTEM_LM = 4;
        public const int SUBSYSTEM_ESSK = 5;
        public const int SUBSYSTEM_SIMPLE = 6;
        public const int SUBSYSTEM_DM = 7;
        public const int SUBSYSTEM_KU = 8;
        /// <summary>
        /// Page_Init adds the loaded content control here.
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlGenericControl Div_Frame;
        /// <summary>
        /// Page_Init adds SaveScroll.ascx here; the scroll methods find its hidden field through
        /// this placement.
        /// </summary>
        protected HtmlGenericControl Div_Scroll;

        /// <summary>
        /// Static caches shared by all requests in the application domain; each is filled on its
        /// first successful read and nothing in this class clears it.
        /// </summary>
        private static string dmsWebServiceUrl;
        private static string workFlowWebServiceUrl;
        private static string approveWebServiceUrl;
        private static string accountingWebServiceUrl;
        private static string taskWebServiceUrl;

        /// <summary>
        /// Same caching as above; these values have no setter, so appSettings is their only source.
        /// </summary>
        private static string mEsskWebServiceUrl;
        private static string mUserDirectoryWebServiceUrl;
        private static string mUserDirectoryUsername;
        private static string mUserDirectoryPassword;
        private static string mSubjectDirectoryWebServiceUrl;
        private static string mSubjectDirectoryUsername;
        private static string mSubjectDirectoryPassword;
        private static string mDocxWsUrl;
        private static string mImportSubjectUrl;

        /// <summary>
        /// Per-page-instance cache for CodeLanguage.
        /// </summary>
        private string mCodeLanguage;

        public static string DmsWebServiceUrl
        {
            get
            {
                // A cached non-empty value is returned at once; otherwise DMS_WS_URL is read. A
                // missing or empty key throws and leaves the cache empty, so the next call reads
                // the setting again.
                if (string.IsNullOrEmpty(dmsWebServiceUrl))
                {
                    string lValue = ConfigurationManager.AppSettings["DMS_WS_URL"];
                    if (!string.IsNullOrEmpty(lValue))
                        dmsWebServiceUrl = lValue;
                    else
                        throw new Exception("nelze načíst url web. služby DMS");
                }
                return dmsWebServiceUrl;
            }
            // The private setter lets the class preload the value so the getter skips appSettings.
            private set { dmsWebServiceUrl = value; }
        }

        public static string WorkFlowWebServiceUrl
        {
            get
            {
                // Same read-once pattern with the WORKFLOW_WS_URL key.
                if (string.IsNullOrEmpty(workFlowWebServiceUrl))
                {
                    String lValue = ConfigurationManager.AppSettings["WORKFLOW_WS_URL"];
                    if (!String.IsNullOrEmpty(lValue))
                        workFlowWebServiceUrl = lValue;
                    else
                        throw new Exception("nelze načíst url web. služby WorkFlow");
                }
                return workFlowWebServiceUrl;
            }
            private set { workFlowWebServiceUrl = value; }
        }

        public static string ApproveWebServiceUrl
        {
            get
            {
                // Same read-once pattern with the APPROVE_WS_URL key.
                if (string.IsNullOrEmpty(approveWebServiceUrl))
                {
                    String lValue = ConfigurationManager.AppSettings["APPROVE_WS_URL"];
                    if (!String.IsNullOrEmpty(lValue))
                        approveWebServiceUrl = lValue;
                    else
                        throw new Exception("nelze načíst url web. služby Approve");
                }
                return approveWebServiceUrl;
            }
            private set { approveWebServiceUrl = value; }
        }

        public static string AccountingWebServiceUrl
        {
            get
            {
                // Same read-once pattern with the ACCOUNTING_WS_URL key.
                if (string.IsNullOrEmpty(accountingWebServiceUrl))
                {
                    String lValue = ConfigurationManager.AppSettings["ACCOUNTING_WS_URL"];
                    if (!String.IsNullOrEmpty(lValue))
                        accountingWebServiceUrl = lValue;
                    else
                        throw new Exception("nelze načíst url web. služby Accounting");
                }
                return accountingWebServiceUrl;
            }
            private set { accountingWebServiceUrl = value; }
        }

        public static string TaskWebServiceUrl
        {
            get
            {
                // Same read-once pattern with the TASKS_WS_URL key.
                if (string.IsNullOrEmpty(taskWebServiceUrl))
                {
                    String lValue = ConfigurationManager.AppSettings["TASKS_WS_URL"];
                    if (!String.IsNullOrEmpty(lValue))
                        taskWebServiceUrl = lValue;
                    else
                        throw new Exception("nelze načíst url web. služby Task");
                }
                return taskWebServiceUrl;
            }
            private set { taskWebServiceUrl = value; }
        }

        public static string EsskWebServiceUrl
        {
            get
            {
                // Same pattern with ESSK_WS_URL; a missing key throws on every call until it is
                // configured.
                if (string.IsNullOrEmpty(mEsskWebServiceUrl))
                {
                  String lValue = ConfigurationManager.AppSettings["ESSK_WS_URL"];
                  if (!String.IsNullOrEmpty(lValue))
                    mEsskWebServiceUrl = lValue;
                  else
                    throw new Exception("nelze načíst url web. služby ESSK");
                }
                return mEsskWebServiceUrl;
            }
        }

        public static string UserDirectoryWebServiceUrl
        {
            get
            {
                if (string.IsNullOrEmpty(mUserDirectoryWebServiceUrl))
                {
                  String lValue = ConfigurationManager.AppSettings["USER_WS_URL"];
                  if (!String.IsNullOrEmpty(lValue))
                    mUserDirectoryWebServiceUrl = lValue;
                  else
                    throw new Exception("nelze načíst url web. služby UserDirectory");
                }
                return mUserDirectoryWebServiceUrl;
            }
        }

        public static string UserDirectoryUsername
        {
            get
            {
                // Credential read the same way from USER_WS_USERNAME; an empty setting counts as
                // missing and throws.
                if (string.IsNullOrEmpty(mUserDirectoryUsername))
                {
                  String lValue = ConfigurationManager.AppSettings["USER_WS_USERNAME"];
                  if (!String.IsNullOrEmpty(lValue))
                    mUserDirectoryUsername = lValue;
                  else
                    throw new Exception("nelze načíst username web. služby UserDirectory");
                }
                return mUserDirectoryUsername;
            }
        }

        public static string UserDirectoryPassword
        {
            get
            {
                // Read from USER_WS_PASSWORD with the same throw-if-empty rule.
                if (string.IsNullOrEmpty(mUserDirectoryPassword))
                {
                  String lValue = ConfigurationManager.AppSettings["USER_WS_PASSWORD"];
                  if (!String.IsNullOrEmpty(lValue))
                    mUserDirectoryPassword = lValue;
                  else
                    throw new Exception("nelze načíst password web. služby UserDirectory");
                }
                return mUserDirectoryPassword;
            }
        }

        public static string SubjectDirectoryWebServiceUrl
        {
            get
            {
                if (string.IsNullOrEmpty(mSubjectDirectoryWebServiceUrl))
                {
                  String lValue = ConfigurationManager.AppSettings["SUBJECT_WS_URL"];
                  if (!String.IsNullOrEmpty(lValue))
                    mSubjectDirectoryWebServiceUrl = lValue;
                  else
                    throw new Exception("nelze načíst url web. služby SubjectDirectory");
                }
                return mSubjectDirectoryWebServiceUrl;
            }
        }
        public static string SubjectDirectoryUsername
        {
            get
            {
                // Read from SUBJECT_WS_USERNAME with the same throw-if-empty rule.
                if (string.IsNullOrEmpty(mSubjectDirectoryUsername))
                {
                  String lValue = ConfigurationManager.AppSettings["SUBJECT_WS_USERNAME"];
                  if (!String.IsNullOrEmpty(lValue))
                    mSubjectDirectoryUsername = lValue;
                  else
                    throw new Exception("nelze načíst username web. služby SubjectDirectory");
                }
                return mSubjectDirectoryUsername;
            }
        }
        public static string SubjectDirectoryPassword
        {
            get
            {
                // Read from SUBJECT_WS_PASSWORD with the same throw-if-empty rule.
                if (string.IsNullOrEmpty(mSubjectDirectoryPassword))
                {
                  String lValue = ConfigurationManager.AppSettings["SUBJECT_WS_PASSWORD"];
                  if (!String.IsNullOrEmpty(lValue))
                    mSubjectDirectoryPassword = lValue;
                  else
                    throw new Exception("nelze načíst password web. služby SubjectDirectory");
                }
                return mSubjectDirectoryPassword;
            }
        }
        public static string DocxWsUrl
        {
            get
            {
                if (string.IsNullOrEmpty(mDocxWsUrl))
                {
                  String lValue = ConfigurationManager.AppSettings["DOCX_WS_URL"];
                  if (!String.IsNullOrEmpty(lValue))
                    mDocxWsUrl = lValue;
                  else
                    throw new Exception("nelze načíst url web. služby OpenXML.DOCX");
                }
                return mDocxWsUrl;
            }
        }
        /// <summary>
        /// Url nástroje pro import z Adresáře.
        /// </summary>
        public static string ImportSubjectUrl
        {
            get
            {
                if (string.IsNullOrEmpty(mImportSubjectUrl))
                {
                  // Read from SUBJECT_IMPORT_URL; unlike the others, this one is a URL for a tool,
                  // not a web service address.
                  String lValue = ConfigurationManager.AppSettings["SUBJECT_IMPORT_URL"];
                  if (!String.IsNullOrEmpty(lValue))
                      mImportSubjectUrl = lValue;
                  else
                      throw new Exception("nelze načíst url pro import subjektu");
                }
                return mImportSubjectUrl;
            }
        }

        public string CodeLanguage
        {
            get
            {
                // The database lookup runs once per page instance; if it returns null or empty,
                // every later access queries again.
                if (string.IsNullOrEmpty(mCodeLanguage))
                {
                    mCodeLanguage = UserIdentity.GetUserCodeLanguage(Db.GetConnectionDB(), UserIdentity.Current.IdUser);
                }
                return mCodeLanguage;
            }
        }

        public static string GetCodeLanguage()
        {
            // Queries on every call with nothing cached; it depends on UserIdentity.Current being
            // set.
            return UserIdentity.GetUserCodeLanguage(Db.GetConnectionDB(), UserIdentity.Current.IdUser);
        }

        public void SaveReferrer()
        {
            // Stores the referrer in ViewState so it survives postbacks and GoToReferrer can use
            // it later.
            ViewState[referrerViewStateItem] = System.Web.HttpContext.Current.Request.UrlReferrer;
        }
        public void GoToReferrer()
        {
            // Does nothing if SaveReferrer never ran. The redirect passes false for endResponse,
            // so the rest of the page lifecycle still runs.
            object reff = ViewState[referrerViewStateItem];
            if (reff != null)
                Response.Redirect(reff.ToString(), false);
        }
        /// <summary>
        /// Konstruktor. 
        /// </summary>
        public MainFrame()
            : base()
        {
            // Page_Init is wired here, before the Init event fires. If no user identity exists
            // yet, login is attempted while the page is still being constructed.
            Init += new EventHandler(Page_Init);
            if (UserIdentity.Current == null)
                WebFormLoginAut.LogInUser(this);
        }
        /// <summary>
        /// Vraci handle ma master page.
        /// </summary>
        private MainPage MasterPage()
        {
            // Every forwarding helper in this class goes through this cast, so the page works only
            // with a MainPage master; any other master throws InvalidCastException.
            return (MainPage)this.Master;
        }
        public AppUrlParameters GetParams()
        {
            return MasterPage().GetParams();
        }

        public static bool IsPageInvokedFromMenu()
        {
            return MainPage.IsPageInvokedFromMenu();
        }

        public static bool IsPageInvokedFromHeader()
        {
            return MainPage.IsPageInvokedFromHeader();
        }
        public void SetHiddenNoWait(bool nowait)
        {
            MasterPage().SetHiddenNoWait(nowait);
        }
        //Page-MasterPage pomocne metody
        public void Alert(string text)
        {
            this.MasterPage().Alert(text);
        }
        public void AsyncAlert(string text)
        {
            this.MasterPage().AsyncAlert(text);
        }
        public void AsyncAlertAndRedirect(string aText, string url)
        {
            MasterPage().AsyncAlertAndRedirect(aText, url);
        }
        public void AsyncAlertDelayed(string text)
        {
            this.MasterPage().AsyncAlertDelayed(text);
        }
        public void Confirm(string text, string id, string asyncButtonId, bool submitOk)
        {
            this.MasterPage().Confirm(text, id, asyncButtonId, submitOk);
        }
        public static string AppendStringLine(string txt, string name)
        {
            // Appends the text GetString returns for name, plus CRLF. For example, txt "A\r\n"
            // with a name that resolves to "B" gives "A\r\nB\r\n".
            return txt + GetString(name) + "\r\n";
        }

        protected void Page_Init(object sender, EventArgs e)
        {
            // Desactivate Frame Caching.
            Response.Cache.SetNoServerCaching();
            // Together with the lines around it, this stops the server and the browser from
            // caching the frame, so each request rebuilds the hosted control.
            Response.Cache.SetCacheability(HttpCacheability.NoCache);
            Response.Cache.SetNoStore();

            // Subscribes Page_Load; it must run here so Load has a handler.
            this.InitializeComponent();

            // Nacti parametry z url a vloz startovaci strankou do frame
            AppUrlParameters lUrlPar = this.MasterPage().GetParams();

            // When PgUrl is empty, no control is loaded and SaveScroll.ascx is not added either,
            // so the scroll lookups in Page_Load find no hidden field.
            if (lUrlPar.PgUrl.Length > 0)
            {
                //Load bezi stranka
                string idpg = lUrlPar.PgUrl;
                // A negative result means the page is not allowed. idpg keeps the requested URL,
                // and idsubsystem keeps this first result even if a remapped path passes below.
                int idsubsystem = MasterPage().IsAllowedPage(lUrlPar.PgUrl);
                if (idsubsystem < 0)
                {
                    // Two Rcb pages are retried under RcbCorp before access is refused; any other
                    // refused page goes straight to AccessDenied.ascx.
                    if (lUrlPar.PgUrl == "Rcb/PartnerSearch.ascx")
                        lUrlPar.PgUrl = "RcbCorp/PartnerSearch.ascx";
                    if (lUrlPar.PgUrl == "Rcb/PartnerList.ascx")
                        lUrlPar.PgUrl = "RcbCorp/PartnerList.ascx";



                    if (this.MasterPage().IsAllowedPage(lUrlPar.PgUrl) < 0)
                        lUrlPar.PgUrl = "AccessDenied.ascx";
                }

                // The setting is copied into the session once per session. If the key is absent,
                // the session entry stays null and is read again on each request. Only the exact
                // string "1" shows the identification form.
                if (Session["ShowIdentForm"] == null)
                    Session["ShowIdentForm"] = ConfigurationManager.AppSettings["ShowIdentForm"];
                if (Convert.ToString(Session["ShowIdentForm"]) == "1")
                {
                     MasterPage().ShowIdentForm(idsubsystem, idpg);
                }

                BaseControl lLoaded;
                try
                {
                    // The path joins ApplicationPath, "/app/" and the page URL. For example,
                    // "/isor" and "Rcb/PartnerList.ascx" give "/isor/app/Rcb/PartnerList.ascx". A
                    // failed load or a control that is not a BaseControl both end in the catch.
                    lLoaded = (BaseControl)LoadControl(Request.ApplicationPath + "/app/" + lUrlPar.PgUrl);
                }
                catch (Exception aE)
                {
                    // Replaces the failed control so the frame still renders, showing the
                    // exception message.
                    LoadFail lLoadFail = (LoadFail)LoadControl(Request.ApplicationPath + "/app/" + "LoadFail.ascx");
                    lLoadFail.Msg = aE.Message;
                    lLoaded = lLoadFail;
                }

                // Gives the control a reference back to this page. The short fixed ID keeps its
                // child control names the same on every request.
                lLoaded.mMainFrame = this;
                lLoaded.ID = "c";
                this.Div_Frame.Controls.Add(lLoaded);

                Control scrCtrl = LoadControl(Request.ApplicationPath + "/app/" + "SaveScroll.ascx");

                // SaveScrolling and RestoreScrolling find the hidden field by the path
                // "ContentPlaceHolder_Scroll$SaveScroll$__SAVESCROLLY", so this ID and the
                // placeholder name must not change.
                scrCtrl.ID = "SaveScroll";
                this.Div_Scroll.Controls.Add(scrCtrl);
            }
        }
        protected void Page_Load(object sender, EventArgs e)
        {
            // Within the same request, the posted scroll position is saved to the session and then
            // restored from it, so the position a postback sends is written back into the new
            // page.
            SaveScrolling(this.Master);
            RestoreScrolling(this.Master);
        }

        /// <summary>
        /// Ulozi pozici scrollovani do session.
        /// </summary>
        public void SaveScrolling(MasterPage mp)
        {
            //Save scrolly
            try
            {
                // FindControl uses the naming path of the SaveScroll hidden field. If the control
                // is absent, the cast result is null, reading Value throws, and the catch only
                // logs, leaving the session unchanged.
                string scrollPosInHiddenField = ((HtmlInputHidden)mp.FindControl("ContentPlaceHolder_Scroll$SaveScroll$__SAVESCROLLY")).Value;
                Session.Add("SCROLLY", scrollPosInHiddenField);
            }
            catch(Exception exc)
            {
                log.ErrorFormat("SaveScrolling method failed. {0}", exc);
            }
        }
        public static void RestoreScrolling(MasterPage mp)
        {
            // An absent session entry is treated as an empty string.
            string scrolly = HttpContext.Current.Session["SCROLLY"] == null ? "" : HttpContext.Current.Session["SCROLLY"].ToString();

            // A value such as "350" is written back into the hidden field and removed from the
            // session, and body onload calls restoreScroll(). An empty value or "0" needs no
            // restore, so any existing onload handler is removed.
            if (!String.IsNullOrEmpty(scrolly) && scrolly != "0")
            {
                ((HtmlInputHidden)mp.FindControl("ContentPlaceHolder_Scroll$SaveScroll$__SAVESCROLLY")).Value = scrolly;
                HttpContext.Current.Session.Remove("SCROLLY");

                ((HtmlGenericControl)mp.FindControl("body")).Attributes["onload"] = "restoreScroll();";
            }
            else
            {
                ((HtmlGenericControl)mp.FindControl("body")).Attributes.Remove("onload");
            }
            // Marks the response as non-cacheable and already expired, so a browser back
            // navigation fetches a fresh page and scroll state.
            mp.Page.Response.Cache.SetCacheability(HttpCacheability.NoCache);
            mp.Page.Response.Cache.SetExpires(DateTime.Now);

        }
        /// <summary>
        /// The URL of this page: the AppPathWithSlash result followed by "app/MainFrame.aspx".
        /// </summary>
        public static string PgUrl { get { return Util.AppPathWithSlash() + "app/" + Name; } }

        /// <summary>
        /// Vrati URL domaci stranky ISOR, pro zadany subsystem.
        /// </summary>
        /// <param name="subsystem"></param>
        /// <returns></returns>
        public static string GetDefaultSubsystemUrl(int subsystem)
        {
            // Reads the subsystem row. Rows[0] throws when no row matches the id.
            DBLib lDb = Db.GetConnectionDB();
            string lSql = @"SELECT IDSUBSYSTEM,CODE,DEFAULTPAGE,URLPARAMS
						   FROM RM_SUBSYSTEM
						   WHERE IDSUBSYSTEM = @aIdSubsystem";

            cz.belletix.db.ParameterCollection par = new cz.belletix.db.ParameterCollection(lDb);
            par.AddLong("aIdSubsystem", subsystem);
            var rows = lDb.GetDataTable(lSql, par);
            DataRow row = rows.Rows[0];

            AppUrlParameters appUrlParameters = new AppUrlParameters();
            appUrlParameters.PgUrl = row["DEFAULTPAGE"].ToString();
            appUrlParameters.IdTab = row["CODE"].ToString();
            // The URL is this page's URL, then "?" and the encoded AppUrlParameters holding
            // DEFAULTPAGE as PgUrl and CODE as IdTab. URLPARAMS, when not NULL, is appended after
            // "&", giving a form like ".../app/MainFrame.aspx?<params>&<URLPARAMS>".
            string url = PgUrl + '?' + appUrlParameters.GetUrlParamString();
            if (row["URLPARAMS"] != DBNull.Value) url += '&' + row["URLPARAMS"].ToString();
            return url;
        }

        /// <summary>
        /// A static page method that client script can call; it returns the session count as text,
        /// or an empty string if none is stored.
        /// </summary>
        [WebMethod()]
        public static string GetFblCount()
        {
            return HttpContext.Current.Session["FblPartnerCnt"] == null ? "" : HttpContext.Current.Session["FblPartnerCnt"].ToString();
        }

        #region Web Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.Load += new System.EventHandler(this.Page_Load);
        }

        /// <summary>
        /// One logger for the class, used by SaveScrolling to record lookup failures.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        #endregion
    }
}
