/*
 * Holds the fixed list of DoH servers offered by the dialogs and reads the default server and the
 * proxy IP from the app settings.
 */
using System.Collections.Generic;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using XboxDownload.Models.Services;

namespace XboxDownload.ViewModels;

/// <summary>What the Services tab's dialogs share: the DoH server catalog and the Secure DNS settings.</summary>
public partial class ServiceViewModel : ObservableObject
{
    public List<DohServerOption> DohServers { get; } =
    [
        new() { Name = "Cloudflare", Url = "https://cloudflare-dns.com/dns-query", IsCloudflare = true },
        new() { Name = "Cloudflare Security", Url = "https://security.cloudflare-dns.com/dns-query", IsCloudflare = true },
        new() { Name = "Google", Url = "https://dns.google/dns-query" },
        new() { Name = "Quad9", Url = "https://dns.quad9.net/dns-query" },
        new() { Name = "AliDNS", Url = "https://dns.alidns.com/dns-query" },
        new() { Name = "DNSPod", Url = "https://doh.pub/dns-query" }
    ];

    /// <summary>
    /// Looked up by name on each read; an unknown saved name falls back to the first server,
    /// Cloudflare.
    /// </summary>
    public DohServerOption DefaultDohServer => DohServers.FirstOrDefault(s => s.Name == App.Settings.DohServer) ?? DohServers[0];

    /// <summary>
    /// Read from the settings on each access, so a change applies to the next query.
    /// </summary>
    public string DohServerProxyIp => App.Settings.DohServerProxyIp;
}
