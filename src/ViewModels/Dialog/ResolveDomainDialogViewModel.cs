/*
 * Resolves a host name through the chosen DoH servers, shows each server's addresses, latency and
 * the location of the first address, and adds a rule for the name to HostViewModel. Rows are built
 * once from ServiceViewModel.DohServers. QueryAsync queries the selected rows in parallel, and
 * each row clears itself first. Picking a row copies its first address into ResolveIp, and Confirm
 * adds the rule only when that text parses as an IP.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Text.Json;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using XboxDownload.Helpers.Network;
using XboxDownload.Helpers.Resources;
using XboxDownload.Models.Services;
using XboxDownload.Views.Dialog;

namespace XboxDownload.ViewModels.Dialog;

public partial class ResolveDomainDialogViewModel(ServiceViewModel serviceViewModel, HostViewModel hostViewModel) : ObservableObject
{
    public Action? CloseDialog { get; init; }
    /// <summary>
    /// Carries "Ip" or "Host" to name the input that should take focus after a rejection.
    /// </summary>
    public event Action<string>? RequestFocus;

    public ObservableCollection<ResolveHostMappingEntry> ResolveHostMappings { get; } =
        new(serviceViewModel.DohServers.Select(server => new ResolveHostMappingEntry(server)));

    [ObservableProperty] private string _hostnameToResolve = string.Empty, _resolveIp = string.Empty;
    [ObservableProperty] private ResolveHostMappingEntry? _selectedItem;
    [ObservableProperty] private bool _preferIPv6;

    [RelayCommand]
    private void Confirm()
    {
        // Only the IP is validated here; the host name is trimmed but not checked again.
        if (!IPAddress.TryParse(ResolveIp, out _))
        {
            RequestFocus?.Invoke("Ip");
            return;
        }
        hostViewModel.AddRule(HostnameToResolve.Trim(), ResolveIp);
        CloseDialog?.Invoke();
    }

    [RelayCommand]
    private void SetIpForHost(ResolveHostMappingEntry entry) => ResolveIp = entry.ResolvedIp.Split(", ")[0];

    /// <summary>Resolves the host name through each selected server, with each first address's place.</summary>
    [RelayCommand]
    public async Task QueryAsync()
    {
        var host = HostnameToResolve.Trim();
        if (Uri.CheckHostName(host) != UriHostNameType.Dns)
        {
            await MessageBox.ShowAsync(ResourceHelper.GetString("Host.ResolveDomain.InvalidHost"));
            RequestFocus?.Invoke("Host");
            return;
        }
        await Task.WhenAll(ResolveHostMappings.Where(row => row.IsSelect).Select(async row =>
        {
            row.ResolvedIp = row.Location = string.Empty;
            row.Delay = null;
            try
            {
                // A row marked UseProxy passes the configured DoH proxy IP; other rows pass null.
                var (addresses, milliseconds) = await DnsHelper.QueryAsync(row.Server, host, PreferIPv6,
                    row.UseProxy ? serviceViewModel.DohServerProxyIp : null);
                (row.ResolvedIp, row.Delay) = (string.Join(", ", addresses), milliseconds);
                // Only the first address is located, so each row makes at most one location
                // request.
                if (addresses.Count > 0) row.Location = await LocateAsync(addresses[0]);
            }
            catch (Exception ex)
            {
                // On failure the error message appears in the address column, with no delay or
                // location.
                row.ResolvedIp = ex.Message;
            }
        }));
    }

    /// <summary>The place of an IP address from the IP-location service.</summary>
    private static async Task<string> LocateAsync(string ip)
    {
        // Any language other than en-US requests Chinese place names.
        var lang = App.Settings.Language == "en-US" ? "en" : "zh-CN";
        try
        {
            var json = JsonDocument.Parse(await HttpClientHelper.GetStringContentAsync($"http://ip-api.com/json/{ip}?lang={lang}") ?? "").RootElement;
            // Joins the non-empty fields in the order country, region, city, ISP; any failure,
            // including an unparsable reply, gives an empty string.
            return string.Join(" ", new[] { "country", "regionName", "city", "isp" }
                .Select(key => json.TryGetProperty(key, out var value) ? value.GetString() : null).Where(v => !string.IsNullOrEmpty(v)));
        }
        catch (Exception)
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// Delegates to the shared DohServerEntry helper, passing the action name from the view.
    /// </summary>
    [RelayCommand]
    private void UpdateSelection(string action) => DohServerEntry.UpdateSelection(ResolveHostMappings, action);
}

public partial class ResolveHostMappingEntry(DohServerOption server) : DohServerEntry(server)
{
    /// <summary>
    /// Result fields, cleared at the start of every query.
    /// </summary>
    [ObservableProperty] private string _resolvedIp = string.Empty, _location = string.Empty;
    [ObservableProperty] private long? _delay;
}
