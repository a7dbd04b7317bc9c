/*
 * Searches items by their decrypted text, matching the trimmed query as a substring while ignoring
 * case and accents.
 */
using System.Globalization;
using OtterClip.Core.Models;

namespace OtterClip.Core.Capture
{
    public static class ClipFilter
    {
        private static readonly CompareInfo Compare = CultureInfo.InvariantCulture.CompareInfo;
        private const CompareOptions Options = CompareOptions.IgnoreCase | CompareOptions.IgnoreNonSpace;

        public static IReadOnlyList<ClipItem> Filter(IEnumerable<ClipItem> items, string query)
        {
            var q = query.Trim();
            // A blank or all-whitespace query returns every item.
            if (q.Length == 0) return items.ToList();

            // IgnoreNonSpace lets "cafe" match "Café".
            return items.Where(i => Compare.IndexOf(i.Text, q, Options) >= 0).ToList();
        }
    }
}
