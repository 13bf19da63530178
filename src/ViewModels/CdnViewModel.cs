using System;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace XboxDownload.ViewModels;

public partial class CdnViewModel : ObservableObject
{
    public event Action? RequestFocus;

    public string AkamaiHost1 { get; } = string.Empty;

    [ObservableProperty]
    private string _akamaiCdnIp = string.Empty;

    [ObservableProperty]
    private string _akamaiHost2 = string.Empty;

    [RelayCommand]
    private void SaveAkamaiHosts() => RequestFocus?.Invoke();

    [RelayCommand]
    private void LoadAkamaiHosts() { }
}
