// Stand-in for AjaxControlToolkit's ToolkitScriptManager (the toolkit is not served by NuGet):
// a plain ScriptManager.
namespace AjaxControlToolkit
{
    public class ToolkitScriptManager : System.Web.UI.ScriptManager
    {
    }
}
