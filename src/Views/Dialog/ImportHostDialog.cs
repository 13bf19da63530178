using Avalonia.Controls;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using XboxDownload.ViewModels;
using XboxDownload.ViewModels.Dialog;

namespace XboxDownload.Views.Dialog;

public class ImportHostDialog : Window
{
    public ImportHostDialog()
    {
        InitializeComponent();
    }

    public ImportHostDialog(HostViewModel hostViewModel) : this()
    {
        var viewModel = new ImportHostDialogViewModel(hostViewModel)
        {
            CloseDialog = () => this.Close(),
        };
        DataContext = viewModel;
    }

    [ExcludeFromCodeCoverage]
    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "12.0.1.0")]
    public void InitializeComponent(bool loadXaml = true)
    {
        if (loadXaml)
        {
            global::Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);
        }
    }
}
