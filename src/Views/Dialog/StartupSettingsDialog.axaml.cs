using System.CodeDom.Compiler;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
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
