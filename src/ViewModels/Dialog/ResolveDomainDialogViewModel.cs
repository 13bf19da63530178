using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using XboxDownload.Models.Services;

namespace XboxDownload.ViewModels.Dialog;

public partial class ResolveDomainDialogViewModel(ServiceViewModel serviceViewModel, HostViewModel hostViewModel) : ObservableObject
{
    public Action? CloseDialog { get; init; }
    public event Action<string>? RequestFocus;
    public ObservableCollection<ResolveHostMappingEntry> ResolveHostMappings { get; } = [];

    [ObservableProperty] private string _hostnameToResolve = string.Empty, _resolveIp = string.Empty;
    [ObservableProperty] private ResolveHostMappingEntry? _selectedItem;
    [ObservableProperty] private bool _preferIPv6;

    [RelayCommand] private void Confirm() => RequestFocus?.Invoke("Ip");
    [RelayCommand] private void SetIpForHost(ResolveHostMappingEntry entry) { }
    [RelayCommand] public Task QueryAsync() => Task.CompletedTask;
    [RelayCommand] private void UpdateSelection(string action) { }
}

public partial class ResolveHostMappingEntry(DohServerOption server) : DohServerEntry(server)
{
    [ObservableProperty] private string _resolvedIp = string.Empty, _location = string.Empty;
    [ObservableProperty] private long? _delay;
}
