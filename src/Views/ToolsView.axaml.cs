using Avalonia.Controls;
using Avalonia.Interactivity;
using XboxDownload.Helpers.Utilities;
using XboxDownload.Views.Dialog;

namespace XboxDownload.Views;

public partial class ToolsView : UserControl
{
    public ToolsView() => InitializeComponent();

    private void ShowUsbDriveDialog(object? sender, RoutedEventArgs e) => new UsbDriveDialog().ShowOver(this);
}
