public partial class Maintenance
{
    protected global::System.Web.UI.WebControls.Label lblHeading;
    protected global::System.Web.UI.WebControls.Label lblContent;
    protected global::System.Web.UI.WebControls.Label lblCmpyName;
    protected global::System.Web.UI.WebControls.Label lblStreet;
    protected global::System.Web.UI.WebControls.Label lblPincode;
    protected global::System.Web.UI.WebControls.Label labPhonenumber;
}
