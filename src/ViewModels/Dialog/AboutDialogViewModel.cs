/*
 * Supplies the About dialog with the version text, the project link and a language flag, and
 * copies the donation address to the clipboard.
 */
using System.Threading.Tasks;
using Avalonia.Input.Platform;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using XboxDownload.Helpers.Utilities;

namespace XboxDownload.ViewModels.Dialog;

public partial class AboutDialogViewModel : ObservableObject
{
    /// <summary>The address the dialog shows beside its Copy link.</summary>
    private const string UsdtAddress = "TExampleDonationAddress0000000000000";

    /// <summary>
    /// Major.minor.build of the assembly version, for example "v1.2.3".
    /// </summary>
    public string Version { get; } = "v" + typeof(App).Assembly.GetName().Version!.ToString(3);
    public string Project => MainWindowViewModel.Project;
    /// <summary>
    /// Read once at construction, so a later language switch does not change it.
    /// </summary>
    public bool IsChineseUser { get; } = App.Settings.Language.StartsWith("zh");

    [RelayCommand]
    private void OpenUrl() => CommonHelper.OpenUrl(Project);

    [RelayCommand]
    private static async Task CopyAsync()
    {
        // Does nothing when there is no active window or it has no clipboard.
        if (CommonHelper.ActiveWindow?.Clipboard is { } clipboard)
            await clipboard.SetTextAsync(UsdtAddress);
    }
}
