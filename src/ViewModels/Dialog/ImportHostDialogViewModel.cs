/*
 * Takes hosts-file text, typed or loaded from a picked file, and turns its lines into rules on the
 * shared HostViewModel. The dialog closes only when at least one rule was added; otherwise it
 * stays open and shows a message.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Avalonia.Platform.Storage;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using XboxDownload.Helpers.Resources;
using XboxDownload.Helpers.Utilities;
using XboxDownload.Views.Dialog;

namespace XboxDownload.ViewModels.Dialog;

public partial class ImportHostDialogViewModel(HostViewModel hostViewModel) : ObservableObject
{
    public Action? CloseDialog { get; init; }

    [ObservableProperty] private string _content = string.Empty;

    /// <summary>Adds a rule per name of each hosts-file line "IP name [name...]"; a line whose IP does not parse is skipped.</summary>
    [RelayCommand]
    private async Task ConfirmAsync()
    {
        var added = 0;
        foreach (var line in Content.Split('\n'))
        {
            var words = line.Split('#')[0].Split([' ', '\t', '\r'], StringSplitOptions.RemoveEmptyEntries);
            if (words.Length < 2 || !IPAddress.TryParse(words[0], out var ip)) continue;
            // Only names that Uri.CheckHostName accepts as DNS names are added; anything else in a
            // name position is dropped. AddRule replaces a rule with the same name, so a name
            // repeated in the text keeps the last IP but is counted each time.
            foreach (var name in words.Skip(1).Where(name => Uri.CheckHostName(name) == UriHostNameType.Dns))
            {
                hostViewModel.AddRule(name, ip.ToString());
                added++;
            }
        }
        if (added > 0) CloseDialog?.Invoke();
        else await MessageBox.ShowAsync(ResourceHelper.GetString("Host.ImportHost.NoRule"));
    }

    [RelayCommand]
    private async Task ReadFileAsync()
    {
        if (CommonHelper.ActiveWindow is not { } window) return;
        var files = await window.StorageProvider.OpenFilePickerAsync(new FilePickerOpenOptions());
        // Only the first picked file with a local path is read; cancelling leaves Content
        // unchanged.
        if (files.FirstOrDefault()?.TryGetLocalPath() is { } path) Content = await File.ReadAllTextAsync(path);
    }
}
