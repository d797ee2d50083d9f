namespace ObteTia.Helpers
{
    /// <summary>
    /// String helpers used by the registry service and the models
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// Drops one pair of surrounding double quotes, e.g. "C:\b\x.exe" gives C:\b\x.exe
        /// </summary>
        public static string StripQuotes(this string value)
        {
            if (value != null && value.Length >= 2 && value.StartsWith("\"") && value.EndsWith("\""))
            {
                return value.Substring(1, value.Length - 2);
            }
            return value;
        }

        /// <summary>
        /// The short form of an envelope id shown before its date: its first six characters
        /// </summary>
        public static string ToTrunatedGuid(this string value)
        {
            return value != null && value.Length > 6 ? value.Substring(0, 6) : value;
        }
    }
}
