/*
 * Builds the DoH server dialog around a view model made from a ServiceViewModel and gives that
 * view model callbacks to close the window and to focus the proxy IP box. The focus callback is
 * attached in the DataContextChanged handler, so that handler must be subscribed before
 * DataContext is assigned.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Threading;
using XboxDownload.ViewModels;
using XboxDownload.ViewModels.Dialog;

namespace XboxDownload.Views.Dialog;

public partial class DohServerDialog : Window
{
    public DohServerDialog()
    {
        InitializeComponent();
    }

    public DohServerDialog(ServiceViewModel serviceViewModel) : this()
    {
        // Subscribe to DataContextChanged to wire up the event when DataContext is set
        DataContextChanged += OnDataContextChanged;

        var viewModel = new DohServerDialogViewModel(serviceViewModel)
        {
            CloseDialog = () =>
            {
                // The dialog closes with a null result.
                Close(null);
            }
        };
        DataContext = viewModel;
    }

    private void OnDataContextChanged(object? sender, System.EventArgs e)
    {
        if (DataContext is DohServerDialogViewModel viewModel)
        {
            viewModel.RequestProxyIpFocus = () =>
            {
                // Posting queues the focus and select-all on the UI thread instead of running them
                // inside the view model's call.
                Dispatcher.UIThread.Post(() =>
                {
                    ProxyIp.Focus();
                    ProxyIp.SelectAll();
                });
            };
        }
    }
}
