using System;
using Avalonia.Controls;
using Avalonia.Interactivity;
using CommunityToolkit.Mvvm.DependencyInjection;
using XboxDownload.ViewModels;
using XboxDownload.Views.Dialog;

namespace XboxDownload.Views;

public partial class ServiceView : UserControl
{
    public ServiceView() => InitializeComponent();

    private void ShowLocalProxyDialogAsync(object? sender, RoutedEventArgs e) =>
        ShowDialog(new LocalProxyDialog(Ioc.Default.GetRequiredService<ServiceViewModel>()));

    private void ShowDohServerDialogAsync(object? sender, RoutedEventArgs e) =>
        ShowDialog(new DohServerDialog(Ioc.Default.GetRequiredService<ServiceViewModel>()));

    private async void ShowDialog(Window dialog)
    {
        try
        {
            if (TopLevel.GetTopLevel(this) is Window window)
                await dialog.ShowDialog(window);
        }
        catch (Exception ex)
        {
            Console.WriteLine($"Error in show dialog: {ex}");
        }
    }
}
