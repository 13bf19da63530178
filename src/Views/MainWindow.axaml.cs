/*
 * Turns a close of the main window on Windows into a hide, and routes desktop shutdown through the
 * view model's async cleanup before the application exits. The shutdown handler sets a flag that
 * blocks re-entry and lets OnClosing perform a real close. Two click handlers open modal dialogs
 * owned by this window.
 */
using System;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Markup.Xaml;
using XboxDownload.ViewModels;
using XboxDownload.Views.Dialog;

namespace XboxDownload.Views;

public partial class MainWindow : Window
{
    /// <summary>
    /// Set once shutdown begins and never reset, so later close requests go through normally.
    /// </summary>
    private bool _isSystemShutdown;

    public MainWindow()
    {
        InitializeComponent();
        if (Avalonia.Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            desktop.ShutdownRequested += async (_, e) =>
            {
                if (_isSystemShutdown) return;
                _isSystemShutdown = true;
                // The first request is cancelled so the awaited cleanup can finish; if a request
                // is raised again, the flag makes the handler return without cancelling.
                e.Cancel = true;
                if (DataContext is MainWindowViewModel vm)
                    await vm.OnShutdownAsync();
                desktop.Shutdown();
            };
        }
    }

    protected override void OnClosing(WindowClosingEventArgs e)
    {
        // On other systems, or once shutdown has started, the window really closes.
        if (!_isSystemShutdown && OperatingSystem.IsWindows())
        {
            e.Cancel = true;
            Hide();
        }
        else
        {
            base.OnClosing(e);
        }
    }

    private async void ShowStartupSettingsDialogAsync(object? sender, RoutedEventArgs e)
    {
        try
        {
            if (TopLevel.GetTopLevel(this) is not Window parentWindow)
                return;
            var dialog = new StartupSettingsDialog();
            await dialog.ShowDialog(parentWindow);
        }
        catch (System.Exception ex)
        {
            // An exception escaping an async void handler could crash the app, so it is written to
            // the console instead.
            System.Console.WriteLine(@$"Error in show dialog: {ex}");
        }
    }

    private async void ShowAboutDialogAsync(object? sender, RoutedEventArgs e)
    {
        try
        {
            if (TopLevel.GetTopLevel(this) is not Window parentWindow)
                return;
            var dialog = new AboutDialog();
            await dialog.ShowDialog(parentWindow);
        }
        catch (System.Exception ex)
        {
            System.Console.WriteLine(@$"Error in show dialog: {ex}");
        }
    }
}
