using Avalonia.Controls;
using Avalonia.Interactivity;
using XboxDownload.Helpers.Utilities;
using XboxDownload.Views.Dialog;

namespace XboxDownload.Views;

public partial class SpeedTestView : UserControl
{
    public SpeedTestView() => InitializeComponent();

    private void ShowEditHostsDialog(object? sender, RoutedEventArgs e) => new EditHostsDialog().ShowOver(this);
}
