/*
 * Demonstrates a module page built on IsorAppUserControl and ApplicationFacade. On every load it
 * sets the title, shows a task link, the current user's membership in UserGroupCode and that
 * group's members, and wires the calendar button; on the first request only, it also fills the
 * search combos. The three buttons check a search value, send a mail to the current user and check
 * the selected partner. InitializeComponent attaches all handlers during OnInit, before Load is
 * raised.
 */
using System;
using System.Web.UI.WebControls;
using cz.belletix.isor.Frame.Code;
using cz.belletix.isor.Utils;
using NORSATIX.Isor.Web.UI.Controls;

// Zakladni jmeno resources modulu: PageTitle cte text "<PageName>_PageTitle".
[assembly: ResourceName(Resource.BaseName)]

namespace cz.belletix.isor.Frame.Example
{
    /// <summary>
    /// Ukazkovy modul pro autory modulu: kazda cast knihovny zavolana jednou, jak ji vola modul.
    /// </summary>
    public class ExampleModule : IsorAppUserControl
    {
        /// <summary>
        /// Used by both the membership label and the member grid.
        /// </summary>
        public const string UserGroupCode = "ISOR_ADMIN";

        protected Label Label_Title;
        protected DropDownList DropDown_Column;
        protected DropDownList DropDown_Operator;
        protected TextBox TextBox_Value;
        protected DropDownList DropDown_Order;
        protected Button Button_Search;
        protected HyperLink HyperLink_Task;
        protected Label Label_InGroup;
        protected GridView Grid_Users;
        protected Button Button_Mail;
        protected Label Label_Mail;
        protected TextBox TextBox_Date;
        protected ImageButton ImageButton_Date;
        protected Button Button_Partner;

        private readonly ApplicationFacade facade = new ApplicationFacade();
        /// <summary>
        /// The columns are registered in the constructor, so they already exist when Page_Load
        /// fills the column combo.
        /// </summary>
        private readonly SearchedColumns columns = new SearchedColumns();

        public ExampleModule()
        {
            // SURNAME is checked as text, which is always accepted, and IDUSER as a number.
            columns.AddColumn("SURNAME", "Example_ColSurname", Format.TypeText, true);
            columns.AddColumn("IDUSER", "Example_ColIdUser", Format.TypeNumber, false);
        }

        public override string Subsystem
        {
            get { return "Example"; }
        }

        protected override AppUrlParameters GetCurrentReturnUrl()
        {
            return mMainFrame.GetParams();
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            PageLoad();
            Label_Title.Text = PageTitle;

            if (!IsPostBack)
            {
                // Filled only on the first request, so a postback does not rebuild the items or
                // reset the user's selection.
                columns.FillColumnCombo(DropDown_Column, false);
                SearchedColumns.FillOperatorCombo(DropDown_Operator);
                SearchedColumns.FillSortOrderCombo(DropDown_Order);
            }

            HyperLink_Task.NavigateUrl = facade.GetUrl("RCB", "TaskTest.ascx");
            // The text comes from the "Yes" or "No" resource key.
            Label_InGroup.Text = GetString(facade.IsCurrentUserInGroup(UserGroupCode) ? "Yes" : "No");
            Grid_Users.DataSource = facade.GetUsersForUserGroup(UserGroupCode);
            // The grid is queried and bound again on every load, including postbacks.
            Grid_Users.DataBind();

            ImageButton_Date.ImageUrl = GetImagePath("b_Info.gif");
            SetCalendarButton(ImageButton_Date, TextBox_Date);
        }

        private void Button_Search_Click(object sender, EventArgs e)
        {
            string val = TextBox_Value.Text;
            string errorMsg = string.Empty;
            // The sort-order combo's value is passed as the first argument. An empty errorMsg
            // afterwards means the value was accepted, and val then holds its normalized form.
            columns.GetColumn(DropDown_Column.SelectedValue).CheckAndNormData(DropDown_Order.SelectedValue, ref val, ref errorMsg);

            if (errorMsg.Length > 0)
                Alert(errorMsg);
            else
                TextBox_Value.Text = val;
        }

        private void Button_Mail_Click(object sender, EventArgs e)
        {
            Exception exception;
            if (facade.SendEmail(GetString("Example_MailSubject"), GetString("Example_MailText"), CurrentIdUser, out exception))
                Label_Mail.Text = GetString("Example_MailSent");
            else
                Label_Mail.Text = exception.Message;
        }

        private void Button_Partner_Click(object sender, EventArgs e)
        {
            CheckMimemexPartnerSelected(mMainFrame);
        }

        #region Web Form Designer generated code
        override protected void OnInit(EventArgs e)
        {
            InitializeComponent();
            // Attaches the handlers before base initialization continues, so Page_Load is
            // subscribed before Load is raised.
            base.OnInit(e);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.Button_Search.Click += new System.EventHandler(this.Button_Search_Click);
            this.Button_Mail.Click += new System.EventHandler(this.Button_Mail_Click);
            this.Button_Partner.Click += new System.EventHandler(this.Button_Partner_Click);
            this.Load += new System.EventHandler(this.Page_Load);
        }
        #endregion
    }
}
