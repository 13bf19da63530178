using Avalonia.Controls;

namespace XboxDownload.Views;

public partial class SpeedTestView : UserControl
{
    public SpeedTestView() => InitializeComponent();
}
