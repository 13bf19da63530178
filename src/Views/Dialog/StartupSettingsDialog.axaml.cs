using System.CodeDom.Compiler;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using XboxDownload.ViewModels.Dialog;

namespace XboxDownload.Views.Dialog;

public class StartupSettingsDialog : Window {
    public StartupSettingsDialog() {
        InitializeComponent();
        var context = new StartupSettingsDialogViewModel {
            CloseDialog = () => Close()
        };
        DataContext = context;
    }

    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "12.0.1.0")]
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public void InitializeComponent(bool loadXaml = true) {
        if (loadXaml) { AvaloniaXamlLoader.Load(this); }
    }
}
