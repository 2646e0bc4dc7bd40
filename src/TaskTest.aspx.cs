/*
 * Gives developers a page of buttons, each jumping to one administration screen of the accounting,
 * DMS, approval, workflow or tasks modules. Every navigation handler takes the main frame's URL
 * parameters, sets PgUrl to a user-control path, sometimes adds a type parameter, and redirects
 * the browser to MainFrame.PgUrl with the resulting query string. Page_Load shows the server time
 * and two static counters of loads and postbacks, and sets the main frame's selected folder on
 * every request. OnInit calls InitializeComponent to attach all click handlers and the Load
 * handler before the base initialization runs.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using cz.belletix.isor.Utils;
using NORSATIX.Isor.Common.Utils;
using NORSATIX.Isor.Common.Services;
using log4net;

namespace cz.belletix.isor.Frame
{
    /// <summary>
    /// Derives from BaseControl and uses the inherited mMainFrame to read URL parameters and set
    /// the selected folder; the static MainFrame.PgUrl is the page every redirect targets.
    /// </summary>
    public class TestControl : BaseControl
    {
        /// <summary>
        /// A click only produces a postback, because its handler does nothing; Page_Load then
        /// counts that postback in post.
        /// </summary>
        protected System.Web.UI.WebControls.Button butTest;
        /// <summary>
        /// Labels filled on every load: Label_Action gets the server's local time, and Label_Load
        /// and Label_Post get the two static counters below.
        /// </summary>
        protected System.Web.UI.WebControls.Label Label_Action;
        protected System.Web.UI.WebControls.Label Label_Load;
        protected System.Web.UI.WebControls.Label Label_Post;
        
        /// <summary>
        /// Static, so these counters are shared by every instance of this control and every user in
        /// the application domain, not kept per session, and start from zero again when the
        /// application restarts.
        /// </summary>
        private static int load = 0;
        /// <summary>
        /// Counts only postbacks, so it never exceeds load; for example, a fresh start, a first
        /// visit and then two clicks on butTest give load 3 and post 2.
        /// </summary>
        private static int post = 0;
        /// <summary>
        /// Navigation buttons grouped by module; InitializeComponent binds each one to a
        /// redirecting handler, and thirteen accounting buttons share butAccObjectType_Click.
        /// </summary>
        protected System.Web.UI.WebControls.Button butLanguages;
        protected System.Web.UI.WebControls.Button butProperties;
        protected System.Web.UI.WebControls.Button butRoleGroups;
        protected System.Web.UI.WebControls.Button butListGroups;
        protected System.Web.UI.WebControls.Button butFolderTypes;
        protected System.Web.UI.WebControls.Button butDocumentTypes;
        protected System.Web.UI.WebControls.Button butDocumentItemTypes;
        protected System.Web.UI.WebControls.Button butFolderUserTypes;
        protected System.Web.UI.WebControls.Button butFolderPartnerTypes;
        protected System.Web.UI.WebControls.Button butApproveLanguages;
        protected System.Web.UI.WebControls.Button butApproveProperties;
        protected System.Web.UI.WebControls.Button butApproveRoleGroups;
        protected System.Web.UI.WebControls.Button butApproveListGroups;
        protected System.Web.UI.WebControls.Button butApproveStepRuleType;
        protected System.Web.UI.WebControls.Button butApproveSlaRuleType;
        protected System.Web.UI.WebControls.Button butApproveNotifyUserType;
        protected System.Web.UI.WebControls.Button butApproveNotifyType;
        protected System.Web.UI.WebControls.Button butApproveStepRuleTemplate;
        protected System.Web.UI.WebControls.Button butApproveSLARule;
        protected System.Web.UI.WebControls.Button butApproveNotify;
        protected System.Web.UI.WebControls.Button butWorkFlowLang;
        protected System.Web.UI.WebControls.Button butWorkFloProperties;
        protected System.Web.UI.WebControls.Button butWorkFloRoleGroups;
        protected System.Web.UI.WebControls.Button butWorkFloListGroups;
        protected System.Web.UI.WebControls.Button butWorkFloProcessTemplate;
        protected System.Web.UI.WebControls.Button butWorkFloStepGroupTempl;
        protected System.Web.UI.WebControls.Button butWorkFloStepTempl;
        protected System.Web.UI.WebControls.Button butTasksLanguages;
        protected System.Web.UI.WebControls.Button butTasksProperties;
        protected System.Web.UI.WebControls.Button butTasksRoleGroups;
        protected System.Web.UI.WebControls.Button butTasksListGroups;
        protected System.Web.UI.WebControls.Button butTasksLinkType;
        protected System.Web.UI.WebControls.Button butTasksObjectType;
        protected System.Web.UI.WebControls.Button butTasksTemplProcTemplAttr;
        protected System.Web.UI.WebControls.Button butTasksTemplate;
        protected System.Web.UI.WebControls.Button butTasksTemplateProcessTemplate;
        protected System.Web.UI.WebControls.Button butAccLang;
        protected System.Web.UI.WebControls.Button butAccProp;
        protected System.Web.UI.WebControls.Button butAccRoleGroups;
        protected System.Web.UI.WebControls.Button butAccListGroups;
        protected System.Web.UI.WebControls.Button butAccDataTemplateItemType;
        protected System.Web.UI.WebControls.Button butAccStmtFormat;
        protected System.Web.UI.WebControls.Button butAccDataContentType;
        protected System.Web.UI.WebControls.Button butAccDataSourceType;
        protected System.Web.UI.WebControls.Button butAccDataCA;
        protected System.Web.UI.WebControls.Button butAccDataTemplateType;
        protected System.Web.UI.WebControls.Button butAccUnit;
        protected System.Web.UI.WebControls.Button butAccScale;
        protected System.Web.UI.WebControls.Button butAccFormulaType;
        protected System.Web.UI.WebControls.Button butAccFormulaErrorType;
        protected System.Web.UI.WebControls.Button butAccFormulaParameterType;
        protected System.Web.UI.WebControls.Button butAccTransformationType;
        protected System.Web.UI.WebControls.Button butAccCurrency;
        protected System.Web.UI.WebControls.Button butAccCurrencyRate;
        protected System.Web.UI.WebControls.Button butAccDataType;
        protected System.Web.UI.WebControls.Button butAccDataTemplate;
        protected System.Web.UI.WebControls.Button butAccDataTemplateItem;
		protected System.Web.UI.UpdatePanel UpdatePanel1;
		protected System.Web.UI.WebControls.Button butTransformation;
		
		/// <summary>
		/// InitializeComponent attaches this to Load, so it runs on every request, first visit and
		/// postback alike; ASP.NET raises click events after Load, so labels and counters are
		/// already updated when a handler redirects.
		/// </summary>
		protected void Page_Load(object sender, System.EventArgs e)
        {			
            load++; 
            // IsPostBack is false for a plain GET, so only form submissions back to this page
            // raise post.
            if(Page.IsPostBack) post++;

            // Uses the server's clock and current culture, so the label shows when the server
            // handled the request, not the client's local time.
            Label_Action.Text = DateTime.Now.ToLongTimeString();
            Label_Load.Text = load.ToString();
            Label_Post.Text = post.ToString();

            // Assigned unconditionally on every load, postback or not, so any other selected
            // folder value on the main frame is replaced whenever this control loads.
            mMainFrame.IdSelFolder = 1000000;

        }

        /// <summary>
        /// Handlers must be attached before postback events are raised, and those come after Load;
        /// wiring them during Init lets a posted-back click find its handler.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            //
            // CODEGEN: Toto volání je vyžadováno Web Form Designerem
            //
            InitializeComponent();
            // Called after the wiring, so the Init event reaches other subscribers only once this
            // control's handlers are in place.
            base.OnInit(e);
        }
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
		    this.butTest.Click += new System.EventHandler(this.butTest_Click);
		    this.butLanguages.Click += new System.EventHandler(this.butLanguages_Click);
		    this.butProperties.Click += new System.EventHandler(this.butProperties_Click);
		    this.butRoleGroups.Click += new System.EventHandler(this.butRoleGroups_Click);
		    this.butListGroups.Click += new System.EventHandler(this.butListGroups_Click);
		    this.butFolderTypes.Click += new System.EventHandler(this.butFolderTypes_Click);
		    this.butDocumentTypes.Click += new System.EventHandler(this.butDocumentTypes_Click);
		    this.butDocumentItemTypes.Click += new System.EventHandler(this.butDocumentItemTypes_Click);
		    this.butFolderUserTypes.Click += new System.EventHandler(this.butFolderUserTypes_Click);
		    this.butFolderPartnerTypes.Click += new System.EventHandler(this.butFolderPartnerTypes_Click);
		    this.butApproveLanguages.Click += new System.EventHandler(this.butApproveLanguages_Click);
		    this.butApproveProperties.Click += new System.EventHandler(this.butApproveProperties_Click);
		    this.butApproveRoleGroups.Click += new System.EventHandler(this.butApproveRoleGroups_Click);
		    this.butApproveListGroups.Click += new System.EventHandler(this.butApproveListGroups_Click);
		    this.butApproveStepRuleType.Click += new System.EventHandler(this.butApproveStepRuleType_Click);
		    this.butApproveSlaRuleType.Click += new System.EventHandler(this.butApproveSlaRuleType_Click);
		    this.butApproveNotifyUserType.Click += new System.EventHandler(this.butApproveNotifyUserType_Click);
		    this.butApproveNotifyType.Click += new System.EventHandler(this.butApproveNotifyType_Click);
		    this.butApproveStepRuleTemplate.Click += new System.EventHandler(this.butApproveStepRuleTemplate_Click);
		    this.butApproveSLARule.Click += new System.EventHandler(this.butApproveSLARule_Click);
		    this.butApproveNotify.Click += new System.EventHandler(this.butApproveNotify_Click);
		    this.butTasksLanguages.Click += new System.EventHandler(this.butTasksLanguages_Click);
		    this.butTasksProperties.Click += new System.EventHandler(this.butTasksProperties_Click);
		    this.butTasksRoleGroups.Click += new System.EventHandler(this.butTasksRoleGroups_Click);
		    this.butTasksListGroups.Click += new System.EventHandler(this.butTasksListGroups_Click);
		    this.butTasksLinkType.Click += new System.EventHandler(this.butTasksLinkType_Click);
		    this.butTasksObjectType.Click += new System.EventHandler(this.butTasksObjectType_Click);
		    this.butTasksTemplProcTemplAttr.Click += new System.EventHandler(this.butTaskTemplProcTemplAttr_Click);
		    this.butTasksTemplate.Click += new System.EventHandler(this.butTaskTemplate_Click);
		    this.butTasksTemplateProcessTemplate.Click += new System.EventHandler(this.butTaskTemplateProcessTemplate_Click);
		    this.butWorkFlowLang.Click += new System.EventHandler(this.butWorkFlowLang_Click);
		    this.butWorkFloProperties.Click += new System.EventHandler(this.butWorkFloProperties_Click);
		    this.butWorkFloRoleGroups.Click += new System.EventHandler(this.butWorkFloRoleGroups_Click);
		    this.butWorkFloListGroups.Click += new System.EventHandler(this.butWorkFloListGroups_Click);
		    this.butWorkFloProcessTemplate.Click += new System.EventHandler(this.butWorkFloProcessTemplate_Click);
		    this.butWorkFloStepGroupTempl.Click += new System.EventHandler(this.butWorkFloStepGroupTempl_Click);
		    this.butWorkFloStepTempl.Click += new System.EventHandler(this.butWorkFloStepTempl_Click);
		    this.butAccLang.Click += new System.EventHandler(this.butAccLang_Click);
		    this.butAccProp.Click += new System.EventHandler(this.butAccProp_Click);
		    this.butAccRoleGroups.Click += new System.EventHandler(this.butAccRoleGroups_Click);
		    this.butAccListGroups.Click += new System.EventHandler(this.butAccListGroups_Click);
		    this.butAccCurrency.Click += new System.EventHandler(this.butAccObjectType_Click);
		    this.butAccDataCA.Click += new System.EventHandler(this.butAccObjectType_Click);
		    this.butAccDataContentType.Click += new System.EventHandler(this.butAccObjectType_Click);
		    this.butAccDataSourceType.Click += new System.EventHandler(this.butAccObjectType_Click);
		    this.butAccDataTemplateItemType.Click += new System.EventHandler(this.butAccObjectType_Click);
		    this.butAccDataTemplateType.Click += new System.EventHandler(this.butAccObjectType_Click);
		    this.butAccFormulaErrorType.Click += new System.EventHandler(this.butAccObjectType_Click);
		    this.butAccFormulaParameterType.Click += new System.EventHandler(this.butAccObjectType_Click);
		    this.butAccFormulaType.Click += new System.EventHandler(this.butAccObjectType_Click);
		    this.butAccScale.Click += new System.EventHandler(this.butAccObjectType_Click);
		    this.butAccStmtFormat.Click += new System.EventHandler(this.butAccObjectType_Click);
		    this.butAccTransformationType.Click += new System.EventHandler(this.butAccObjectType_Click);
		    this.butAccUnit.Click += new System.EventHandler(this.butAccObjectType_Click);
		    this.butAccCurrencyRate.Click += new System.EventHandler(this.butAccCurrencyRate_Click);
		    this.butAccDataType.Click += new System.EventHandler(this.butAccDataType_Click);
		    this.butAccDataTemplate.Click += new System.EventHandler(this.butAccDataTemplate_Click);
		    this.butAccDataTemplateItem.Click += new System.EventHandler(this.butAccDataTemplateItem_Click);
		    this.Load += new System.EventHandler(this.Page_Load);
		}

		#region Test
		/// <summary>
		/// Bound to butTest; with an empty body, its click serves only to cause a postback, which
		/// Page_Load counts and timestamps.
		/// </summary>
		private void butTest_Click(object sender, System.EventArgs e)
		{
		}
		#endregion
		#region Accounting
        /// <summary>
        /// Every navigation handler has this shape: GetParams returns the main frame's
        /// AppUrlParameters, PgUrl is set to a user-control path, GetUrlParamString builds the
        /// query string, and Redirect sends the browser to MainFrame.PgUrl. Passing false skips
        /// Response.End, so no ThreadAbortException is thrown and the rest of this request's page
        /// lifecycle still runs.
        /// </summary>
        private void butAccLang_Click(object sender, EventArgs e)
        {
            // The other values in param stay as GetParams returned them; only PgUrl, and in some
            // handlers type, is changed here.
            AppUrlParameters param = mMainFrame.GetParams();
            param.PgUrl = "accounting/Languages.ascx";
            Response.Redirect(MainFrame.PgUrl + "?" + param.GetUrlParamString(), false);
        }

        /// <summary>
        /// Same route, but it targets the accounting properties screen. The accounting/ folder
        /// prefix is the only thing that separates it from the screens of the same name in dms,
        /// approve, workflow and tasks.
        /// </summary>
        private void butAccProp_Click(object sender, EventArgs e)
        {
            AppUrlParameters param = mMainFrame.GetParams();
            param.PgUrl = "accounting/Properties.ascx";
            Response.Redirect(MainFrame.PgUrl + "?" + param.GetUrlParamString(), false);
        }

        /// <summary>
        /// Accounting role groups screen; it needs no extra parameters.
        /// </summary>
        private void butAccRoleGroups_Click(object sender, EventArgs e)
        {
            AppUrlParameters param = mMainFrame.GetParams();
            param.PgUrl = "accounting/RoleGroups.ascx";
            Response.Redirect(MainFrame.PgUrl + "?" + param.GetUrlParamString(), false);
        }

        /// <summary>
        /// Accounting list groups screen; it needs no extra parameters.
        /// </summary>
        private void butAccListGroups_Click(object sender, EventArgs e)
        {
            AppUrlParameters param = mMainFrame.GetParams();
            param.PgUrl = "accounting/ListGroups.ascx";
            Response.Redirect(MainFrame.PgUrl + "?" + param.GetUrlParamString(), false);
        }

        /// <summary>
        /// Thirteen accounting buttons share this handler, so the target cannot be fixed here. The
        /// clicked button's CommandArgument is passed on as the type parameter, and that value is
        /// all that distinguishes one button's request from another's.
        /// </summary>
        private void butAccObjectType_Click(object sender, EventArgs e)
        {
            AppUrlParameters param = mMainFrame.GetParams();
            param.PgUrl = "accounting/ObjectTypesForm.ascx";
            // sender is the clicked Button. Button.CommandArgument defaults to an empty string, so
            // a shared button given no argument sends type with an empty value. ToString on a
            // string returns it unchanged.
            param.AddParameter("type", (sender as Button).CommandArgument.ToString());
            Response.Redirect(MainFrame.PgUrl + "?" + param.GetUrlParamString(), false);
        }


        /// <summary>
        /// Currency rates have a dedicated control, unlike butAccCurrency, which goes through the
        /// shared object-type handler.
        /// </summary>
        private void butAccCurrencyRate_Click(object sender, EventArgs e)
        {
            AppUrlParameters param = mMainFrame.GetParams();
            param.PgUrl = "accounting/CurrencyRate.ascx";
            Response.Redirect(MainFrame.PgUrl + "?" + param.GetUrlParamString(), false);
        }

        /// <summary>
        /// Dedicated data type screen; it adds no type parameter.
        /// </summary>
        private void butAccDataType_Click(object sender, EventArgs e)
        {
            AppUrlParameters param = mMainFrame.GetParams();
            param.PgUrl = "accounting/DataType.ascx";
            Response.Redirect(MainFrame.PgUrl + "?" + param.GetUrlParamString(), false);
        }

        /// <summary>
        /// Data templates open their own control; the data template type list goes through
        /// butAccObjectType_Click instead.
        /// </summary>
        private void butAccDataTemplate_Click(object sender, EventArgs e)
        {
            AppUrlParameters param = mMainFrame.GetParams();
            param.PgUrl = "accounting/DataTemplate.ascx";
            Response.Redirect(MainFrame.PgUrl + "?" + param.GetUrlParamString(), false);
        }

        /// <summary>
        /// Data template items likewise have their own control, separate from the shared list of
        /// data template item types.
        /// </summary>
        private void butAccDataTemplateItem_Click(object sender, EventArgs e)
        {
            AppUrlParameters param = mMainFrame.GetParams();
            param.PgUrl = "accounting/DataTemplateItem.ascx";
            Response.Redirect(MainFrame.PgUrl + "?" + param.GetUrlParamString(), false);
        }

		#endregion
		#region DMS
        /// <summary>
        /// DMS screens use the dms/ prefix. Languages, properties, role groups and list groups each
        /// have their own control, while the five type lists below share one form.
        /// </summary>
        private void butLanguages_Click(object sender, EventArgs e)
        {
            AppUrlParameters param = mMainFrame.GetParams();
            param.PgUrl = "dms/Languages.ascx";
            Response.Redirect(MainFrame.PgUrl + "?" + param.GetUrlParamString(), false);
        }

        private void butProperties_Click(object sender, EventArgs e)
        {
            AppUrlParameters param = mMainFrame.GetParams();
            param.PgUrl = "dms/Properties.ascx";
            Response.Redirect(MainFrame.PgUrl + "?" + param.GetUrlParamString(), false);
        }

        private void butRoleGroups_Click(object sender, EventArgs e)
        {
            AppUrlParameters param = mMainFrame.GetParams();
            param.PgUrl = "dms/RoleGroups.ascx";
            Response.Redirect(MainFrame.PgUrl + "?" + param.GetUrlParamString(), false);
        }

        private void butListGroups_Click(object sender, EventArgs e)
        {
            AppUrlParameters param = mMainFrame.GetParams();
            param.PgUrl = "dms/ListGroups.ascx";
            Response.Redirect(MainFrame.PgUrl + "?" + param.GetUrlParamString(), false);
        }

        /// <summary>
        /// The five DMS type handlers differ only in the type value, 1 to 5, sent to
        /// dms/ObjectTypesForm.ascx. Unlike the accounting case, the value is fixed in code rather
        /// than read from the button.
        /// </summary>
        private void butFolderTypes_Click(object sender, EventArgs e)
        {
            AppUrlParameters param = mMainFrame.GetParams();
            param.PgUrl = "dms/ObjectTypesForm.ascx";
            // type 1 here; giving two handlers the same value would make their buttons open the
            // same list.
            param.AddParameter("type", "1");
            Response.Redirect(MainFrame.PgUrl + "?" + param.GetUrlParamString(), false);
        }

        private void butDocumentTypes_Click(object sender, EventArgs e)
        {
            AppUrlParameters param = mMainFrame.GetParams();
            param.PgUrl = "dms/ObjectTypesForm.ascx";
            // type 2, the next value after the folder types handler.
            param.AddParameter("type", "2");
            Response.Redirect(MainFrame.PgUrl + "?" + param.GetUrlParamString(), false);
        }

        private void butDocumentItemTypes_Click(object sender, EventArgs e)
        {
            AppUrlParameters param = mMainFrame.GetParams();
            param.PgUrl = "dms/ObjectTypesForm.ascx";
            // type 3.
            param.AddParameter("type", "3");
            Response.Redirect(MainFrame.PgUrl + "?" + param.GetUrlParamString(), false);
        }

        private void butFolderUserTypes_Click(object sender, EventArgs e)
        {
            AppUrlParameters param = mMainFrame.GetParams();
            param.PgUrl = "dms/ObjectTypesForm.ascx";
            // type 4.
            param.AddParameter("type", "4");
            Response.Redirect(MainFrame.PgUrl + "?" + param.GetUrlParamString(), false);
        }

        private void butFolderPartnerTypes_Click(object sender, EventArgs e)
        {
            AppUrlParameters param = mMainFrame.GetParams();
            param.PgUrl = "dms/ObjectTypesForm.ascx";
            // type 5, the last of the DMS type values.
            param.AddParameter("type", "5");
            Response.Redirect(MainFrame.PgUrl + "?" + param.GetUrlParamString(), false);
        }
		#endregion
		#region Approve
        /// <summary>
        /// Approval screens use the approve/ prefix and, like the other modules, reuse the
        /// Languages, Properties, RoleGroups and ListGroups control names.
        /// </summary>
        private void butApproveLanguages_Click(object sender, EventArgs e)
        {
            AppUrlParameters param = mMainFrame.GetParams();
            param.PgUrl = "approve/Languages.ascx";
            Response.Redirect(MainFrame.PgUrl + "?" + param.GetUrlParamString(), false);
        }

        private void butApproveProperties_Click(object sender, EventArgs e)
        {
            AppUrlParameters param = mMainFrame.GetParams();
            param.PgUrl = "approve/Properties.ascx";
            Response.Redirect(MainFrame.PgUrl + "?" + param.GetUrlParamString(), false);
        }

        private void butApproveRoleGroups_Click(object sender, EventArgs e)
        {
            AppUrlParameters param = mMainFrame.GetParams();
            param.PgUrl = "approve/RoleGroups.ascx";
            Response.Redirect(MainFrame.PgUrl + "?" + param.GetUrlParamString(), false);
        }

        private void butApproveListGroups_Click(object sender, EventArgs e)
        {
            AppUrlParameters param = mMainFrame.GetParams();
            param.PgUrl = "approve/ListGroups.ascx";
            Response.Redirect(MainFrame.PgUrl + "?" + param.GetUrlParamString(), false);
        }

        /// <summary>
        /// The approval type handlers send type 1 to 4 to approve/ObjectTypesForm.ascx. The numbers
        /// are scoped to each module's form, so type 1 here and type 1 in dms reach different
        /// controls.
        /// </summary>
        private void butApproveStepRuleType_Click(object sender, EventArgs e)
        {
            AppUrlParameters param = mMainFrame.GetParams();
            param.PgUrl = "approve/ObjectTypesForm.ascx";
            // type 1 for step rule types.
            param.AddParameter("type", "1");
            Response.Redirect(MainFrame.PgUrl + "?" + param.GetUrlParamString(), false);
        }

        private void butApproveSlaRuleType_Click(object sender, EventArgs e)
        {
            AppUrlParameters param = mMainFrame.GetParams();
            param.PgUrl = "approve/ObjectTypesForm.ascx";
            // type 2 for SLA rule types.
            param.AddParameter("type", "2");
            Response.Redirect(MainFrame.PgUrl + "?" + param.GetUrlParamString(), false);
        }

        private void butApproveNotifyUserType_Click(object sender, EventArgs e)
        {
            AppUrlParameters param = mMainFrame.GetParams();
            param.PgUrl = "approve/ObjectTypesForm.ascx";
            // type 3 for notify user types.
            param.AddParameter("type", "3");
            Response.Redirect(MainFrame.PgUrl + "?" + param.GetUrlParamString(), false);
        }

        private void butApproveNotifyType_Click(object sender, EventArgs e)
        {
            AppUrlParameters param = mMainFrame.GetParams();
            param.PgUrl = "approve/ObjectTypesForm.ascx";
            // type 4 for notify types, the last approval type value.
            param.AddParameter("type", "4");
            Response.Redirect(MainFrame.PgUrl + "?" + param.GetUrlParamString(), false);
        }

        /// <summary>
        /// Step rule templates, SLA rules and notifications each have their own control and take no
        /// type parameter.
        /// </summary>
        private void butApproveStepRuleTemplate_Click(object sender, EventArgs e)
        {
            AppUrlParameters param = mMainFrame.GetParams();
            param.PgUrl = "approve/StepRuleTemplate.ascx";
            Response.Redirect(MainFrame.PgUrl + "?" + param.GetUrlParamString(), false);
        }

        /// <summary>
        /// SLA rule screen; it adds no parameters.
        /// </summary>
        private void butApproveSLARule_Click(object sender, EventArgs e)
        {
            AppUrlParameters param = mMainFrame.GetParams();
            param.PgUrl = "approve/SLARule.ascx";
            Response.Redirect(MainFrame.PgUrl + "?" + param.GetUrlParamString(), false);
        }

        /// <summary>
        /// Notification screen; it adds no parameters.
        /// </summary>
        private void butApproveNotify_Click(object sender, EventArgs e)
        {
            AppUrlParameters param = mMainFrame.GetParams();
            param.PgUrl = "approve/Notify.ascx";
            Response.Redirect(MainFrame.PgUrl + "?" + param.GetUrlParamString(), false);
        }
		#endregion
		#region WorkFlow
        /// <summary>
        /// Every workflow handler uses a fixed path under workflow/ and adds no parameters, even
        /// where the button field names shorten the module name.
        /// </summary>
        private void butWorkFlowLang_Click(object sender, EventArgs e)
        {
           AppUrlParameters param = mMainFrame.GetParams();
           param.PgUrl = "workflow/Languages.ascx";
           Response.Redirect(MainFrame.PgUrl + "?" + param.GetUrlParamString(), false);
        }

        /// <summary>
        /// Workflow properties screen.
        /// </summary>
        private void butWorkFloProperties_Click(object sender, EventArgs e)
        {
            AppUrlParameters param = mMainFrame.GetParams();
            param.PgUrl = "workflow/Properties.ascx";
            Response.Redirect(MainFrame.PgUrl + "?" + param.GetUrlParamString(), false);
        }

        /// <summary>
        /// Workflow role groups screen.
        /// </summary>
        private void butWorkFloRoleGroups_Click(object sender, EventArgs e)
        {
            AppUrlParameters param = mMainFrame.GetParams();
            param.PgUrl = "workflow/RoleGroups.ascx";
            Response.Redirect(MainFrame.PgUrl + "?" + param.GetUrlParamString(), false);
        }

        /// <summary>
        /// Workflow list groups screen.
        /// </summary>
        private void butWorkFloListGroups_Click(object sender, EventArgs e)
        {
            AppUrlParameters param = mMainFrame.GetParams();
            param.PgUrl = "workflow/ListGroups.ascx";
            Response.Redirect(MainFrame.PgUrl + "?" + param.GetUrlParamString(), false);
        }

        /// <summary>
        /// Process template screen.
        /// </summary>
        private void butWorkFloProcessTemplate_Click(object sender, EventArgs e)
        {
            AppUrlParameters param = mMainFrame.GetParams();
            param.PgUrl = "workflow/ProcessTemplate.ascx";
            Response.Redirect(MainFrame.PgUrl + "?" + param.GetUrlParamString(), false);
        }

        /// <summary>
        /// Step group template screen.
        /// </summary>
        private void butWorkFloStepGroupTempl_Click(object sender, EventArgs e)
        {
            AppUrlParameters param = mMainFrame.GetParams();
            param.PgUrl = "workflow/StepGroupTemplate.ascx";
            Response.Redirect(MainFrame.PgUrl + "?" + param.GetUrlParamString(), false);
        }

        /// <summary>
        /// Step template screen.
        /// </summary>
        private void butWorkFloStepTempl_Click(object sender, EventArgs e)
        {
            AppUrlParameters param = mMainFrame.GetParams();
            param.PgUrl = "workflow/StepTemplate.ascx";
            Response.Redirect(MainFrame.PgUrl + "?" + param.GetUrlParamString(), false);
        }
		#endregion
		#region Tasks
        /// <summary>
        /// Task screens use the tasks/ prefix and the same shared control names as the other
        /// modules for languages, properties, role groups and list groups.
        /// </summary>
        private void butTasksLanguages_Click(object sender, EventArgs e)
        {
            AppUrlParameters param = mMainFrame.GetParams();
            param.PgUrl = "tasks/Languages.ascx";
            Response.Redirect(MainFrame.PgUrl + "?" + param.GetUrlParamString(), false);
        }

        /// <summary>
        /// Tasks properties screen.
        /// </summary>
        private void butTasksProperties_Click(object sender, EventArgs e)
        {
            AppUrlParameters param = mMainFrame.GetParams();
            param.PgUrl = "tasks/Properties.ascx";
            Response.Redirect(MainFrame.PgUrl + "?" + param.GetUrlParamString(), false);
        }

        /// <summary>
        /// Tasks role groups screen.
        /// </summary>
        private void butTasksRoleGroups_Click(object sender, EventArgs e)
        {
            AppUrlParameters param = mMainFrame.GetParams();
            param.PgUrl = "tasks/RoleGroups.ascx";
            Response.Redirect(MainFrame.PgUrl + "?" + param.GetUrlParamString(), false);
        }

        /// <summary>
        /// Tasks list groups screen.
        /// </summary>
        private void butTasksListGroups_Click(object sender, EventArgs e)
        {
            AppUrlParameters param = mMainFrame.GetParams();
            param.PgUrl = "tasks/ListGroups.ascx";
            Response.Redirect(MainFrame.PgUrl + "?" + param.GetUrlParamString(), false);
        }

        /// <summary>
        /// Tasks has two type lists on tasks/ObjectTypesForm.ascx, type 1 here and type 2 in the
        /// next handler.
        /// </summary>
        private void butTasksLinkType_Click(object sender, EventArgs e)
        {
            AppUrlParameters param = mMainFrame.GetParams();
            param.PgUrl = "tasks/ObjectTypesForm.ascx";
            param.AddParameter("type", "1");
            Response.Redirect(MainFrame.PgUrl + "?" + param.GetUrlParamString(), false);
        }

        /// <summary>
        /// type 2 on the shared tasks form.
        /// </summary>
        private void butTasksObjectType_Click(object sender, EventArgs e)
        {
            AppUrlParameters param = mMainFrame.GetParams();
            param.PgUrl = "tasks/ObjectTypesForm.ascx";
            param.AddParameter("type", "2");
            Response.Redirect(MainFrame.PgUrl + "?" + param.GetUrlParamString(), false);
        }

        /// <summary>
        /// Bound to butTasksTemplProcTemplAttr despite the different handler name;
        /// InitializeComponent links them explicitly, so renaming either one means updating that
        /// wiring.
        /// </summary>
        private void butTaskTemplProcTemplAttr_Click(object sender, EventArgs e)
        {
            AppUrlParameters param = mMainFrame.GetParams();
            param.PgUrl = "tasks/TaskTemplProcTemplAttr.ascx";
            Response.Redirect(MainFrame.PgUrl + "?" + param.GetUrlParamString(), false);
        }

        /// <summary>
        /// Bound to butTasksTemplate; the handler and button names differ in the same way.
        /// </summary>
        private void butTaskTemplate_Click(object sender, EventArgs e)
        {
            AppUrlParameters param = mMainFrame.GetParams();
            param.PgUrl = "tasks/TaskTemplate.ascx";
            Response.Redirect(MainFrame.PgUrl + "?" + param.GetUrlParamString(), false);
        }

        /// <summary>
        /// Bound to butTasksTemplateProcessTemplate; the redirect follows the same pattern with no
        /// added parameters.
        /// </summary>
        private void butTaskTemplateProcessTemplate_Click(object sender, EventArgs e)
        {
            AppUrlParameters param = mMainFrame.GetParams();
            param.PgUrl = "tasks/TaskTemplateProcessTemplate.ascx";
            Response.Redirect(MainFrame.PgUrl + "?" + param.GetUrlParamString(), false);
        }
		#endregion
    }
}
