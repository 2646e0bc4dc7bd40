<%@ Control Language="C#" AutoEventWireup="false" Inherits="cz.belletix.isor.Frame.TestControl" %>
<h2>Test</h2>
<asp:UpdatePanel ID="UpdatePanel1" runat="server">
    <ContentTemplate>
        <asp:Button ID="butTest" runat="server" Text="Test" />
        Čas: <asp:Label ID="Label_Action" runat="server" />
        Načtení: <asp:Label ID="Label_Load" runat="server" />
        Postbacky: <asp:Label ID="Label_Post" runat="server" />
    </ContentTemplate>
</asp:UpdatePanel>
<h3>DMS</h3>
<div>
    <asp:Button ID="butLanguages" runat="server" Text="Jazyky" />
    <asp:Button ID="butProperties" runat="server" Text="Vlastnosti" />
    <asp:Button ID="butRoleGroups" runat="server" Text="Skupiny rolí" />
    <asp:Button ID="butListGroups" runat="server" Text="Skupiny seznamů" />
    <asp:Button ID="butFolderTypes" runat="server" Text="Typy složek" />
    <asp:Button ID="butDocumentTypes" runat="server" Text="Typy dokumentů" />
    <asp:Button ID="butDocumentItemTypes" runat="server" Text="Typy položek dokumentů" />
    <asp:Button ID="butFolderUserTypes" runat="server" Text="Typy uživatelů složky" />
    <asp:Button ID="butFolderPartnerTypes" runat="server" Text="Typy partnerů složky" />
</div>
<h3>Schvalování</h3>
<div>
    <asp:Button ID="butApproveLanguages" runat="server" Text="Jazyky" />
    <asp:Button ID="butApproveProperties" runat="server" Text="Vlastnosti" />
    <asp:Button ID="butApproveRoleGroups" runat="server" Text="Skupiny rolí" />
    <asp:Button ID="butApproveListGroups" runat="server" Text="Skupiny seznamů" />
    <asp:Button ID="butApproveStepRuleType" runat="server" Text="Typy pravidel kroků" />
    <asp:Button ID="butApproveSlaRuleType" runat="server" Text="Typy pravidel SLA" />
    <asp:Button ID="butApproveNotifyUserType" runat="server" Text="Typy uživatelů notifikací" />
    <asp:Button ID="butApproveNotifyType" runat="server" Text="Typy notifikací" />
    <asp:Button ID="butApproveStepRuleTemplate" runat="server" Text="Šablony pravidel kroků" />
    <asp:Button ID="butApproveSLARule" runat="server" Text="Pravidla SLA" />
    <asp:Button ID="butApproveNotify" runat="server" Text="Notifikace" />
</div>
<h3>WorkFlow</h3>
<div>
    <asp:Button ID="butWorkFlowLang" runat="server" Text="Jazyky" />
    <asp:Button ID="butWorkFloProperties" runat="server" Text="Vlastnosti" />
    <asp:Button ID="butWorkFloRoleGroups" runat="server" Text="Skupiny rolí" />
    <asp:Button ID="butWorkFloListGroups" runat="server" Text="Skupiny seznamů" />
    <asp:Button ID="butWorkFloProcessTemplate" runat="server" Text="Šablony procesů" />
    <asp:Button ID="butWorkFloStepGroupTempl" runat="server" Text="Šablony skupin kroků" />
    <asp:Button ID="butWorkFloStepTempl" runat="server" Text="Šablony kroků" />
</div>
<h3>Úkoly</h3>
<div>
    <asp:Button ID="butTasksLanguages" runat="server" Text="Jazyky" />
    <asp:Button ID="butTasksProperties" runat="server" Text="Vlastnosti" />
    <asp:Button ID="butTasksRoleGroups" runat="server" Text="Skupiny rolí" />
    <asp:Button ID="butTasksListGroups" runat="server" Text="Skupiny seznamů" />
    <asp:Button ID="butTasksLinkType" runat="server" Text="Typy vazeb" />
    <asp:Button ID="butTasksObjectType" runat="server" Text="Typy objektů" />
    <asp:Button ID="butTasksTemplProcTemplAttr" runat="server" Text="Atributy šablon" />
    <asp:Button ID="butTasksTemplate" runat="server" Text="Šablony úkolů" />
    <asp:Button ID="butTasksTemplateProcessTemplate" runat="server" Text="Šablony úkolů procesů" />
</div>
<h3>Účetnictví</h3>
<div>
    <asp:Button ID="butAccLang" runat="server" Text="Jazyky" />
    <asp:Button ID="butAccProp" runat="server" Text="Vlastnosti" />
    <asp:Button ID="butAccRoleGroups" runat="server" Text="Skupiny rolí" />
    <asp:Button ID="butAccListGroups" runat="server" Text="Skupiny seznamů" />
    <asp:Button ID="butAccCurrency" runat="server" Text="Měny" CommandArgument="Currency" />
    <asp:Button ID="butAccDataCA" runat="server" Text="Data CA" CommandArgument="DataCA" />
    <asp:Button ID="butAccDataContentType" runat="server" Text="Typy obsahu dat" CommandArgument="DataContentType" />
    <asp:Button ID="butAccDataSourceType" runat="server" Text="Typy zdrojů dat" CommandArgument="DataSourceType" />
    <asp:Button ID="butAccDataTemplateItemType" runat="server" Text="Typy položek šablon" CommandArgument="DataTemplateItemType" />
    <asp:Button ID="butAccDataTemplateType" runat="server" Text="Typy šablon" CommandArgument="DataTemplateType" />
    <asp:Button ID="butAccFormulaErrorType" runat="server" Text="Typy chyb vzorců" CommandArgument="FormulaErrorType" />
    <asp:Button ID="butAccFormulaParameterType" runat="server" Text="Typy parametrů vzorců" CommandArgument="FormulaParameterType" />
    <asp:Button ID="butAccFormulaType" runat="server" Text="Typy vzorců" CommandArgument="FormulaType" />
    <asp:Button ID="butAccScale" runat="server" Text="Měřítka" CommandArgument="Scale" />
    <asp:Button ID="butAccStmtFormat" runat="server" Text="Formáty výkazů" CommandArgument="StmtFormat" />
    <asp:Button ID="butAccTransformationType" runat="server" Text="Typy transformací" CommandArgument="TransformationType" />
    <asp:Button ID="butAccUnit" runat="server" Text="Jednotky" CommandArgument="Unit" />
    <asp:Button ID="butAccCurrencyRate" runat="server" Text="Kurzy měn" />
    <asp:Button ID="butAccDataType" runat="server" Text="Typy dat" />
    <asp:Button ID="butAccDataTemplate" runat="server" Text="Šablony dat" />
    <asp:Button ID="butAccDataTemplateItem" runat="server" Text="Položky šablon dat" />
    <asp:Button ID="butTransformation" runat="server" Text="Transformace" />
</div>
