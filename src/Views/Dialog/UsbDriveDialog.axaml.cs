/*
 * Loads the dialog's markup and binds it to a new view model created for each window.
 */
using Avalonia.Controls;
using XboxDownload.ViewModels.Dialog;

namespace XboxDownload.Views.Dialog;

public partial class UsbDriveDialog : Window
{
    public UsbDriveDialog()
    {
        InitializeComponent();

        var viewModel = new UsbDriveDialogViewModel();
        // Set after InitializeComponent so bindings resolve against this view model.
        DataContext = viewModel;
    }
}
