/*
 * Drives the site over HTTP the way a browser would, so tests can sign in and click through pages.
 * Get and Post both go through send, which uses one shared cookie container so a sign-in session
 * lasts across calls, and stores the final URL, headers and body in Url, Headers and Html. Post
 * rebuilds the form from the last Html, so it only works after a Get or Post has loaded a page
 * with a form. Value and Text also read that last page, and all the scraping expects attribute
 * values in double quotes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

/// <summary>
/// A browser against the started site (WEB_PORT): keeps the session cookie, follows redirects and posts the
/// current page's form as a browser does (hidden fields, text boxes, checked boxes, selected options).
/// </summary>
public class Browser
{
    public static readonly string Site = "http://127.0.0.1:" + (Environment.GetEnvironmentVariable("WEB_PORT") ?? "8081") + "/";
    private readonly CookieContainer cookies = new CookieContainer();
    public string Html = "";
    public Uri Url;
    public WebHeaderCollection Headers;

    public string Get(string path)
    {
        // Anything starting with "http" is treated as a full URL and sent unchanged; every other
        // path is appended to Site.
        return send(path.StartsWith("http") ? path : Site + path, null);
    }

    /// <summary>Posts the current form with the given fields changed (null removes one), as a click on the control named by target.</summary>
    public string Post(string target, Dictionary<string, string> fields = null, bool submitButton = true)
    {
        Dictionary<string, string> form = new Dictionary<string, string>();
        // Hidden, text and password inputs are always sent, and an input with no type counts as
        // text. A checkbox is sent only when it has checked="checked", with "on" when it has no
        // value. Submit and other input types are skipped, so a button reaches the server only
        // through target.
        foreach (Match input in Regex.Matches(Html, @"<input [^>]*>"))
        {
            Dictionary<string, string> a = attributes(input.Value);
            string type = a.ContainsKey("type") ? a["type"] : "text";
            if (a.ContainsKey("name") && (type == "hidden" || type == "text" || type == "password" || (type == "checkbox" && a.ContainsKey("checked"))))
                form[a["name"]] = a.ContainsKey("value") ? a["value"] : (type == "checkbox" ? "on" : "");
        }
        // The pattern needs name to be the first attribute of the select. The selected option is
        // found only when selected comes before value. Otherwise the first option is used, and a
        // select with no options is left out of the form.
        foreach (Match select in Regex.Matches(Html, @"<select name=""([^""]*)""[^>]*>(.*?)</select>", RegexOptions.Singleline))
        {
            Match option = Regex.Match(select.Groups[2].Value, @"<option selected=""selected"" value=""([^""]*)""");
            if (!option.Success)
                option = Regex.Match(select.Groups[2].Value, @"<option value=""([^""]*)""");
            if (option.Success)
                form[WebUtility.HtmlDecode(select.Groups[1].Value)] = WebUtility.HtmlDecode(option.Groups[1].Value);
        }
        // When submitButton is true, the control is sent as if a button were clicked. When it is
        // false, __EVENTTARGET is set to the control name, which overwrites the page's hidden
        // field and posts back as a link or auto-postback control would.
        if (submitButton)
            form[target] = "x";
        else
            form["__EVENTTARGET"] = target;
        // The caller's fields are applied last, so they override the scraped values. A null value
        // removes the field, which is how a browser leaves out an unchecked box.
        foreach (KeyValuePair<string, string> f in fields ?? new Dictionary<string, string>())
        {
            if (f.Value == null)
                form.Remove(f.Key);
            else
                form[f.Key] = f.Value;
        }
        // The form posts back to Url, the address of the page last loaded after any redirect. Keys
        // and values are percent-encoded with EscapeDataString.
        return send(Url.ToString(), string.Join("&", form.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value))));
    }

    private static Dictionary<string, string> attributes(string tag)
    {
        // Only name="value" pairs are captured, so a bare attribute with no value is not seen.
        // When a name repeats, the first value wins. Values are HTML-decoded.
        return Regex.Matches(tag, @"([\w:-]+)=""([^""]*)""").Cast<Match>()
            .GroupBy(m => m.Groups[1].Value).ToDictionary(g => g.Key, g => WebUtility.HtmlDecode(g.First().Groups[2].Value));
    }

    private string send(string url, string body)
    {
        HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
        request.CookieContainer = cookies;
        // 120000 ms gives each request two minutes.
        request.Timeout = 120000;
        // A null body leaves the method at its default, GET.
        if (body != null)
        {
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            byte[] data = Encoding.UTF8.GetBytes(body);
            using (Stream s = request.GetRequestStream())
                s.Write(data, 0, data.Length);
        }
        HttpWebResponse response;
        try
        {
            response = (HttpWebResponse)request.GetResponse();
        }
        catch (WebException ex) when (ex.Response != null)
        {
            response = (HttpWebResponse)ex.Response;
        }
        using (response)
        using (StreamReader reader = new StreamReader(response.GetResponseStream()))
        {
            // ResponseUri is the address after any redirects were followed, which the tests check
            // through AbsolutePath.
            Url = response.ResponseUri;
            Headers = response.Headers;
            Html = reader.ReadToEnd();
        }
        return Html;
    }

    /// <summary>The value of the input with the given id.</summary>
    public string Value(string id)
    {
        // The id is placed into the pattern without escaping. When no input matches, the failed
        // match's Value is empty, attributes returns no entries, and the result is "".
        Match input = Regex.Match(Html, @"<input [^>]*id=""" + id + @"""[^>]*>");
        Dictionary<string, string> a = attributes(input.Value);
        return a.ContainsKey("value") ? a["value"] : "";
    }

    /// <summary>The text of the element with the given id.</summary>
    public string Text(string id)
    {
        // The backreference \1 makes the closing tag match the opening tag name. The lazy match
        // stops at the first such closing tag, so a nested element with the same tag name cuts the
        // text short. Returns null when no element matches.
        Match m = Regex.Match(Html, @"<(\w+) [^>]*id=""" + id + @"""[^>]*>(.*?)</\1>", RegexOptions.Singleline);
        return m.Success ? WebUtility.HtmlDecode(m.Groups[2].Value).Trim() : null;
    }
}
