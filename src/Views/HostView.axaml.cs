using System;
using Avalonia.Controls;
using Avalonia.Interactivity;
using CommunityToolkit.Mvvm.DependencyInjection;
using XboxDownload.ViewModels;
using XboxDownload.Views.Dialog;

namespace XboxDownload.Views;

public partial class HostView : UserControl
{
    public HostView() => InitializeComponent();

    private void ShowImportHostDialogAsync(object? sender, RoutedEventArgs e) =>
        ShowDialog(new ImportHostDialog((HostViewModel)DataContext!));

    private void ShowResolveDomainDialogAsync(object? sender, RoutedEventArgs e) =>
        ShowDialog(new ResolveDomainDialog(Ioc.Default.GetRequiredService<ServiceViewModel>(), (HostViewModel)DataContext!));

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
