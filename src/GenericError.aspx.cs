using System;
using System.Web.UI.WebControls;

namespace cz.belletix.isor.Frame
{
	public partial class GenericError : BasePage
	{
		
		protected void Page_Load(object sender, System.EventArgs e)
		{
		    string tab = Utils.Util.GetUrlStringParameter("IdTab");

      // IdTab comes from Application_Error, so OK returns to the tab where the error happened.
      HyperLink_OK.NavigateUrl = MainFrame.PgUrl + "?IdTab=" + tab;
			Image_OK.ImageUrl = GetImagePath("b_OK.gif");

            object errorInfo = Session["ErrorInfo"];
            if (errorInfo != null)
            {
                HyperLink_Info.NavigateUrl = "javascript:alert('" + Utils.Util.ConvertStringForJS(errorInfo.ToString()) +"');";
                // Removed once shown so a later error page does not show stale details. Without
                // it, the Info link gets no URL.
                Session.Remove("ErrorInfo");
            }
			Image_Info.ImageUrl = GetImagePath("b_Info.gif");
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
