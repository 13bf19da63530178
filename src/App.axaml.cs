/*
 * Starts the Avalonia application. At framework start it loads the saved settings, applies their
 * language and theme, and registers each view model once in the toolkit's service locator. On the
 * desktop it then opens the main window, bound to the main view model.
 */
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Markup.Xaml;
using CommunityToolkit.Mvvm.DependencyInjection;
using Microsoft.Extensions.DependencyInjection;
using XboxDownload.Helpers.Resources;
using XboxDownload.Models;
using XboxDownload.ViewModels;
using XboxDownload.Views;

namespace XboxDownload;

public class App : Application
{
    public static AppSettings Settings { get; private set; } = new();

    public override void Initialize() => AvaloniaXamlLoader.Load(this);

    public override void OnFrameworkInitializationCompleted()
    {
        // The language comes first: view models read their texts when they are made.
        Settings = AppSettings.Load();
        ResourceHelper.SwitchLanguage(Settings.Language);
        ResourceHelper.SwitchTheme(Settings.Theme);

        // Each view model is created once, on its first request, and then shared, so every view
        // sees the same state.
        Ioc.Default.ConfigureServices(new ServiceCollection()
            .AddSingleton<MainWindowViewModel>()
            .AddSingleton<ServiceViewModel>()
            .AddSingleton<SpeedTestViewModel>()
            .AddSingleton<HostViewModel>()
            .AddSingleton<CdnViewModel>()
            .AddSingleton<StorageViewModel>()
            .AddSingleton<StoreViewModel>()
            .AddSingleton<ToolsViewModel>()
            .BuildServiceProvider());

        // Only the classic desktop lifetime gets a main window; other lifetimes start with none.
        if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
            desktop.MainWindow = new MainWindow { DataContext = Ioc.Default.GetRequiredService<MainWindowViewModel>() };

        base.OnFrameworkInitializationCompleted();
    }
}
