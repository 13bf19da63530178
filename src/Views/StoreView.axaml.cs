using System;
using Avalonia.Controls;
using Avalonia.Interactivity;
using XboxDownload.ViewModels;
using XboxDownload.Views.Dialog;

namespace XboxDownload.Views;

public partial class StoreView : UserControl
{
    public StoreView() => InitializeComponent();

    private async void ShowPriceComparisonAsync(object? sender, RoutedEventArgs e)
    {
        try
        {
            if (TopLevel.GetTopLevel(this) is Window window && DataContext is StoreViewModel vm)
                await new PriceComparisonDialog(vm).ShowDialog(window);
        }
        catch (Exception ex)
        {
            Console.WriteLine($"Error in show dialog: {ex}");
        }
    }
}
