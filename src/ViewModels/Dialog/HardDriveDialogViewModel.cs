using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using XboxDownload.Models.Storage;

namespace XboxDownload.ViewModels.Dialog;

public partial class HardDriveDialogViewModel : ObservableObject
{
    public enum MediaType { External, All }

    public ObservableCollection<StorageMappingEntry> StorageMappings { get; } = [];

    [ObservableProperty] private StorageMappingEntry? _selectedEntry;
    [ObservableProperty] private MediaType _diskMediaType = MediaType.External;
    [ObservableProperty] private bool _isEnabled;

    [RelayCommand] private void RefreshHardDrives() { }
    [RelayCommand] private void FormatHardDrive() { }
}
