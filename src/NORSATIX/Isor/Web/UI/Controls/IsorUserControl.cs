/*
 * Base for user controls that adds current-user shortcuts from UserIdentity.Current, the language
 * code from the main frame, and lookup of strings in a resource named by an assembly-level
 * ResourceNameAttribute.
 */
using System.Reflection;
using System.Resources;
using System.Web.UI;
using cz.belletix.isor.Frame;
using cz.belletix.isor.Utils;

namespace NORSATIX.Isor.Web.UI.Controls
{
    public abstract class IsorUserControl : BaseControl
    {
        public long CurrentIdUser
        {
            get { return UserIdentity.Current.IdUser; }
        }

        public string CurrentUserName
        {
            get { return UserIdentity.Current.ShortName; }
        }

        /// <summary>
        /// kod jazyka aktualniho uzivatele, pouzit v runtime.config
        /// </summary>
        public string CodeLanguage
        {
            get { return (mMainFrame != null) ? mMainFrame.CodeLanguage : MainFrame.GetCodeLanguage(); }
        }

        public string GetResourceString(string key)
        {
            var t = this.GetType();
            // The assembly comes from the base type of the runtime type rather than from that type
            // itself; a new ResourceManager is built on each call.
            var asm = t.BaseType.Assembly;

            var resAttr = asm.GetCustomAttributes(typeof(ResourceNameAttribute), false);
            if (resAttr.Length > 0)
            {
                var att = resAttr[0] as ResourceNameAttribute;
                var rm = new ResourceManager(att.Name, asm);
                return rm.GetString(key);
            }

            // Without the attribute the result is empty, while a key missing from the resource
            // gives null from GetString.
            return string.Empty;
        }
    }
}
