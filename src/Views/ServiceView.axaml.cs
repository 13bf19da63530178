using Avalonia.Controls;

namespace XboxDownload.Views;

public partial class ServiceView : UserControl
{
    public ServiceView() => InitializeComponent();
}
