using Avalonia.Controls;
using XboxDownload.ViewModels.Dialog;

namespace XboxDownload.Views.Dialog;

public partial class StartupSettingsDialog : Window {
    public StartupSettingsDialog() {
        InitializeComponent();
        var context = new StartupSettingsDialogViewModel {
            CloseDialog = () => Close()
        };
        DataContext = context;
    }
}
