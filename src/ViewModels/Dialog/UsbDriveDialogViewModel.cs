/*
 * Lists USB-attached disks and repartitions a chosen one with diskpart after confirmation, using
 * GPT or MBR as picked. RefreshUsbDrives rebuilds the list at construction, on demand and after
 * each run. The _isRunning flag and IsEnabled keep the action off while diskpart runs.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using XboxDownload.Helpers.Resources;
using XboxDownload.Helpers.Utilities;
using XboxDownload.Views.Dialog;

namespace XboxDownload.ViewModels.Dialog;

/// <summary>Repartitions a USB disk into one formatted partition with a drive letter (Windows).</summary>
public partial class UsbDriveDialogViewModel : ObservableObject
{
    public enum PartitionType { Gpt, Mbr }

    private bool _isRunning;

    public ObservableCollection<UsbDriveMappingEntry> UsbDriveMappings { get; } = [];

    [ObservableProperty] private UsbDriveMappingEntry? _selectedEntry;
    [ObservableProperty] private PartitionType _diskPartitionType = PartitionType.Gpt;
    [ObservableProperty] private bool _isEnabled;

    public UsbDriveDialogViewModel() => RefreshUsbDrives();

    /// <summary>
    /// A selection enables the action only when no repartition is running.
    /// </summary>
    partial void OnSelectedEntryChanged(UsbDriveMappingEntry? value) => IsEnabled = value is not null && !_isRunning;

    [RelayCommand]
    private void RefreshUsbDrives()
    {
        UsbDriveMappings.Clear();
        if (!OperatingSystem.IsWindows()) return;
        foreach (var disk in DiskHelper.GetDisks("WHERE InterfaceType = 'USB'"))
            UsbDriveMappings.Add(new UsbDriveMappingEntry(disk));
    }

    [RelayCommand]
    private async Task RepartitionAsync()
    {
        if (SelectedEntry is not { } entry ||
            !await MessageBox.ShowAsync(string.Format(ResourceHelper.GetString("Storage.ConfirmFormat"), entry.Model), true)) return;
        _isRunning = true;
        IsEnabled = false;
        // The enum name becomes the scheme text, "Gpt" or "Mbr", and the label is USB; a null
        // result is reported as success.
        var error = await DiskHelper.RunDiskpartAsync(DiskHelper.BuildDiskpartScript(entry.Index, DiskPartitionType.ToString(), "USB"));
        _isRunning = false;
        RefreshUsbDrives();
        await MessageBox.ShowAsync(error ?? ResourceHelper.GetString("Storage.Formatted"));
    }

    /// <summary>
    /// Read-only row view over a DiskHelper.Disk; only the size is formatted for display.
    /// </summary>
    public class UsbDriveMappingEntry(DiskHelper.Disk disk)
    {
        public int Index => disk.Index;
        public string Model => disk.Model;
        public string InterfaceType => disk.InterfaceType;
        public string FormatSize => CommonHelper.FormatSize(disk.Size);
        public string PartitionScheme => disk.PartitionScheme;
        public int Partitions => disk.Partitions;
        public string DriveLetter => disk.DriveLetter;
    }
}
