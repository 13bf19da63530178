using System.Globalization;
using XboxDownload.Helpers.Utilities;

namespace XboxDownload.Models;

/// <summary>
/// The settings file in the application data folder: written at exit, read at start.
/// </summary>
public class AppSettings
{
    public string Language { get; set; } = CultureInfo.CurrentUICulture.Name switch
    {
        "zh-CN" or "zh-SG" or "zh-Hans" => "zh-Hans",
        "zh-TW" or "zh-HK" or "zh-MO" or "zh-Hant" => "zh-Hant",
        _ => "en-US"
    };

    public string Theme { get; set; } = "Default";
    public string DohServer { get; set; } = "Cloudflare";
    public string DohServerProxyIp { get; set; } = string.Empty;

    public static AppSettings Load() => CommonHelper.ReadJson<AppSettings>("Settings.json") ?? new AppSettings();

    public void Save() => CommonHelper.WriteJson("Settings.json", this);
}
