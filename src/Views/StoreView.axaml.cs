using Avalonia.Controls;

namespace XboxDownload.Views;

public partial class StoreView : UserControl
{
    public StoreView() => InitializeComponent();
}
