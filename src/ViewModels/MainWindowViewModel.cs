using System;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using XboxDownload.Helpers.Resources;

namespace XboxDownload.ViewModels;

public partial class MainWindowViewModel(
    ServiceViewModel serviceViewModel,
    SpeedTestViewModel speedTestViewModel,
    HostViewModel hostViewModel,
    CdnViewModel cdnViewModel,
    StorageViewModel storageViewModel,
    StoreViewModel storeViewModel,
    ToolsViewModel toolsViewModel) : ObservableObject
{
    public ServiceViewModel ServiceViewModel { get; } = serviceViewModel;
    public SpeedTestViewModel SpeedTestViewModel { get; } = speedTestViewModel;
    public HostViewModel HostViewModel { get; } = hostViewModel;
    public CdnViewModel CdnViewModel { get; } = cdnViewModel;
    public StorageViewModel StorageViewModel { get; } = storageViewModel;
    public StoreViewModel StoreViewModel { get; } = storeViewModel;
    public ToolsViewModel ToolsViewModel { get; } = toolsViewModel;

    public bool IsWindows { get; } = OperatingSystem.IsWindows();

    [ObservableProperty]
    private int _selectedTabIndex;

    [RelayCommand]
    private void SwitchLanguage(string language)
    {
        ResourceHelper.SwitchLanguage(language);
        StoreViewModel.LoadMarkets();
    }

    [RelayCommand]
    private static void SwitchTheme(string theme) => ResourceHelper.SwitchTheme(theme);

    /// <summary>Asks the lifetime to shut down, which runs MainWindow's ShutdownRequested handler.</summary>
    [RelayCommand]
    private static void Exit() =>
        (Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)?.TryShutdown();

    public Task OnShutdownAsync()
    {
        App.Settings.Save();
        return Task.CompletedTask;
    }

    [RelayCommand]
    private Task CheckUpdateAsync() => Task.CompletedTask;

    [RelayCommand]
    private static void AppDownload(string url) { }

    [RelayCommand]
    private Task InstallRootCertificateAsync() => Task.CompletedTask;

    [RelayCommand]
    private Task UninstallRootCertificateAsync() => Task.CompletedTask;
}
