/*
 * Logs the user out and shows a one-time upgrade notice. The notice's reason, validity period and
 * author are read from session entries. Each entry is removed once it is read, so a reload shows
 * empty fields. The reason text is split on carriage returns into rows of Table_Reason, and the
 * other three values go into text boxes.
 */
namespace cz.belletix.isor.Frame
{
    using System;
    using System.Collections.Generic;

    using cz.belletix.isor.Utils;
    using System.Web.UI.WebControls;

    public class Upgrade : BasePage
    {
        /// <summary>
        /// Session keys for the notice values; they are public so code outside this class can use
        /// the same entries.
        /// </summary>
        public const string UpgradeReason = "Upgrade_Reason";
		public const string UpgradeValidFrom = "Upgrade_ValidFrom";
		public const string UpgradeValidTo = "Upgrade_ValidTo";
		public const string UpgradeSettedBy = "Upgrade_SettedBy";

		protected System.Web.UI.WebControls.Table Table_Reason;
		protected System.Web.UI.WebControls.TextBox TextBox_ValidFrom;
		protected System.Web.UI.WebControls.TextBox TextBox_ValidTo;
		protected System.Web.UI.WebControls.TextBox TextBox_SettedBy;

		protected void Page_Load(object sender, System.EventArgs e)
        {
            // The logout runs first, so the user is signed out before the page renders, even if no
            // notice values exist.
            Authentication.Logout();
            // An expiry date in the past tells the browser to delete the HeaderInfo cookie.
            Response.Cookies["HeaderInfo"].Expires = DateTime.Now.AddDays(-1);
            Util.RemoveSessionLoggedUser(System.Web.HttpContext.Current.ApplicationInstance.Application, System.Web.HttpContext.Current.Session.SessionID);

          	// Empty defaults keep the table and text boxes blank when a session entry is missing.
          	string reason = string.Empty;
			string validFrom = string.Empty;
			string validTo = string.Empty;
			string settedBy = string.Empty;

			if (System.Web.HttpContext.Current.Session[UpgradeReason] != null) 
			{
				reason = System.Web.HttpContext.Current.Session[UpgradeReason].ToString();
				System.Web.HttpContext.Current.Session.Remove(UpgradeReason);
			}
			if (System.Web.HttpContext.Current.Session[UpgradeValidFrom] != null) 
			{
				validFrom = System.Web.HttpContext.Current.Session[UpgradeValidFrom].ToString();
				System.Web.HttpContext.Current.Session.Remove(UpgradeValidFrom);
			}
			if (System.Web.HttpContext.Current.Session[UpgradeValidTo] != null) 
			{
				validTo = System.Web.HttpContext.Current.Session[UpgradeValidTo].ToString();
				System.Web.HttpContext.Current.Session.Remove(UpgradeValidTo);
			}
			if (System.Web.HttpContext.Current.Session[UpgradeSettedBy] != null) 
			{
				settedBy = System.Web.HttpContext.Current.Session[UpgradeSettedBy].ToString();
				System.Web.HttpContext.Current.Session.Remove(UpgradeSettedBy);
			}

			// For example, "A\rB" becomes two rows, A and B.
			Util.ParseTextToTable(Table_Reason, reason, '\r');
			TextBox_ValidFrom.Text = validFrom;
			TextBox_ValidTo.Text = validTo;
			TextBox_SettedBy.Text = settedBy;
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
