/*
 * Avalonia dialog window that loads its markup, then binds its own new view model.
 */
using Avalonia.Controls;
using XboxDownload.ViewModels.Dialog;

namespace XboxDownload.Views.Dialog;

public partial class HardDriveDialog : Window
{
    public HardDriveDialog()
    {
        InitializeComponent();
        // Each dialog instance gets a fresh view model, so no state carries between openings.
        DataContext = new HardDriveDialogViewModel();
    }
}
