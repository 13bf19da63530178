/*
 * Backs the DoH server dialog. It takes the server list and current settings from the service view
 * model and saves the chosen server and proxy IP into the settings. It speed-tests the selected
 * servers by resolving three sites, and keeps per-domain server rows in a JSON file. Row objects
 * tie each server to its test results and proxy choice.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using XboxDownload.Helpers.Network;
using XboxDownload.Helpers.Resources;
using XboxDownload.Helpers.Utilities;
using XboxDownload.Models.Services;
using XboxDownload.Views.Dialog;

namespace XboxDownload.ViewModels.Dialog;

public partial class DohServerDialogViewModel : ObservableObject
{
    private const string HostsFile = "DohHosts.json";
    /// <summary>
    /// The source of the server list, the default server and the current proxy IP.
    /// </summary>
    private readonly ServiceViewModel _serviceViewModel;

    public Action? CloseDialog { get; init; }
    public Action? RequestProxyIpFocus { get; set; }

    public ObservableCollection<DohServerOption> DohServersMappings { get; }
    /// <summary>
    /// One test row per server, all selected at first.
    /// </summary>
    public ObservableCollection<SpeedTestMappingEntry> SpeedTestMappings { get; }
    public ObservableCollection<DohHostMappingEntry> DohHostMappings { get; } = [];

    [ObservableProperty] private DohServerOption? _selectedDohServer;
    [ObservableProperty] private string _dohServerProxyIp;
    [ObservableProperty] private DohHostMappingEntry? _selectedEntry;

    public DohServerDialogViewModel(ServiceViewModel serviceViewModel)
    {
        _serviceViewModel = serviceViewModel;
        DohServersMappings = new(serviceViewModel.DohServers);
        SpeedTestMappings = new(serviceViewModel.DohServers.Select(server => new SpeedTestMappingEntry(server)));
        // Setting the backing fields directly avoids change notifications during construction.
        _selectedDohServer = serviceViewModel.DefaultDohServer;
        _dohServerProxyIp = serviceViewModel.DohServerProxyIp;
        LoadDohHostsFromJson();
    }

    [RelayCommand]
    private async Task SaveSettingsAsync()
    {
        // An empty value is allowed and means no proxy.
        var proxyIp = DohServerProxyIp.Trim();
        if (proxyIp.Length > 0 && !IPAddress.TryParse(proxyIp, out _))
        {
            await MessageBox.ShowAsync(string.Format(ResourceHelper.GetString("Cdn.InvalidIp"), proxyIp));
            RequestProxyIpFocus?.Invoke();
            return;
        }
        // Only the server's name is stored; with no selection the default server's name is used.
        App.Settings.DohServer = (SelectedDohServer ?? _serviceViewModel.DefaultDohServer).Name;
        // The trimmed IP is written back to the field as well, so the view shows what was saved.
        App.Settings.DohServerProxyIp = DohServerProxyIp = proxyIp;
        App.Settings.Save();
    }

    [RelayCommand]
    private void UpdateSelection(string action) => DohServerEntry.UpdateSelection(SpeedTestMappings, action);

    /// <summary>Resolves three sites through every selected server, through the proxy IP where a row uses it.</summary>
    [RelayCommand]
    private Task SpeedTestAsync() => Task.WhenAll(SpeedTestMappings.Where(row => row.IsSelect).Select(async row =>
    {
        // Clears the last results so stale values do not show while the test runs.
        row.Website1 = row.Website2 = row.Website3 = null;
        row.Tip1 = row.Tip2 = row.Tip3 = string.Empty;
        string[] sites = ["www.xbox.com", "www.playstation.com", "www.nintendo.com"];
        for (var i = 0; i < sites.Length; i++)
        {
            // The delay stays null on failure, and the tip then holds the error text.
            double? delay = null;
            string tip;
            try
            {
                // The proxy IP is taken from the text field at test time, not from the saved
                // settings. An empty field queries directly; an invalid one fails with "No
                // response".
                var (addresses, milliseconds) = await DnsHelper.QueryAsync(row.Server, sites[i], false,
                    row.UseProxy ? DohServerProxyIp.Trim() : null);
                (delay, tip) = (milliseconds, string.Join(Environment.NewLine, addresses));
            }
            catch (Exception ex)
            {
                tip = ex.Message;
            }
            // The loop index picks the column: 0 and 1 go to the first two, and 2 falls to
            // default, the third.
            switch (i)
            {
                case 0: (row.Website1, row.Tip1) = (delay, tip); break;
                case 1: (row.Website2, row.Tip2) = (delay, tip); break;
                default: (row.Website3, row.Tip3) = (delay, tip); break;
            }
        }
    }));

    [RelayCommand]
    private void DeleteEntry()
    {
        if (SelectedEntry is not null) DohHostMappings.Remove(SelectedEntry);
    }

    [RelayCommand]
    private void AddDohHost()
    {
        // The new row is enabled, uses the default server, and becomes the selection.
        var entry = new DohHostMappingEntry { IsEnabled = true, DohServer = _serviceViewModel.DefaultDohServer };
        DohHostMappings.Add(entry);
        SelectedEntry = entry;
    }

    [RelayCommand]
    private void ClearAll() => DohHostMappings.Clear();

    /// <summary>
    /// Rows with a blank domain are dropped, domains are trimmed, and a row with no server is saved
    /// with an empty name.
    /// </summary>
    [RelayCommand]
    private void SaveDohHostsToJson() => CommonHelper.WriteJson(HostsFile, DohHostMappings
        .Where(entry => !string.IsNullOrWhiteSpace(entry.Domain))
        .Select(entry => new DohHost(entry.IsEnabled, entry.Domain.Trim(), entry.DohServer?.Name ?? "", entry.Note)));

    [RelayCommand]
    private void LoadDohHostsFromJson()
    {
        // Clearing first means a reload discards unsaved edits.
        DohHostMappings.Clear();
        foreach (var host in CommonHelper.ReadJson<List<DohHost>>(HostsFile) ?? [])
            DohHostMappings.Add(new DohHostMappingEntry
            {
                IsEnabled = host.IsEnabled, Domain = host.Domain, Note = host.Note,
                DohServer = DohServersMappings.FirstOrDefault(s => s.Name == host.DohServer) ?? _serviceViewModel.DefaultDohServer
            });
    }

    /// <summary>A force-encryption row as the JSON file keeps it.</summary>
    public record DohHost(bool IsEnabled, string Domain, string DohServer, string Note);

    public partial class DohHostMappingEntry : ObservableObject
    {
        [ObservableProperty] private bool _isEnabled;
        [ObservableProperty] private string _domain = string.Empty;
        [ObservableProperty] private DohServerOption? _dohServer;
        [ObservableProperty] private string _note = string.Empty;
    }
}

/// <summary>A row for one DoH server, selectable, using the proxy IP where the server sits behind Cloudflare.</summary>
public partial class DohServerEntry(DohServerOption server) : ObservableObject
{
    /// <summary>
    /// IsSelect starts true so every row is tested by default; UseProxy starts false.
    /// </summary>
    [ObservableProperty] private bool _isSelect = true, _useProxy;
    public DohServerOption Server { get; } = server;
    public string Name => Server.Name;
    public string Url => Server.Url;
    /// <summary>
    /// The proxy can be set only for servers behind Cloudflare.
    /// </summary>
    public bool CanEditProxy => Server.IsCloudflare;

    /// <summary>SelectAll and InvertSelection act on IsSelect; EnableAllProxy and ToggleProxy on UseProxy where it can be edited.</summary>
    public static void UpdateSelection(IEnumerable<DohServerEntry> rows, string action)
    {
        // An unknown action changes nothing, and the proxy actions skip rows that cannot use the
        // proxy.
        foreach (var row in rows)
        {
            switch (action)
            {
                case "SelectAll": row.IsSelect = true; break;
                case "InvertSelection": row.IsSelect = !row.IsSelect; break;
                // For example, EnableAllProxy sets UseProxy only on Cloudflare rows.
                case "EnableAllProxy" when row.CanEditProxy: row.UseProxy = true; break;
                case "ToggleProxy" when row.CanEditProxy: row.UseProxy = !row.UseProxy; break;
            }
        }
    }
}

public partial class SpeedTestMappingEntry(DohServerOption server) : DohServerEntry(server)
{
    /// <summary>
    /// A null delay means not tested yet or failed; the matching tip holds the addresses or the
    /// error.
    /// </summary>
    [ObservableProperty] private double? _website1, _website2, _website3;
    [ObservableProperty] private string _tip1 = string.Empty, _tip2 = string.Empty, _tip3 = string.Empty;
}
