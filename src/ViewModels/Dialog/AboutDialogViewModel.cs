using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace XboxDownload.ViewModels.Dialog;

public partial class AboutDialogViewModel : ObservableObject
{
    public string Version { get; } = string.Empty;
    public string Project { get; } = string.Empty;
    public bool IsChineseUser { get; }

    [RelayCommand] private void OpenUrl() { }
    [RelayCommand] private void Copy() { }
}
