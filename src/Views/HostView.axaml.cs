using Avalonia.Controls;
using Avalonia.Interactivity;
using CommunityToolkit.Mvvm.DependencyInjection;
using XboxDownload.ViewModels;
using XboxDownload.Helpers.Utilities;
using XboxDownload.Views.Dialog;

namespace XboxDownload.Views;

public partial class HostView : UserControl
{
    public HostView() => InitializeComponent();

    private void ShowImportHostDialog(object? sender, RoutedEventArgs e) =>
        new ImportHostDialog((HostViewModel)DataContext!).ShowOver(this);

    private void ShowResolveDomainDialog(object? sender, RoutedEventArgs e) =>
        new ResolveDomainDialog(Ioc.Default.GetRequiredService<ServiceViewModel>(), (HostViewModel)DataContext!).ShowOver(this);
}
