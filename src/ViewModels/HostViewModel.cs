/*
 * Keeps the list of host-name-to-IP rules in memory and persists it as JSON. The list is loaded at
 * construction and by the reload command, and written only by the save command, so rules added
 * through AddRule stay unsaved until then.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using XboxDownload.Helpers.Utilities;

namespace XboxDownload.ViewModels;

/// <summary>The host rules (host name > IP), kept in a JSON file of the application data folder.</summary>
public partial class HostViewModel : ObservableObject
{
    private const string FileName = "Hosts.json";

    public ObservableCollection<HostMappingEntry> HostMappings { get; } = [];

    public HostViewModel() => LoadHosts();

    /// <summary>Adds a rule; one for the same host name is replaced.</summary>
    public void AddRule(string hostName, string ip, string note = "")
    {
        // Host names match case-insensitively. For example, adding "A.com" when "a.com" exists
        // replaces that entry in place and keeps its position.
        var index = HostMappings.ToList().FindIndex(e => string.Equals(e.HostName, hostName, System.StringComparison.OrdinalIgnoreCase));
        // A new or replacing rule is always enabled, and the earlier note is replaced by the given
        // one, empty by default.
        var entry = new HostMappingEntry { IsEnabled = true, HostName = hostName, Ip = ip, Note = note };
        if (index < 0) HostMappings.Add(entry);
        else HostMappings[index] = entry;
    }

    [RelayCommand]
    private void SaveHosts() => CommonHelper.WriteJson(FileName, HostMappings);

    [RelayCommand]
    private void LoadHosts()
    {
        HostMappings.Clear();
        // When ReadJson returns null, the list stays empty.
        foreach (var entry in CommonHelper.ReadJson<List<HostMappingEntry>>(FileName) ?? []) HostMappings.Add(entry);
    }

    public partial class HostMappingEntry : ObservableObject
    {
        [ObservableProperty] private bool _isEnabled;
        [ObservableProperty] private string _hostName = string.Empty, _ip = string.Empty, _note = string.Empty;
    }
}
