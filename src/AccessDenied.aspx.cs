using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace cz.belletix.isor.Frame
{
    /// <summary>
    /// Base for the page shown when access is refused; it offers a link back to the page the user
    /// came from.
    /// </summary>
    public class AccessDenied : BaseControl
    {
        protected HyperLink HyperLink_Back;

        protected void Page_Load(object sender, System.EventArgs e)
        {
            // Built only on the first request. On postback the link keeps the values set here
            // through view state.
            if (!Page.IsPostBack)
            {
                if (HttpContext.Current.Request.UrlReferrer != null)
                {
                    // PathAndQuery drops scheme and host, so the back link always stays on the
                    // current host.
                    HyperLink_Back.NavigateUrl = HttpContext.Current.Request.UrlReferrer.PathAndQuery;
                    HyperLink_Back.Text = GetString("AccessDenied_Back");
                }
                else
                    HyperLink_Back.Visible = false;
            }
        }

        #region Web Form Designer generated code
        override protected void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            base.OnInit(e);
        }
        
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
        }
        #endregion
    }
}
