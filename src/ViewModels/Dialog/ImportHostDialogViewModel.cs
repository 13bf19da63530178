using System;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace XboxDownload.ViewModels.Dialog;

public partial class ImportHostDialogViewModel(HostViewModel hostViewModel) : ObservableObject
{
    public Action? CloseDialog { get; init; }

    [ObservableProperty] private string _content = string.Empty;

    [RelayCommand] private void Confirm() => CloseDialog?.Invoke();
    [RelayCommand] private void ReadFile() { }
}
