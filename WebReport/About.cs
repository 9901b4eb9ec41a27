public static class About
{
    public static string Version
    {
        get { return typeof(About).Assembly.GetName().Version.ToString(); }
    }
}
