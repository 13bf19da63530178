/*
 * Reads and writes this program's value under the current user's Run registry key, which Windows
 * uses to start programs at sign-in. The checkbox starts from whether the value exists. Saving
 * writes the quoted process path or deletes the value, then closes the dialog.
 */
using System;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Win32;

namespace XboxDownload.ViewModels.Dialog;

/// <summary>Windows's per-user startup entry for this program (the dialog is offered on Windows only).</summary>
public partial class StartupSettingsDialogViewModel : ObservableObject
{
    private const string RunKey = @"Software\Microsoft\Windows\CurrentVersion\Run", ValueName = "XboxDownload";

    public Action? CloseDialog { get; init; }

    [ObservableProperty] private bool _isRunAtStartup;

    public StartupSettingsDialogViewModel()
    {
        if (OperatingSystem.IsWindows())
            IsRunAtStartup = Registry.CurrentUser.OpenSubKey(RunKey)?.GetValue(ValueName) is not null;
    }

    [RelayCommand]
    private void SaveSettings()
    {
        if (OperatingSystem.IsWindows())
        {
            using var key = Registry.CurrentUser.CreateSubKey(RunKey);
            // The quotes keep a path with spaces intact; DeleteValue with false does nothing when
            // the value is absent.
            if (IsRunAtStartup) key.SetValue(ValueName, $"\"{Environment.ProcessPath}\"");
            else key.DeleteValue(ValueName, false);
        }
        CloseDialog?.Invoke();
    }
}
