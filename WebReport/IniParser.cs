/*
 * Reads the whole ini file into nested dictionaries once, in the constructor. Values are then read
 * and changed in memory, and SaveSettings rewrites the entire file from memory. Section and key
 * names match without regard to case. A missing file starts empty, and SaveSettings creates it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

/// <summary>
/// Reads and writes an ini file: [Section] lines and Key=Value lines
/// </summary>
public class IniParser
{
    private string _iniFilePath;
    private Dictionary<string, Dictionary<string, string>> _sections = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);

    public IniParser(string iniPath)
    {
        _iniFilePath = iniPath;
        // Stays null until the first header, so Key=Value lines above any section are dropped.
        Dictionary<string, string> section = null;
        if (!File.Exists(iniPath))
            return;
        foreach (string rawLine in File.ReadAllLines(iniPath))
        {
            string line = rawLine.Trim();
            if (line.StartsWith("[") && line.EndsWith("]"))
            {
                // A header that appears again reopens the existing section instead of replacing
                // it.
                section = getSection(line.Substring(1, line.Length - 2).Trim());
            }
            else if (section != null && line.Contains("=") && !line.StartsWith(";"))
            {
                // Only the first '=' splits, so "a=b=c" stores key a with value "b=c". A repeated
                // key keeps its last value.
                int index = line.IndexOf('=');
                section[line.Substring(0, index).Trim()] = line.Substring(index + 1).Trim();
            }
        }
    }

    private Dictionary<string, string> getSection(string sectionName)
    {
        if (!_sections.ContainsKey(sectionName))
            _sections[sectionName] = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        return _sections[sectionName];
    }

    public string GetSetting(string sectionName, string settingName)
    {
        string value = null;
        if (_sections.ContainsKey(sectionName))
            _sections[sectionName].TryGetValue(settingName, out value);
        return value;
    }

    public void AddSetting(string sectionName, string settingName, string settingValue)
    {
        getSection(sectionName)[settingName] = settingValue ?? "";
    }

    public void SaveSettings()
    {
        StringBuilder sb = new StringBuilder();
        // Comments, blank lines and lines outside sections in the original file are not written
        // back.
        foreach (KeyValuePair<string, Dictionary<string, string>> section in _sections)
        {
            sb.AppendLine("[" + section.Key + "]");
            foreach (KeyValuePair<string, string> setting in section.Value)
                sb.AppendLine(setting.Key + "=" + setting.Value);
            sb.AppendLine();
        }
        File.WriteAllText(_iniFilePath, sb.ToString());
    }
}
