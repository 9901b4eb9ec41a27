/*
 * Gates editing of the report database settings behind a CRM login, then lets the user check and
 * save them. A successful login reads the WRConnection section of WebConfig.ini into the form,
 * decrypting the SQL user ID and password, and swaps the step2 panel for step3. Saving requires a
 * server, database, user ID and password. It opens and closes a test connection from the typed
 * values, writes them back with the credentials encrypted, then opens a connection from the saved
 * configuration before redirecting to Login.aspx.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.SessionState;
using System.Data.SqlClient;
using System.Data.Common;

public partial class ConfigDBSettings : System.Web.UI.Page,IRequiresSessionState
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // This runs only on first load, so the panel visibility set by the button handlers
        // survives postbacks.
        if (!IsPostBack)
        {
            lblError.Text = "";
            step2.Visible = true;
            step3.Visible = false;
        }
    }
    protected void btnCancel_Click(object sender, EventArgs e)
    {
        // This goes back to the login step but does not clear the connection fields loaded
        // earlier.
        step2.Visible = true;
        step3.Visible = false;
        lblmessage.Visible = true;
    }
    protected void btnLogin_Click(object sender, EventArgs e)
    {
        long customerId = 0;
        // A non-numeric ID leaves customerId at 0, and that 0 is still sent as both FromCustomerId
        // and LoginId.
        long.TryParse(txtUserID.Text, out customerId);
        CRMDataContract.objCRMLogin loginData = new CRMDataContract.objCRMLogin()
        {
            CRMCategoryID = 4,
            LoginTypeId = 26,
            FromCustomerId = customerId,
            Password = txtPwd.Text,
            LoginId = customerId,
            SystemIP = "",
            SystemName = ""
        };
        // The returned object replaces loginData, and its Error flag decides whether the settings
        // step opens.
        loginData = webcommon.crmLogin(ref loginData);

        if (loginData.Error)
        {
            lblError.Text = "Enter a Valid Username and Password";
        }
        else
        {
            IniParser parser = null;
            // A missing or unreadable ini file leaves parser null. The fields then stay empty, but
            // the settings step still opens so values can be entered from scratch.
            try
            {
                parser = new IniParser(WebConfigINI.path + System.IO.Path.DirectorySeparatorChar + "WebConfig.ini");
            }
            catch { }

            if (parser != null)
            {
                // Each key is read in its own try block, so a missing or undecryptable value
                // leaves only that one field unfilled.
                try { txtServerIP.Text = parser.GetSetting("WRConnection", "Server"); }
                catch { }
                try { txtInstanceName.Text = parser.GetSetting("WRConnection", "Instance"); }
                catch { }
                try { txtPort.Text = parser.GetSetting("WRConnection", "Port"); }
                catch { }
                try { txtDatabaseName.Text = parser.GetSetting("WRConnection", "Database"); }
                catch { }
                try { txtSQLUserId.Text = CryptoGraphy.DecryptText(parser.GetSetting("WRConnection", "UserId")); }
                catch { }
                try { txtSQLPassword.Text = CryptoGraphy.DecryptText(parser.GetSetting("WRConnection", "Password")); }
                catch { }
            }
            step2.Visible = false;
            step3.Visible = true;
        }

        lblmessage.Visible = false;
    }
    protected void btnLoginWO_Click(object sender, EventArgs e)
    {
        try
        {
            // Each empty required field throws, and the catch below shows the message as a browser
            // alert. Instance and port may be left blank.
            if (txtServerIP.Text.Trim().Equals(""))
                throw new Exception("Server IP is empty.");
            if (txtDatabaseName.Text.Trim().Equals(""))
                throw new Exception("Database Name is empty.");
            if (txtSQLUserId.Text.Trim().Equals(""))
                throw new Exception("User ID is empty.");
            if (txtSQLPassword.Text.Trim().Equals(""))
                throw new Exception("Password is empty.");

            string connectionString = WebConfigINI.DatabaseConnetion(txtServerIP.Text, txtInstanceName.Text, 
              txtPort.Text, txtDatabaseName.Text, txtSQLUserId.Text, txtSQLPassword.Text, 0);
            // Opening and then closing the connection proves the typed values connect. The ini
            // file is only written if this succeeds.
            SqlConnection cn = SQLConnection.open(connectionString);
            SQLConnection.close(cn);

            IniParser parser = new IniParser(WebConfigINI.path + System.IO.Path.DirectorySeparatorChar + "WebConfig.ini");
            parser.AddSetting("WRConnection", "Server", txtServerIP.Text);
            parser.AddSetting("WRConnection", "Instance", txtInstanceName.Text);
            parser.AddSetting("WRConnection", "Port", txtPort.Text);
            parser.AddSetting("WRConnection", "Database", txtDatabaseName.Text);
            parser.AddSetting("WRConnection", "UserId", CryptoGraphy.EncryptText(txtSQLUserId.Text));
            parser.AddSetting("WRConnection", "Password", CryptoGraphy.EncryptText(txtSQLPassword.Text));
            // Nothing reaches the file until this call, after all six keys have been set.
            parser.SaveSettings();

            // The connection is rebuilt from the stored configuration, so what was saved is
            // checked, not only what was typed.
            connectionString = WebConfigINI.DatabaseConnetion(WebConfigINI.SectionName.WebReportConnection);
            cn = SQLConnection.open(connectionString);
            SQLConnection.close(cn);

            Response.Redirect("Login.aspx");
            Response.Close();
        }
        catch (Exception ex)
        {
            // JavaScriptStringEncode stops quotes or line breaks in the exception text from
            // breaking the alert string.
            ScriptManager.RegisterClientScriptBlock(this, this.GetType(), "alertMessage", "alert('" + HttpUtility.JavaScriptStringEncode(ex.Message) + "')", true);
        }
    }
}
