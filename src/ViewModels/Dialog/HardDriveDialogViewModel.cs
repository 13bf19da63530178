/*
 * Lists non-system disks, optionally only external ones, and formats a chosen disk with diskpart
 * after the user confirms. RefreshHardDrives rebuilds StorageMappings from DiskHelper at
 * construction and whenever the media filter changes. Each entry carries the mode that
 * DiskHelper.ReadMode reports, or an empty string. The _isFormatting flag and IsEnabled keep the
 * format action off while diskpart runs, and the list is refreshed afterwards.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using XboxDownload.Helpers.Resources;
using XboxDownload.Helpers.Utilities;
using XboxDownload.Models.Storage;
using XboxDownload.Views.Dialog;

namespace XboxDownload.ViewModels.Dialog;

/// <summary>Formats a disk for the console: GPT with one NTFS partition (Windows).</summary>
public partial class HardDriveDialogViewModel : ObservableObject
{
    public enum MediaType { External, All }

    private bool _isFormatting;

    public ObservableCollection<StorageMappingEntry> StorageMappings { get; } = [];

    [ObservableProperty] private StorageMappingEntry? _selectedEntry;
    [ObservableProperty] private MediaType _diskMediaType = MediaType.External;
    [ObservableProperty] private bool _isEnabled;

    public HardDriveDialogViewModel() => RefreshHardDrives();

    /// <summary>
    /// IsEnabled turns on only when no format is running, so changing the selection mid-format
    /// cannot re-enable the action.
    /// </summary>
    partial void OnSelectedEntryChanged(StorageMappingEntry? value) => IsEnabled = value is not null && !_isFormatting;

    partial void OnDiskMediaTypeChanged(MediaType value) => RefreshHardDrives();

    [RelayCommand]
    private void RefreshHardDrives()
    {
        StorageMappings.Clear();
        if (!OperatingSystem.IsWindows()) return;
        // The query clause is passed to DiskHelper.GetDisks; MediaType.All passes an empty
        // condition, so no media filter applies.
        var condition = DiskMediaType == MediaType.External ? "WHERE MediaType = 'External hard disk media'" : "";
        // Disks flagged as system disks are always left out of the list, so they cannot be
        // selected for formatting.
        foreach (var disk in DiskHelper.GetDisks(condition).Where(d => !d.IsSystem))
            StorageMappings.Add(new StorageMappingEntry(disk, DiskHelper.ReadMode(disk.DevicePath) ?? ""));
    }

    [RelayCommand]
    private async Task FormatHardDriveAsync()
    {
        if (SelectedEntry is not { } entry ||
            !await MessageBox.ShowAsync(string.Format(ResourceHelper.GetString("Storage.ConfirmFormat"), entry.Model), true)) return;
        _isFormatting = true;
        IsEnabled = false;
        // The disk is addressed by its index, and the script asks for GPT with the label Xbox. A
        // null result is reported as success.
        var error = await DiskHelper.RunDiskpartAsync(DiskHelper.BuildDiskpartScript(entry.Index, "GPT", "Xbox"));
        // The flag is cleared before the refresh, so a later selection can enable the action
        // again.
        _isFormatting = false;
        RefreshHardDrives();
        await MessageBox.ShowAsync(error ?? ResourceHelper.GetString("Storage.Formatted"));
    }
}
