using Avalonia.Controls;
using Avalonia.Interactivity;
using XboxDownload.ViewModels;
using XboxDownload.Helpers.Utilities;
using XboxDownload.Views.Dialog;

namespace XboxDownload.Views;

public partial class StoreView : UserControl
{
    public StoreView() => InitializeComponent();

    private void ShowPriceComparison(object? sender, RoutedEventArgs e) =>
        new PriceComparisonDialog((StoreViewModel)DataContext!).ShowOver(this);
}
