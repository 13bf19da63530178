using System;
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using XboxDownload.Models.LocalProxy;

namespace XboxDownload.ViewModels.Dialog;

public partial class LocalProxyDialogViewModel(ServiceViewModel serviceViewModel) : ObservableObject
{
    public Action? CloseDialog { get; init; }
    public bool IsLinux { get; } = OperatingSystem.IsLinux();
    public ObservableCollection<ProxyModels> ProxyRules { get; } = [];
    public ObservableCollection<DohModels> DohModelsMappings { get; } = [];
    public string CertDomain1Text { get; } = string.Empty;

    [ObservableProperty] private string _rulesText = string.Empty, _rules2Text = string.Empty,
        _certDomain2Text = string.Empty, _doHServers = string.Empty;
    [ObservableProperty] private int _selectionStart, _selectionEnd;

    [RelayCommand] private void ApplyProxyRule(ProxyModels model) { }
    [RelayCommand] private void OpenUrl(string url) { }
    [RelayCommand] private void DownloadRootCertificate() { }
    [RelayCommand] private void SaveRules() { }
    [RelayCommand] private void UpdateThirdPartyRules() { }
    [RelayCommand] private void ClearThirdPartyRules() { }
    [RelayCommand] private void SaveThirdPartyRules() { }
    [RelayCommand] private void SaveCertVerifyRules() { }
}
