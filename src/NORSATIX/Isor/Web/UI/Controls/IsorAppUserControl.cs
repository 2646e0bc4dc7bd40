using cz.belletix.isor.Utils;
using cz.belletix.isor.Frame;
using System;
using System.Web.UI;

namespace NORSATIX.Isor.Web.UI.Controls
{
    /// <summary>
    /// Abstract class for Developer Client's user controls ("pages").
    /// </summary>
    public abstract class IsorAppUserControl : IsorUserControl
    {
        protected IsorAppUserControl()
        {
          
        }

        /// <summary>
        /// Returns name of subsystem of this user control.
        /// </summary>
        public abstract String Subsystem { get; }


        /// <summary>
        /// Returns url of current user control page with used parameters.
        /// </summary>
        protected abstract AppUrlParameters GetCurrentReturnUrl();
      
        /// <summary>
        /// Returns name of user control page without page ext '.ascx'.
        /// </summary>
        public string PageName { get { return GetType().BaseType.Name; } }

        /// <summary>
        /// Returns title of user control page from resources according to current language.
        /// </summary>
        public String PageTitle { get { return GetResourceString(PageName + "_PageTitle"); } }

        /// <summary>
        /// Returns user control page url path (Subsystem/PageName.ascx). 
        /// </summary>
        public string PageUrl { get { return Subsystem + "/" + PageName + ".ascx"; } }


        /// <summary>
        /// Záznam historie u této stránky oproti klasické metodě obohacený o parametry, se kterými je stránka vyvolána...
        /// </summary>
        protected void PageLoad()
        {
            PageLoad(false);
        }

        protected void PageLoad(bool CanBeSubpageOfPage)
        {
            // Nastavení historie stejně jako v hlavní stránce pro případ, že se nenačítá přes MainFrame.
            SetHistoryExtra("History_" + this.PageName);
            // Same history keys as the main page, so history is also kept when the control is not
            // loaded through MainFrame.
            SetHistory("History_" + this.PageName, mMainFrame.GetParams().PgUrl);

            // Zaznamenání posledních zobrazených stránek do zásobníku. Tento zásobník lze využít pro tlačítko "zpět".
            if (!this.Page.IsPostBack)
            {
                if (CanBeSubpageOfPage)
                    NavigationStack.GetNS().PushOrSetTopUrlWithParams(GetCurrentReturnUrl());
                else
                    NavigationStack.GetNS().PushOrSetTopUrl(GetCurrentReturnUrl());
            }
        }

        /// <summary>
        /// Pokud není vybrán partner tak přesměruje na obrazovku výběru partnera
        /// </summary>
        /// <param name="framePage">aktualni stranka MainFrame</param>
        public void CheckMimemexPartnerSelected(MainFrame framePage)
        {
            // Session RETURN lets the partner search come back here. Redirect with true ends the
            // response, so nothing after the call runs.
            if (framePage.IdSelPartner == null)
            {
                //zajisti navrat z PartnerSearch.ascx
                framePage.Session["RETURN"] = framePage.Request.Url;

                AppUrlParameters paramsPartnerForm = framePage.GetParams();
                paramsPartnerForm.PgUrl = "MimemexCorp/PartnerSearch.ascx";
                paramsPartnerForm.AddParameter("SearchType", "P");

                //Pri prehozeni na formular Nutno Vybrat Partnera alikace prejde na vyhledavaci formulare
                //s omezeni podtypu.
                framePage.Session["ALERT"] = "Nejprve je třeba vybrat partnera!";
                framePage.Response.Redirect(MainFrame.PgUrl + '?' + paramsPartnerForm.GetUrlParamString(), true);
            }
        }

        public void SelectPartner(MainFrame framePage) 
        {
            // Unlike the check above, this always redirects and sets no RETURN or ALERT.
            AppUrlParameters paramsPartnerForm = framePage.GetParams(); 
            paramsPartnerForm.PgUrl = "MimemexCorp/PartnerSearch.ascx"; 
            paramsPartnerForm.AddParameter("SearchType", "P"); 

            //Pri prehozeni na formular Nutno Vybrat Partnera alikace prejde na vyhledavaci formulare 
            //s omezeni podtypu. 
            framePage.Response.Redirect(MainFrame.PgUrl + '?' + paramsPartnerForm.GetUrlParamString(), true); 
        }  
    }
}
