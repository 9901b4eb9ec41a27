/*
 * Shows a maintenance notice, taking the title and content from the query string when given and
 * HTML-encoding them. When both are blank it reads them from the config section instead and fills
 * the company contact labels from company_master row 1. Any error is only logged, and the labels
 * keep whatever they held.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.SessionState;
using System.Data.SqlClient;
using System.Data.Common;
using System.Data;

public partial class Maintenance : System.Web.UI.Page,IRequiresSessionState
{
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            string MaintenanceTitle = "";
            if (Request.QueryString["MaintenanceTitle"] != null)
            {
                // Encoding turns markup in the URL value, such as <b>, into literal text on the
                // label.
                MaintenanceTitle = HttpUtility.HtmlEncode(Request.QueryString["MaintenanceTitle"]);
            }
            string MaintenanceContent = "";
            if (Request.QueryString["MaintenanceContent"] != null)
            {
                MaintenanceContent = HttpUtility.HtmlEncode(Request.QueryString["MaintenanceContent"]);
            }

            // Both must be blank for the fallback. If only one is given, the query-string pair is
            // kept even though the other part is empty.
            if (MaintenanceTitle.Trim().Equals("") && MaintenanceContent.Trim().Equals(""))
            {
                MaintenanceTitle = WebConfigINI.value(WebConfigINI.SectionName.WebReportConfig, WebConfigINI.SettingName.MaintenanceTitle);
                MaintenanceContent = WebConfigINI.value(WebConfigINI.SectionName.WebReportConfig, WebConfigINI.SettingName.MaintenanceContent);
                lblCmpyName.Text = "";
                lblStreet.Text = "";
                lblPincode.Text = "";
                labPhonenumber.Text = "";

                DataTable dtCompany = QueryExecuteObject.dataTable("select * from company_master where cmp_id=1");
                // The labels are cleared first, so if no row is found they stay empty. With
                // several rows, the last row's values would be shown.
                foreach (DataRow dr in dtCompany.Rows)
                {
                    lblCmpyName.Text = dr["cmp_name"].ToString();
                    lblStreet.Text = dr["cmp_street"].ToString();
                    lblPincode.Text = dr["cmp_place"].ToString() + " , " + dr["cmp_city"].ToString() + " , " + dr["cmp_pincode"].ToString();
                    labPhonenumber.Text = "Ph:" + dr["cmp_mobileno"].ToString() + " , " + dr["cmp_OfficePhone1"].ToString();
                }
            }

            lblHeading.Text = MaintenanceTitle;
            lblContent.Text = MaintenanceContent;
        }
        catch (Exception ex)
        {
            Log.writeLog(ex);
        }
    }
}
