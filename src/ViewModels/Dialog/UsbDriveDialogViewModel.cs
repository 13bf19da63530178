using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace XboxDownload.ViewModels.Dialog;

public partial class UsbDriveDialogViewModel : ObservableObject
{
    public enum PartitionType { Gpt, Mbr }

    public ObservableCollection<UsbDriveMappingEntry> UsbDriveMappings { get; } = [];

    [ObservableProperty] private UsbDriveMappingEntry? _selectedEntry;
    [ObservableProperty] private PartitionType _diskPartitionType = PartitionType.Gpt;
    [ObservableProperty] private bool _isEnabled;

    [RelayCommand] private void RefreshUsbDrives() { }
    [RelayCommand] private void Repartition() { }

    public class UsbDriveMappingEntry
    {
        public int Index { get; init; }
        public string Model { get; init; } = string.Empty;
        public string InterfaceType { get; init; } = string.Empty;
        public string FormatSize { get; init; } = string.Empty;
        public string PartitionScheme { get; init; } = string.Empty;
        public int Partitions { get; init; }
        public string DriveLetter { get; init; } = string.Empty;
    }
}
