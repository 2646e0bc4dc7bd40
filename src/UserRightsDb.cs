/*
 * Works out which tabs, pages and menu items a user may see, from group memberships and rights
 * valid at the current time. Each method builds a cache key from a prefix and the user id, plus
 * the tab code for menus, and passes the query to CacheDb. Menu rows are mapped to
 * MainPage.MenuItem objects and then arranged into a tree of submenus before being returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using cz.belletix.db;
using cz.belletix.isor.Utils;
using System.Data;
using System.Web;
using System.Xml.Serialization;

namespace cz.belletix.isor.Frame
{
    public class UserRightsDb
    {
        private const string cacheMenuItems = "MenuItems";
        private const string cachePages = "Pages";
        private const string cacheTabs = "Tabs";

        public static DataTable GetUserTabs(DBLib db, int idUser)
        {
            // Key example: user 42 gives "Tabs_42".
            CacheDb cacheDb = new CacheDb(string.Format("{0}_{1}", cacheTabs, idUser));
            ParameterCollection parameters = new ParameterCollection(db);
            parameters.AddInt("IDUSER", idUser);
            // A subsystem qualifies only if at least one valid menu item in it is granted through
            // a group membership and a right that are both valid at SYSDATE, the database's clock.
            string query = @"SELECT S.Code IdTab, S.Name, S.DefaultPage, S.UrlParams, S.TabImage, S.SelTabImage
					FROM RM_SUBSYSTEM S 
					WHERE S.VISIBLE = 'Y' 
						AND (SELECT COUNT(1) 
							FROM RM_MENUITEM MI 
							JOIN RM_MENUITEMUSERGROUPRIGHT MIR ON (MI.IDMENUITEM = MIR.IDMENUITEM) 
							JOIN RM_USERINGROUP UIG ON (MIR.IDUSERGROUP = UIG.IDUSERGROUP) 
							WHERE MI.IDSUBSYSTEM = S.IDSUBSYSTEM 
								AND UIG.IDUSER = @IDUSER 
								AND MI.VALID = 'Y' 
								AND SYSDATE BETWEEN UIG.VALIDFROM AND UIG.VALIDTO 
								AND SYSDATE BETWEEN MIR.VALIDFROM AND MIR.VALIDTO) > 0 
					  ORDER BY S.OrderN";

            return cacheDb.GetData(db, query, parameters);
        }

        public static DataTable GetUserAllowedPages(DBLib db, int idUser)
        {
            CacheDb cacheDb = new CacheDb(string.Format("{0}_{1}", cachePages, idUser));

            ParameterCollection parameters = new ParameterCollection(db);
            parameters.AddInt("IdUser", idUser);

            // DISTINCT collapses a form granted through several of the user's groups into one row.
            const string query = @"SELECT DISTINCT F.IdForm, F.Page, F.IdentForm FROM RM_USERINGROUP        UIG JOIN RM_FORMUSERGROUPRIGHT	UGR ON UGR.IdUserGroup = UIG.IDUserGroup JOIN RM_FORM				F ON F.IdForm = UGR.IdForm WHERE UIG.IdUser = @IdUser AND SYSDATE BETWEEN UIG.ValidFrom AND UIG.ValidTo AND SYSDATE BETWEEN UGR.ValidFrom AND UGR.ValidTo";

            return cacheDb.GetData(db, query, parameters);
        }

        public static List<MainPage.MenuItem> GetUserMenuItems(int idUser, string idTab)
        {
            DBLib db = Db.GetConnectionDB();
            // Key example: user 42 on tab ABC gives "MenuItems_42_ABC".
            string key = string.Format("{0}_{1}_{2}", cacheMenuItems, idUser, idTab);

            // Rights are checked against the application's DateTime.Now rather than SYSDATE, and
            // the subsystem code matches regardless of case. The hierarchy walk starts only at
            // granted root items and descends only through granted rows, so an item whose parent
            // is not granted is left out; ordering by LEVEL puts parents before children. The
            // outer join keeps items without a form, whose Page then maps to an empty string.
            const string query = @"SELECT M.IdMenuItem, M.IdMenuItemOver, M.NAME, F.Page, M.UrlParams, M.IsSubMenu 
				  FROM RM_MENUITEM M, RM_FORM F,
				   (SELECT LEVEL lev, IdMenuItem
						FROM (SELECT DISTINCT M.IdMenuItem, M.IdMenuItemOver
								FROM RM_USERINGROUP            UIG,
									 RM_MENUITEMUSERGROUPRIGHT UGR,
									 RM_MENUITEM               M,
									 RM_SUBSYSTEM              S
							   WHERE UPPER(S.Code) = UPPER(@aSubsystemCode)
								 AND S.IdSubsystem = M.IdSubsystem
								 AND UIG.IdUser = @IDUSER
								 AND @vNow BETWEEN UIG.ValidFrom AND UIG.ValidTo
								 AND UIG.IdUserGroup = UGR.IdUserGroup
								 AND @vNow BETWEEN UGR.ValidFrom AND UGR.ValidTo
								 AND UGR.IdMenuItem = M.IdMenuItem
								 AND M.VALID = 'Y') RS
					  CONNECT BY PRIOR IdMenuItem = IdMenuItemOver
					   START WITH IdMenuItem IN
								  (SELECT IdMenuItem FROM RM_MENUITEM
									WHERE IdMenuItemOver IS NULL)) RS2
				   WHERE RS2.IdMenuItem = M.IdMenuItem
					 AND M.IdForm = F.IdForm(+)
					 AND M.VALID = 'Y'
				   ORDER BY RS2.lev, ORDERN, IdMenuItem";

            ParameterCollection parameters = new ParameterCollection(db);
            parameters.AddInt("IDUSER", idUser);
            parameters.AddString("aSubsystemCode", idTab);
            parameters.AddDateTime("vNow", DateTime.Now);

            // IdMenuItemOver is passed as stored, which is DBNull for roots; IsSubMenu is true for
            // "Y" in either case.
            Func<DataRow, MainPage.MenuItem> action = dr =>
                new MainPage.MenuItem(
                    Convert.ToInt32(dr["IdMenuItem"]),
                    dr["IdMenuItemOver"],
                    dr["Name"].ToString(),
                    dr["Page"].ToString(),
                    dr["UrlParams"].ToString(),
                    dr["IsSubMenu"].ToString().ToUpper() == "Y");


            // Only submenu items go into the top-level list, each with its direct children and
            // their children attached; a submenu nested under another submenu is also added at the
            // top level.
            Func<List<MainPage.MenuItem>, List<MainPage.MenuItem>> postBuildFunc = menu =>
            {
                List<MainPage.MenuItem> result = new List<MainPage.MenuItem>();

                foreach (var subMenuItem in menu.Where(p => p.IsSubMenu))
                {
                    result.Add(subMenuItem);
                    var subMenus = menu.Where(p => p.ParentId != null && p.ParentId == subMenuItem.Id).ToList();

                    foreach (var childItem in subMenus)
                    {
                        subMenuItem.Children.Add(childItem);
                        var subitems = menu.Where(p => p.ParentId != null && p.ParentId == childItem.Id).ToList();
                        childItem.Children.AddRange(subitems);
                    }
                }

                return result;
            };


            return CacheDb.GetData(key, db, query, parameters, action, postBuildFunc);
        }
    }
}
