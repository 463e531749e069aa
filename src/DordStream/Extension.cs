/*
 * Provides a string truncation helper and a regex-based extractor that pulls attribute URLs out of
 * HTML text.
 */
using System.Text.RegularExpressions;

namespace DordStream.Extension
{
    public static class StringExtension
    {
        public static string StringLength(this string value, int length)
        {
            // Keeps the first length characters. For example, "abcdef" with length 4 gives "abcd",
            // and a shorter string comes back unchanged.
            return value.Length > length ? value.Substring(0, length) : value;
        }
    }
}

namespace DordStream
{
    public class HtmlDocument
    {
        private string _Html;
        private bool _IncludeLinks;

        public static HtmlDocument CreateFromHtmlContent(string html, bool includeLinks)
        {
            return new HtmlDocument { _Html = html, _IncludeLinks = includeLinks };
        }

        public IEnumerable<string> GetAllUrls()
        {
            var attributes = _IncludeLinks ? "src|href" : "src";
            // Matches src, or src and href when links are included, case-insensitively. The
            // attribute name must be followed by = and a single- or double-quoted value. Group 1
            // is the text between the quotes, so href='/a.png' yields /a.png.
            return Regex.Matches(_Html, $@"\b(?:{attributes})\s*=\s*[""']([^""']*)[""']", RegexOptions.IgnoreCase)
                .Select(x => x.Groups[1].Value).ToList();
        }
    }
}
