/*
 * Appends one line per exception, the timestamp plus the exception's ToString, to WebReport.log in
 * a Log folder under WebConfigINI.path.
 */
using System;
using System.IO;

/// <summary>
/// Appends exceptions to Log/WebReport.log beside WebConfig.ini
/// </summary>
public static class Log
{
    public static void writeLog(Exception ex)
    {
        // Any failure while logging, such as a locked file, is swallowed so the caller never sees
        // it.
        try
        {
            string folder = Path.Combine(WebConfigINI.path, "Log");
            Directory.CreateDirectory(folder);
            File.AppendAllText(Path.Combine(folder, "WebReport.log"), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + ex + Environment.NewLine);
        }
        catch
        {
        }
    }
}
