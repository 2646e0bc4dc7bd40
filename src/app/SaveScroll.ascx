<%@ Control Language="C#" %>
<input type="hidden" id="__SAVESCROLLY" runat="server" />
<script type="text/javascript">
    window.addEventListener('scroll', function () {
        document.getElementById('<%= __SAVESCROLLY.ClientID %>').value = window.pageYOffset;
    });
    function restoreScroll() {
        window.scrollTo(0, parseInt(document.getElementById('<%= __SAVESCROLLY.ClientID %>').value, 10) || 0);
    }
</script>
