/*
 * Moves keyboard focus to the CDN IP address box and selects its text, on the UI thread, whenever
 * a CdnViewModel set as the data context raises RequestFocus.
 */
using System;
using Avalonia.Controls;
using Avalonia.Threading;
using XboxDownload.ViewModels;

namespace XboxDownload.Views;

public partial class CdnView : UserControl
{
    public CdnView()
    {
        InitializeComponent();
        DataContextChanged += OnDataContextChanged;
    }

    private void OnDataContextChanged(object? sender, EventArgs e)
    {
        if (DataContext is CdnViewModel vm)
        {
            // Posting to the UI thread lets the view model raise RequestFocus from any thread.
            vm.RequestFocus += () => Dispatcher.UIThread.Post(
                () =>
                {
                    CdnIpAddressInput.Focus();
                    CdnIpAddressInput.SelectAll();
                });
        }
    }
}
