using System.Text.RegularExpressions;

namespace Privalix.TcDriveCommon.Helper
{
    /// <summary>
    /// Turns descriptions written with LaTeX markup into plain text.
    /// </summary>
    public static class LaTeXParser
    {
        private static readonly Regex markup = new Regex(@"\\\\|\\([%$&_#{}])|\\[a-zA-Z]+\s*|[{}$~]");

        /// <summary>
        /// Line breaks (\\) become new lines, escaped characters (\%) stay, commands (\textbf) keep
        /// only their argument, math dollars and braces are dropped and ~ becomes a space. Example:
        /// "\textbf{Peak} current 50\%" gives "Peak current 50%".
        /// </summary>
        public static string parseDescriptionToSimpleString(string description)
        {
            if (string.IsNullOrEmpty(description))
                return description;
            return markup.Replace(description, m => m.Value == "\\\\" ? "\n" : m.Groups[1].Success ? m.Groups[1].Value : m.Value == "~" ? " " : "");
        }
    }
}
