/*
 * Signs users into the web reports, either as a CRM super admin or as a report user from the
 * database. On first load it checks the connection configuration. It sends the browser to
 * ConfigDBSettings.aspx when settings are needed and to Maintenance.aspx for maintenance. It shows
 * a designation drop-down unless company 1 has type HO. Both login paths fill the session keys
 * superadmin, userid, accesscompany and designationid, which the master page reads, then redirect
 * to dashboard.aspx.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.SessionState;
using System.Data.SqlClient;
using System.Data.Common;
using System.Data;

public partial class Login : System.Web.UI.Page, IRequiresSessionState
{

    protected void Page_Load(object sender, EventArgs e)
    {

        if (!IsPostBack)
        {

            string maintenanceTitle = "", maintenanceContent = "";
            bool connectionError = false;
            // A false return means the connection can't be used, and the out values say why. A
            // connection error throws its content. An empty title and content lead to the settings
            // page, and any other text is passed on as maintenance text.
            bool initConnection = WebConfigINI.checkWebConfigINI(WebConfigINI.SectionName.WebReportConnection, out maintenanceTitle, out maintenanceContent, out connectionError);
            if (!initConnection)
            {
                if (connectionError) throw new Exception(maintenanceContent);
                if (maintenanceTitle.Equals("") && maintenanceContent.Equals(""))
                    Response.Redirect("ConfigDBSettings.aspx");
                else
                    Response.Redirect("Maintenance.aspx?MaintenanceTitle=" + HttpUtility.UrlEncode(maintenanceTitle) + "&MaintenanceContent=" + HttpUtility.UrlEncode(maintenanceContent));
            }

            // A Maintenance flag of "1" also diverts the user, with no query string, so
            // Maintenance.aspx loads its title and content from the config.
            if (WebConfigINI.value(WebConfigINI.SectionName.WebReportConfig, WebConfigINI.SettingName.Maintenance).Equals("1"))
                Response.Redirect("Maintenance.aspx");

            try
            {
                // The page is marked no-cache, already expired and no-store, so it is fetched
                // fresh each time. A failure here is only logged and does not stop the login.
                Response.Cache.SetCacheability(HttpCacheability.NoCache);
                Response.Cache.SetExpires(DateTime.Now.AddSeconds(-1));
                Response.Cache.SetNoStore();
            }
            catch (Exception ex)
            {
                Log.writeLog(ex);
            }

            loginby.Visible = false;
            ddlloginby.Visible = false;
            // A null result (no company 1) becomes "", which shows the drop-down. Only the exact
            // value "HO" hides it.
            Object customerType = QueryExecuteObject.ExecuteScalar("select cmp_type from company_master where cmp_id=1");
            if (customerType == null) customerType = "";
            if (!customerType.Equals("HO"))
            {
                loginby.Visible = true;
                ddlloginby.Visible = true;
                // Each designation's dsm_id becomes the value that btnLogin_Click uses to narrow
                // the user lookup.
                ddlloginby.DataSource = QueryExecuteObject.dataTable("exec usp_web_user_designation");
                ddlloginby.DataTextField = "dsm_name";
                ddlloginby.DataValueField = "dsm_id";
                ddlloginby.DataBind();
            }
        }
    }
    protected string getCatpion(int captionId)
    {
        return webcommon.getScreenCaption(captionId);
    }

    protected void btnLogin_Click(object sender, EventArgs e)
    {
        try
        {
            // The ID is parsed as a number and checked by the CRM service with category 1 and
            // login type 17, not against the database user list.
            if (chkLogin.Checked) //if CRM Login Id 
            {
                long customerId = 0; 
                long.TryParse(txtUserID.Text, out customerId);
                CRMDataContract.objCRMLogin loginData = new CRMDataContract.objCRMLogin()
                {
                    CRMCategoryID = 1,
                    LoginTypeId = 17,
                    FromCustomerId = customerId,
                    Password = txtPwd.Text,
                    LoginId = customerId,
                    SystemIP = "",
                    SystemName = ""
                };
                loginData = webcommon.crmLogin(ref loginData);

                if (loginData.Error)
                {
                    this.lblError.Text = loginData.Message;
                }
                else
                {
                    List<string> copySuperAdminMenus = new List<string>();
                    // This refreshes the super admin's menu rows: old super-admin rows are
                    // deleted, then every super-admin-only menu is copied in, and both statements
                    // are sent to BeginCommit together. customerId is a long, so only digits enter
                    // the SQL text.
                    copySuperAdminMenus.Add("delete from web_report_user_menu where wrum_super_admin=1 and wrum_user_id=" + customerId);
                    copySuperAdminMenus.Add("insert into web_report_user_menu (wrum_user_id, wrum_menu_id, wrum_user_designation_id, wrum_super_admin, wrum_createddate) select " + customerId + ", wrm_id, 0, 1, getdate() from web_report_menus where wrm_is_super_admin_only=1");
                    QueryExecuteObject.BeginCommit(copySuperAdminMenus, WebConfigINI.DatabaseConnetion(WebConfigINI.SectionName.WebReportConnection));

                    // Super admins get access company and designation "0", and the master page
                    // builds menus and the user panel from these keys.
                    Session["superadmin"] = "1";
                    Session["userid"] = customerId;
                    Session["accesscompany"] = "0";
                    Session["designationid"] = "0";
                    Response.Redirect("dashboard.aspx");
                }
            }
            else
            {
                int loginby = 0;
                // The drop-down only counts when it is shown. A value of 0 adds no designation
                // filter.
                if (this.ddlloginby.Visible)
                    loginby = Convert.ToInt32(this.ddlloginby.SelectedItem.Value.ToString());
                System.Data.DataTable dtUsers = QueryExecuteObject.dataTable("select * from dbo.ufn_web_report_user()");
                // Doubling single quotes keeps the typed name a literal in the DataTable filter,
                // so O'Neil becomes username='O''Neil'. With loginby 3 the filter also gets "and
                // designationid=3". The first matching row is used.
                System.Data.DataRow[] drUSers = dtUsers.Select("username='" + txtUserID.Text.Replace("'", "''") + "'" + (loginby > 0 ? " and designationid=" + loginby : ""));
                if (drUSers.Length.Equals(0)) { this.lblError.Text = "Invalid User"; return; }
                string sactive = drUSers[0]["active"].ToString();
                // "1" and "0" are mapped to "true" and "false" so Convert.ToBoolean accepts either
                // form. Any other text throws and reaches lblError through the catch.
                sactive = sactive.Equals("1") ? "true" : sactive.Equals("0") ? "false" : sactive;
                bool active = Convert.ToBoolean(sactive);
                string password = drUSers[0]["password"].ToString();
                string code = drUSers[0]["code"].ToString();
                string companys = drUSers[0]["companys"].ToString();
                string designationid = drUSers[0]["designationid"].ToString();

                string encyPass = CryptoGraphy.EncryptText(txtPwd.Text);
                if (!active) { this.lblError.Text = "Login portal deactivated."; return; }
                bool isValidPassword = false;
                // A plain stored password matches the typed text directly. Otherwise the typed
                // text is encrypted and compared with the stored value.
                if (password.Equals(this.txtPwd.Text) && !isEncryptedText(password))
                    isValidPassword = true;
                if (!isValidPassword && password.Equals(encyPass))
                    isValidPassword = true;
                if (!isValidPassword) { this.lblError.Text = "Invalid password"; return; }
                Session["superadmin"] = "0";
                // Normal users store their code as userid, not the typed username, and the master
                // page looks the user up by that code.
                Session["userid"] = code;
                Session["accesscompany"] = companys;
                Session["designationid"] = designationid;
                Response.Redirect("dashboard.aspx");
            }
        }
        catch (Exception ex)
        {
            // Errors such as an unparsable designation value or active flag are logged and their
            // message is shown in lblError.
            Log.writeLog(ex);
            this.lblError.Text = ex.Message;
        }

    }

    // a stored password that is encrypted text is only matched by its plain text
    private static bool isEncryptedText(string text)
    {
        try
        {
            // Text counts as encrypted only if decrypting and then re-encrypting it gives back
            // exactly the same text. A decrypt failure returns false.
            return CryptoGraphy.EncryptText(CryptoGraphy.DecryptText(text)).Equals(text);
        }
        catch (Exception)
        {
            return false;
        }
    }

    protected void btnCancel_Click(object sender, EventArgs e)
    {
        // This clears every session key and resets the form to database-user mode.
        Session.Clear();
        chkLogin.Checked = false;
        txtUserID.Text = "";
        txtPwd.Text = "";
    }

    protected void chkLogin_CheckedChanged(object sender, EventArgs e)
    {
        // This only relabels the user field. The login path is chosen from chkLogin.Checked when
        // the form is submitted.
        if (chkLogin.Checked)
        {
            lblUser.Text = "Calleria CRM ID";
            lblUser.CssClass = "lblUserCss";
        }
        else
        {
            lblUser.Text = "User";
            lblUser.CssClass = "lblUserCss1";
        }
    }
}
