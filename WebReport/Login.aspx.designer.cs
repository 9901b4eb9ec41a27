public partial class Login
{
    protected global::System.Web.UI.WebControls.Label lblUser;
    protected global::System.Web.UI.WebControls.TextBox txtUserID;
    protected global::System.Web.UI.WebControls.TextBox txtPwd;
    protected global::System.Web.UI.WebControls.Label loginby;
    protected global::System.Web.UI.WebControls.DropDownList ddlloginby;
    protected global::System.Web.UI.WebControls.CheckBox chkLogin;
    protected global::System.Web.UI.WebControls.Label lblError;
}
