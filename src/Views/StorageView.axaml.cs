/*
 * Storage page whose handler opens the hard drive dialog modally over its containing window,
 * logging failures to the console.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using System;
using XboxDownload.Views.Dialog;

namespace XboxDownload.Views;

public partial class StorageView : UserControl
{
    public StorageView()
    {
        InitializeComponent();
    }

    private async void FormatHardDriveAsync(object? sender, RoutedEventArgs e)
    {
        try
        {
            // ShowDialog needs an owner Window; without one, the handler quietly returns.
            if (TopLevel.GetTopLevel(this) is not Window window)
                return;

            var formatWindow = new HardDriveDialog();
            await formatWindow.ShowDialog(window);
        }
        catch (Exception ex)
        {
            Console.WriteLine($"Error in show dialog: {ex}");
        }
    }
}
