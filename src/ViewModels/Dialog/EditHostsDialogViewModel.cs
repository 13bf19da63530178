using System;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace XboxDownload.ViewModels.Dialog;

public partial class EditHostsDialogViewModel : ObservableObject
{
    public Action? CloseDialog { get; set; }

    [ObservableProperty] private string _content = string.Empty;

    [RelayCommand] private void SaveHosts() => CloseDialog?.Invoke();
    [RelayCommand] private void ReadHosts() { }
}
