/*
 * Root view model that exposes the tab view models and handles language and theme switches, exit,
 * update checks, and root certificate install and removal. A language change also reloads the
 * Store markets. OnShutdownAsync saves the app settings synchronously and returns a completed
 * task.
 */
using System;
using System.Text.Json;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using XboxDownload.Helpers.Network;
using XboxDownload.Helpers.Resources;
using XboxDownload.Helpers.Utilities;
using XboxDownload.Views.Dialog;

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

    /// <summary>
    /// Index of the selected main tab; StorageViewModel sets it to 5 to show the Store tab.
    /// </summary>
    [ObservableProperty]
    private int _selectedTabIndex;

    [RelayCommand]
    private void SwitchLanguage(string language)
    {
        ResourceHelper.SwitchLanguage(language);
        // The Store markets are reloaded right after the language changes.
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

    public const string Project = "https://github.com/dortalio/XboxDownload";

    /// <summary>Compares the latest release on GitHub with this version, and offers its page when newer.</summary>
    [RelayCommand]
    private static async Task CheckUpdateAsync()
    {
        // A failed request gives null, which parses as "" and throws, leaving latest null.
        var json = await HttpClientHelper.GetStringContentAsync("https://api.github.com/repos/dortalio/XboxDownload/releases/latest");
        Version? latest = null;
        string? page = null;
        try
        {
            using var document = JsonDocument.Parse(json ?? "");
            // A tag such as "v2.1.0" loses its leading v and parses as 2.1.0; a tag that
            // Version.Parse rejects ends up in the catch.
            latest = Version.Parse(document.RootElement.GetProperty("tag_name").GetString()!.TrimStart('v'));
            page = document.RootElement.GetProperty("html_url").GetString();
        }
        catch (Exception)
        {
            // Handled below: no version read.
        }
        // Versions compare component by component; for example, 2.1.0 is newer than 2.0.5.0.
        // current.ToString(3) shows three parts.
        var current = typeof(App).Assembly.GetName().Version!;
        // The failure message covers a failed request, an unparsable tag and a missing page URL.
        if (latest is null || page is null)
            await MessageBox.ShowAsync(ResourceHelper.GetString("Update.Failed"));
        else if (latest <= current)
            await MessageBox.ShowAsync(string.Format(ResourceHelper.GetString("Update.Latest"), current.ToString(3)));
        else if (await MessageBox.ShowAsync(string.Format(ResourceHelper.GetString("Update.NewVersion"), latest), true))
            CommonHelper.OpenUrl(page);
    }

    [RelayCommand]
    private static void AppDownload(string url) => CommonHelper.OpenUrl(url);

    [RelayCommand]
    private static Task InstallRootCertificateAsync() => SetRootCertificateAsync(true);

    [RelayCommand]
    private static Task UninstallRootCertificateAsync() => SetRootCertificateAsync(false);

    private static async Task SetRootCertificateAsync(bool install)
    {
        // A null error means success; otherwise the error text fills the failure message.
        var error = await CertificateHelper.SetTrustedAsync(install);
        var key = install ? "RootCertificate.Installed" : "RootCertificate.Uninstalled";
        await MessageBox.ShowAsync(error is null
            ? ResourceHelper.GetString(key)
            : string.Format(ResourceHelper.GetString("RootCertificate.Failed"), error));
    }
}
