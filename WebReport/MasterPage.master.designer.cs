public partial class MasterPage
{
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl webmenu;
}
