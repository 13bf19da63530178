/*
 * Edits the Akamai CDN IPs and extra host names. The view model loads them from a JSON file at
 * construction and checks every IP and host name before saving. After a save both fields are
 * rewritten in their normalized form.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using XboxDownload.Helpers.Resources;
using XboxDownload.Helpers.Utilities;
using XboxDownload.Views.Dialog;

namespace XboxDownload.ViewModels;

public partial class CdnViewModel : ObservableObject
{
    /// <summary>
    /// Stores two string arrays: the IPs first, the hosts second.
    /// </summary>
    private const string FileName = "Akamai.json";

    /// <summary>
    /// Raised after an invalid IP, so the view can focus the IP field.
    /// </summary>
    public event Action? RequestFocus;

    /// <summary>The console download domains that the program serves through Akamai.</summary>
    public string AkamaiHost1 { get; } = string.Join(Environment.NewLine,
        "xvcf1.xboxlive.com", "xvcf2.xboxlive.com", "assets1.xboxlive.com", "assets2.xboxlive.com",
        "d1.xboxlive.com", "d2.xboxlive.com", "dlassets.xboxlive.com", "dlassets2.xboxlive.com",
        "gst.prod.dl.playstation.net", "gs2.ww.prod.dl.playstation.net", "zeus.dl.playstation.net",
        "ares.dl.playstation.net", "atum.hac.lp1.d4c.nintendo.net", "ctest-dl-lp1.cdn.nintendo.net");

    [ObservableProperty]
    private string _akamaiCdnIp = string.Empty;

    [ObservableProperty]
    private string _akamaiHost2 = string.Empty;

    public CdnViewModel() => LoadAkamaiHosts();

    [RelayCommand]
    private async Task SaveAkamaiHostsAsync()
    {
        var ips = AkamaiCdnIp.Split([',', ' ', '\t', '\r', '\n'], StringSplitOptions.RemoveEmptyEntries);
        // The first invalid IP stops the save with nothing written.
        var badIp = ips.FirstOrDefault(ip => !IPAddress.TryParse(ip, out _));
        if (badIp is not null)
        {
            await MessageBox.ShowAsync(string.Format(ResourceHelper.GetString("Cdn.InvalidIp"), badIp));
            RequestFocus?.Invoke();
            return;
        }
        // Splitting on '\n' and trimming also drops '\r' from Windows line ends.
        var hosts = AkamaiHost2.Split('\n').Select(host => host.Trim()).Where(host => host.Length > 0).ToArray();
        // Only DNS names pass; an IP address or an empty label makes the line invalid.
        var badHost = hosts.FirstOrDefault(host => Uri.CheckHostName(host) != UriHostNameType.Dns);
        if (badHost is not null)
        {
            await MessageBox.ShowAsync(string.Format(ResourceHelper.GetString("Cdn.InvalidDomain"), badHost));
            return;
        }
        // The jagged array matches the string[][] that the load reads back.
        CommonHelper.WriteJson(FileName, new[] { ips, hosts });
        AkamaiCdnIp = string.Join(", ", ips);
        AkamaiHost2 = string.Join(Environment.NewLine, hosts);
    }

    [RelayCommand]
    private void LoadAkamaiHosts()
    {
        // A missing or unreadable file gives two empty lists.
        var saved = CommonHelper.ReadJson<string[][]>(FileName) ?? [[], []];
        AkamaiCdnIp = string.Join(", ", saved[0]);
        AkamaiHost2 = string.Join(Environment.NewLine, saved[1]);
    }
}
