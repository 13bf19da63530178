using Avalonia.Controls;

namespace XboxDownload.Views;

public partial class HostView : UserControl
{
    public HostView() => InitializeComponent();
}
