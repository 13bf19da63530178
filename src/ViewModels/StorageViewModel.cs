/*
 * Backs the Storage tab. It lists disks that have a PC or Xbox mode and converts between the two,
 * and it reads a package header from a URL or a local file to show its IDs, creation time, drive
 * size and version. Both sources pass up to 4096 header bytes to ShowPackageAsync. That method
 * resets the fields, checks the signature, decodes fixed offsets, then looks the product up in the
 * Store catalog. _localFile records which file the current header came from, so RenameAsync can
 * move that file to its Content ID name.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Avalonia.Input.Platform;
using Avalonia.Platform.Storage;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using XboxDownload.Helpers.Network;
using XboxDownload.Helpers.Resources;
using XboxDownload.Helpers.Utilities;
using XboxDownload.Models.Storage;
using XboxDownload.Views.Dialog;

namespace XboxDownload.ViewModels;

public partial class StorageViewModel : ObservableObject
{
    /// <summary>
    /// Null when the shown package came from a URL, which keeps renaming disabled.
    /// </summary>
    private string? _localFile;

    public bool IsWindows { get; } = OperatingSystem.IsWindows();
    public ObservableCollection<StorageMappingEntry> StorageMappings { get; } = [];

    [ObservableProperty] private StorageMappingEntry? _selectedEntry;
    [ObservableProperty] private bool _isEnablePcMode, _isEnableXboxMode, _isCopyContentId, _isRename, _isProductId2;
    [ObservableProperty] private string _downloadUrl = string.Empty, _filePath = string.Empty, _contentId = string.Empty,
        _productId = string.Empty, _productId2 = string.Empty, _buildId = string.Empty, _fileTimeCreated = string.Empty,
        _driveSize = string.Empty, _packageVersion = string.Empty;

    partial void OnSelectedEntryChanged(StorageMappingEntry? value)
    {
        // Conversion is offered only toward the other mode: an Xbox disk can become PC and a PC
        // disk can become Xbox; with no selection, both are off.
        IsEnablePcMode = value?.Mode == "Xbox";
        IsEnableXboxMode = value?.Mode == "PC";
    }

    /// <summary>Lists the physical disks whose first sector carries a PC or Xbox boot signature.</summary>
    [RelayCommand]
    private void Scan()
    {
        StorageMappings.Clear();
        if (!OperatingSystem.IsWindows()) return;
        // Disks for which ReadMode returns null are left out.
        foreach (var disk in DiskHelper.GetDisks())
            if (DiskHelper.ReadMode(disk.DevicePath) is { } mode)
                StorageMappings.Add(new StorageMappingEntry(disk, mode));
    }

    [RelayCommand]
    private async Task ConvertStorageAsync(string mode)
    {
        if (SelectedEntry is not { } entry ||
            !await MessageBox.ShowAsync(string.Format(ResourceHelper.GetString("Storage.ConfirmConvert"), entry.Model, mode), true)) return;
        try
        {
            // A failure is shown, and the list is rescanned either way.
            DiskHelper.WriteMode(entry.Disk.DevicePath, mode);
        }
        catch (Exception ex)
        {
            await MessageBox.ShowAsync(ex.Message);
        }
        Scan();
    }

    [RelayCommand]
    private static void OpenUrl(string page) =>
        CommonHelper.OpenUrl(page == "Guide" ? "https://help.example/discussions/129" : "https://help.example/discussions/130");

    /// <summary>Reads the package header of DownloadUrl with an HTTP Range request.</summary>
    [RelayCommand]
    private async Task ProcessDownloadAsync()
    {
        // Any scheme starting with "http" passes, so both http and https are accepted.
        if (!Uri.TryCreate(DownloadUrl.Trim(), UriKind.Absolute, out var uri) || !uri.Scheme.StartsWith("http"))
        {
            await MessageBox.ShowAsync(ResourceHelper.GetString("Storage.InvalidUrl"));
            return;
        }
        // Asks for the first 4096 bytes. A null response or a failed status gives a null header,
        // which is reported as a failed request.
        using var response = await HttpClientHelper.SendRequestAsync(uri.AbsoluteUri,
            headers: new Dictionary<string, string> { ["Range"] = "bytes=0-4095" });
        // A 200 reply to the Range request also counts as success, and its whole body is read.
        var header = response is { IsSuccessStatusCode: true } ? await response.Content.ReadAsByteArrayAsync() : null;
        await ShowPackageAsync(header, null);
    }

    [RelayCommand]
    private async Task OpenFileAsync()
    {
        if (CommonHelper.ActiveWindow is not { } window) return;
        var files = await window.StorageProvider.OpenFilePickerAsync(new FilePickerOpenOptions());
        if (files.FirstOrDefault()?.TryGetLocalPath() is not { } path) return;
        FilePath = path;
        await ParseLocalFileAsync();
    }

    /// <summary>Reads the package header of the local file FilePath.</summary>
    public async Task ParseLocalFileAsync()
    {
        var header = new byte[4096];
        int length;
        // With false, ReadAtLeastAsync does not throw on a short file; the slice keeps only the
        // bytes actually read.
        await using (var stream = File.OpenRead(FilePath))
            length = await stream.ReadAtLeastAsync(header, header.Length, false);
        await ShowPackageAsync(header[..length], FilePath);
    }

    private async Task ShowPackageAsync(byte[]? header, string? localFile)
    {
        _localFile = localFile;
        // All fields are cleared first, so a rejected package leaves no values from the previous
        // one.
        ContentId = ProductId = BuildId = FileTimeCreated = DriveSize = PackageVersion = ProductId2 = string.Empty;
        IsCopyContentId = IsRename = IsProductId2 = false;
        // Requires at least 0x3C4 bytes, the end of the last field read (0x3C2 plus two), and the
        // ASCII text msft-xvd at 0x200.
        if (header is null || header.Length < 0x3C4 || Encoding.ASCII.GetString(header, 0x200, 8) != "msft-xvd")
        {
            await MessageBox.ShowAsync(ResourceHelper.GetString(header is null ? "Storage.RequestFailed" : "Storage.NotPackage"));
            return;
        }
        // Reads a 16-byte GUID at the offset and shows it in upper case.
        string Id(int offset) => new Guid(header.AsSpan(offset, 16)).ToString().ToUpperInvariant();
        ushort Word(int offset) => BitConverter.ToUInt16(header, offset);
        // A 64-bit Windows file time at 0x210, converted to local time.
        FileTimeCreated = DateTime.FromFileTime(BitConverter.ToInt64(header, 0x210)).ToString("yyyy-MM-dd HH:mm:ss");
        DriveSize = CommonHelper.FormatSize(BitConverter.ToUInt64(header, 0x218));
        ContentId = Id(0x220);
        ProductId = Id(0x39C);
        BuildId = Id(0x3AC);
        // Four 16-bit parts printed from the highest offset down; for example, words 0, 0, 1, 10
        // at 0x3BC through 0x3C2 print as 10.1.0.0.
        PackageVersion = $"{Word(0x3C2)}.{Word(0x3C0)}.{Word(0x3BE)}.{Word(0x3BC)}";
        IsCopyContentId = true;
        // Rename is offered only for a local file whose name differs from the Content ID.
        IsRename = localFile is not null && Path.GetFileName(localFile) != ContentId;
        var store = Ioc.Default.GetRequiredService<StoreViewModel>();
        // Looks the legacy product ID up in the Store tab's selected market; a found product
        // supplies the second product ID.
        if (await StoreViewModel.QueryCatalogAsync("/lookup?alternateId=LegacyXboxProductId&value=" + ProductId, store.SelectedMarket!)
            is { } product)
        {
            ProductId2 = product.GetProperty("ProductId").GetString()!;
            IsProductId2 = true;
        }
    }

    [RelayCommand]
    private async Task CopyContentIdAsync()
    {
        // Does nothing when there is no active window or clipboard.
        if (CommonHelper.ActiveWindow?.Clipboard is { } clipboard) await clipboard.SetTextAsync(ContentId);
    }

    /// <summary>Renames the local file to its Content ID, the name a console's external drive keeps it under.</summary>
    [RelayCommand]
    private async Task RenameAsync()
    {
        if (_localFile is null) return;
        // Same folder; the name is exactly the Content ID, with no extension.
        var target = Path.Combine(Path.GetDirectoryName(_localFile)!, ContentId);
        // An existing target stops the move instead of being overwritten.
        if (File.Exists(target))
        {
            await MessageBox.ShowAsync(string.Format(ResourceHelper.GetString("Storage.NameTaken"), target));
            return;
        }
        File.Move(_localFile, target);
        // Both the shown path and _localFile follow the file to its new name.
        FilePath = _localFile = target;
        IsRename = false;
    }

    /// <summary>Shows the product on the Store tab.</summary>
    [RelayCommand]
    private static async Task QueryContentIdAsync(string productId)
    {
        // Tab index 5 is the Store tab; it is selected before the product loads.
        Ioc.Default.GetRequiredService<MainWindowViewModel>().SelectedTabIndex = 5;
        await Ioc.Default.GetRequiredService<StoreViewModel>().LoadProductAsync(productId);
    }
}
