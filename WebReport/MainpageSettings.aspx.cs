/*
 * Sends an image from a fixed splash-page folder as a download when a FileName query value is
 * present, and otherwise does nothing on load. The content type comes from the file extension. Any
 * other failure is logged and answered with status 404.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.SessionState;
using System.Data.SqlClient;
using System.Data.Common;
using System.IO;

public partial class MainpageSettings : System.Web.UI.Page,IRequiresSessionState
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (Request.QueryString["FileName"] != null)
        {
            try
            {
                string activeDir = @"F:\Program Files (x86)\VarthagamSoft\WebApp\WRSplashPage\";
                // Path.GetFileName drops any folder part, so only files directly inside activeDir
                // can be served.
                string fileName = Path.GetFileName(Request.QueryString["FileName"]);
                // For example, logo.png gives "image/png".
                string contentType = "image/" + Path.GetExtension(fileName).Replace(".", "");

                FileStream myFile = new FileStream(activeDir + fileName, FileMode.Open, FileAccess.Read);
                BinaryReader br = new BinaryReader(myFile);
                byte[] myData = br.ReadBytes((int)myFile.Length);
                br.Close();
                myFile.Close();

                Response.Buffer = true;
                Response.Charset = "";
                Response.Cache.SetCacheability(HttpCacheability.NoCache);
                Response.ContentType = contentType;
                Response.AddHeader("content-disposition", "attachment;filename=" + fileName);
                Response.BinaryWrite(myData);
                Response.Flush();
                // Response.End stops the page by throwing ThreadAbortException. The empty catch
                // below lets that pass without logging it or setting 404.
                Response.End();
            }
            catch (System.Threading.ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                Log.writeLog(ex);
                Response.StatusCode = 404;
            }
        }
    }
}
