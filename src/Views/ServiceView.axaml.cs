using Avalonia.Controls;
using Avalonia.Interactivity;
using CommunityToolkit.Mvvm.DependencyInjection;
using XboxDownload.ViewModels;
using XboxDownload.Helpers.Utilities;
using XboxDownload.Views.Dialog;

namespace XboxDownload.Views;

public partial class ServiceView : UserControl
{
    public ServiceView() => InitializeComponent();

    private void ShowLocalProxyDialog(object? sender, RoutedEventArgs e) =>
        new LocalProxyDialog(Ioc.Default.GetRequiredService<ServiceViewModel>()).ShowOver(this);

    private void ShowDohServerDialog(object? sender, RoutedEventArgs e) =>
        new DohServerDialog(Ioc.Default.GetRequiredService<ServiceViewModel>()).ShowOver(this);
}
