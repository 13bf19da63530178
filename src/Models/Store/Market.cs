/*
 * Describes a store market: a display name that raises change notifications, and a culture code
 * whose text after the last hyphen is exposed as the region.
 */
using System.Text.RegularExpressions;
using CommunityToolkit.Mvvm.ComponentModel;

namespace XboxDownload.Models.Store
{
    public partial class Market : ObservableObject
    {
        [ObservableProperty]
        private string name = string.Empty;
        public string Region
        {
            get
            {
                if (!string.IsNullOrEmpty(Code))
                {
                    // The greedy match strips everything through the last hyphen, so "es-AR"
                    // yields "AR"; a code with no hyphen comes back unchanged.
                    return UpToLastHyphenRegex().Replace(Code, string.Empty);
                }
                else
                {
                    return string.Empty;
                }
            }
        }
        public string Code { get; init; } = string.Empty;


        [GeneratedRegex("^.*-")]
        private static partial Regex UpToLastHyphenRegex();
    }
}
