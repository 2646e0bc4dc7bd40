namespace cz.belletix.isor.Frame {

	public partial class MainPage {

		protected System.Web.UI.HtmlControls.HtmlGenericControl BODY;

		protected System.Web.UI.HtmlControls.HtmlForm Form_MainPage;

		protected AjaxControlToolkit.ToolkitScriptManager ScriptManager_MainPage;

		protected System.Web.UI.UpdatePanel upNoWait;

		protected System.Web.UI.HtmlControls.HtmlInputHidden hiddenNoWait;

		protected System.Web.UI.WebControls.CheckBox Performance_Logging;

		protected System.Web.UI.WebControls.TextBox Performance_IdLog;

		protected System.Web.UI.WebControls.TextBox Performance_ClientTime;

		protected System.Web.UI.WebControls.TextBox Performance_SubmitSender;

		protected System.Web.UI.WebControls.HyperLink linkActiveModule;

		protected System.Web.UI.WebControls.Repeater rptTabs;

		protected System.Web.UI.WebControls.HyperLink Link_Logout;

		protected System.Web.UI.WebControls.Panel pnMenuBar;

		protected System.Web.UI.WebControls.Literal ltPartnerInfo;

		protected System.Web.UI.WebControls.Literal ltFolderInfo;

		protected System.Web.UI.WebControls.Panel pnHistory;

		protected System.Web.UI.WebControls.Label Label_IdentForm;

		protected System.Web.UI.WebControls.HyperLink hl_history_1;

		protected System.Web.UI.WebControls.HyperLink hl_history_2;

		protected System.Web.UI.WebControls.HyperLink hl_history_3;

		protected System.Web.UI.WebControls.HyperLink hl_history_4;

		protected System.Web.UI.WebControls.HyperLink hl_history_5;

		protected System.Web.UI.WebControls.ContentPlaceHolder c;

		protected System.Web.UI.WebControls.ContentPlaceHolder ContentPlaceHolder_Scroll;

		protected System.Web.UI.UpdateProgress UpdateProgress_Master;
	}
}
