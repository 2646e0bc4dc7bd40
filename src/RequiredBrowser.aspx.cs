namespace cz.belletix.isor.Frame
{
    using System;
    using System.Web.UI.WebControls;

    /// <summary>
    /// Target of the redirect for unsupported browsers. It only shows a localized message and does
    /// no login.
    /// </summary>
    public class RequiredBrowser : BasePage
    {
        protected Label Msg;

        protected void Page_Load(object sender, EventArgs e)
        {
            Msg.Text = GetString("RequiredBrowser_Msg");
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
        ///		Required method for Designer support - do not modify
        ///		the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {

        }
        #endregion
    }
}
