/*
 * Code-behind for a window whose view model is built from a service view model and given a
 * callback to close the window; a button handler opens a DoH server dialog modally over it.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using CommunityToolkit.Mvvm.DependencyInjection;
using System;
using XboxDownload.ViewModels;
using XboxDownload.ViewModels.Dialog;

namespace XboxDownload.Views.Dialog;

public partial class LocalProxyDialog : Window
{
    public LocalProxyDialog() => InitializeComponent();

    public LocalProxyDialog(ServiceViewModel serviceVm)
    {
        InitializeComponent();
        // CloseDialog lets the view model close this window without referencing it.
        var vm = new LocalProxyDialogViewModel(serviceVm)
        {
            CloseDialog = () => Close()
        };
        DataContext = vm;
    }

    private async void ShowDohSettingsDialogAsync(object? sender, RoutedEventArgs e)
    {
        try
        {
            // Returns silently unless the top level is a Window to own the modal dialog.
            if (TopLevel.GetTopLevel(this) is not Window parent)
                return;
            var dialog = new DohServerDialog(Ioc.Default.GetRequiredService<ServiceViewModel>());
            await dialog.ShowDialog(parent);
        }
        catch (Exception ex)
        {
            // Errors are only written to the console and never shown to the user.
            Console.WriteLine($"Error in show dialog: {ex}");
        }
    }
}
