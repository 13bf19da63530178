using Avalonia.Controls;

namespace XboxDownload.Views;

public partial class ToolsView : UserControl
{
    public ToolsView() => InitializeComponent();
}
