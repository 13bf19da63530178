/*
 * Loads the system hosts file into an editable text property when the dialog is built and writes
 * the text back on save. ReadHosts fills Content at construction and also serves as the reload
 * command. A failed save shows the error and keeps the dialog open, while a successful one calls
 * CloseDialog.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using XboxDownload.Helpers.Resources;
using XboxDownload.Views.Dialog;

namespace XboxDownload.ViewModels.Dialog;

/// <summary>Edits the system hosts file.</summary>
public partial class EditHostsDialogViewModel : ObservableObject
{
    /// <summary>
    /// Resolved once per process: the Windows system folder plus drivers\etc\hosts, or /etc/hosts
    /// on other systems.
    /// </summary>
    public static readonly string HostsPath = OperatingSystem.IsWindows()
        ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), @"drivers\etc\hosts")
        : "/etc/hosts";

    public Action? CloseDialog { get; set; }

    [ObservableProperty] private string _content = string.Empty;

    public EditHostsDialogViewModel() => ReadHosts();

    [RelayCommand]
    private async Task SaveHostsAsync()
    {
        try
        {
            // Overwrites the whole file with the edited text.
            await File.WriteAllTextAsync(HostsPath, Content);
        }
        catch (Exception ex) when (ex is UnauthorizedAccessException or IOException)
        {
            // Only access-denied and I/O failures are caught; the message includes the exception
            // text, and the early return keeps the dialog open.
            await MessageBox.ShowAsync(string.Format(ResourceHelper.GetString("EditHosts.SpeedTest.SaveFailed"), ex.Message));
            return;
        }
        CloseDialog?.Invoke();
    }

    [RelayCommand]
    private void ReadHosts() => Content = File.Exists(HostsPath) ? File.ReadAllText(HostsPath) : string.Empty;
}
