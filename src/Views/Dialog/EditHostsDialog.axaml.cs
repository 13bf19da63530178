/*
 * Avalonia dialog window that creates its own view model and closes when that view model invokes
 * its callback.
 */
using Avalonia.Controls;
using XboxDownload.ViewModels.Dialog;

namespace XboxDownload.Views.Dialog;

public partial class EditHostsDialog : Window
{
    public EditHostsDialog()
    {
        InitializeComponent();

        var vm = new EditHostsDialogViewModel();

        // Closing with null gives any awaiting ShowDialog caller no result.
        vm.CloseDialog = () => Close(null);

        // 设置DataContext
        DataContext = vm;
    }
}
