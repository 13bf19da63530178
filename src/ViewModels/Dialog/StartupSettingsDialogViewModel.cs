using System;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace XboxDownload.ViewModels.Dialog;

public partial class StartupSettingsDialogViewModel : ObservableObject
{
    public Action? CloseDialog { get; init; }

    [ObservableProperty] private bool _isRunAtStartup;

    [RelayCommand] private void SaveSettings() => CloseDialog?.Invoke();
}
