namespace cz.belletix.isor.Frame
{
	public partial class GenericError
	{
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected System.Web.UI.WebControls.HyperLink HyperLink_OK;
		protected System.Web.UI.WebControls.Image Image_OK;
		protected System.Web.UI.WebControls.HyperLink HyperLink_Info;
		protected System.Web.UI.WebControls.Image Image_Info;
	}
}
