using System;
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using XboxDownload.Models.Services;

namespace XboxDownload.ViewModels.Dialog;

public partial class DohServerDialogViewModel(ServiceViewModel serviceViewModel) : ObservableObject
{
    public Action? CloseDialog { get; init; }
    public Action? RequestProxyIpFocus { get; set; }

    public ObservableCollection<DohServerOption> DohServersMappings { get; } = [];
    public ObservableCollection<SpeedTestMappingEntry> SpeedTestMappings { get; } = [];
    public ObservableCollection<DohHostMappingEntry> DohHostMappings { get; } = [];

    [ObservableProperty] private DohServerOption? _selectedDohServer;
    [ObservableProperty] private string _dohServerProxyIp = string.Empty;
    [ObservableProperty] private DohHostMappingEntry? _selectedEntry;

    [RelayCommand] private void SaveSettings() { }
    [RelayCommand] private void UpdateSelection(string action) { }
    [RelayCommand] private void SpeedTest() { }
    [RelayCommand] private void DeleteEntry() { }
    [RelayCommand] private void AddDohHost() { }
    [RelayCommand] private void ClearAll() { }
    [RelayCommand] private void SaveDohHostsToJson() { }
    [RelayCommand] private void LoadDohHostsFromJson() { }

    public partial class DohHostMappingEntry : ObservableObject
    {
        [ObservableProperty] private bool _isEnabled;
        [ObservableProperty] private string _domain = string.Empty;
        [ObservableProperty] private DohServerOption? _dohServer;
        [ObservableProperty] private string _note = string.Empty;
    }
}

public partial class SpeedTestMappingEntry : ObservableObject
{
    [ObservableProperty] private bool _isSelect = true, _useProxy;
    [ObservableProperty] private double? _website1, _website2, _website3;
    [ObservableProperty] private string _tip1 = string.Empty, _tip2 = string.Empty, _tip3 = string.Empty;
    public string Name { get; init; } = string.Empty;
    public string Url { get; init; } = string.Empty;
    public bool CanEditProxy { get; init; }
}
