// Stand-in for the vendor's CRM sign-in service (a plain sign-in service, not the vendor's):
// HTTP on 127.0.0.1; POST <prefix>/GetCRMLogin with objCRMLogin JSON answers objCRMLogin JSON, with no error
// when LoginId and Password match an account given at its start, else Error with a message.
// Start: dotnet run --project stubs/CrmService -- <port> <loginId>:<password> [...]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;

public static class CrmService
{
    public static int Main(string[] args)
    {
        if (args.Length < 1)
        {
            Console.Error.WriteLine("usage: CrmService <port> <loginId>:<password> [...]");
            return 2;
        }
        Dictionary<string, string> accounts = args.Skip(1).Select(a => a.Split(new[] { ':' }, 2)).ToDictionary(a => a[0], a => a.Length > 1 ? a[1] : "");
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + args[0] + "/");
        listener.Start();
        Console.WriteLine("CRM sign-in stand-in listening on http://127.0.0.1:" + args[0] + "/crm");
        while (true)
        {
            HttpListenerContext context = listener.GetContext();
            HttpListenerResponse response = context.Response;
            try
            {
                if (context.Request.HttpMethod != "POST" || !context.Request.Url.AbsolutePath.EndsWith("/GetCRMLogin"))
                {
                    response.StatusCode = 404;
                    continue;
                }
                JsonObject login = JsonNode.Parse(new StreamReader(context.Request.InputStream).ReadToEnd()).AsObject();
                string loginId = login["LoginId"]?.ToString() ?? "", password = login["Password"]?.ToString() ?? "";
                bool valid = accounts.ContainsKey(loginId) && accounts[loginId] == password;
                login["Error"] = !valid;
                login["Message"] = valid ? "" : "Invalid CRM login id or password.";
                byte[] body = Encoding.UTF8.GetBytes(login.ToJsonString());
                response.ContentType = "application/json";
                response.OutputStream.Write(body, 0, body.Length);
            }
            catch (Exception ex)
            {
                response.StatusCode = 400;
                Console.Error.WriteLine(ex.Message);
            }
            finally
            {
                response.Close();
            }
        }
    }
}
