/*
 * Exercises the Storage tab in three areas: reading package header fields from a download link or
 * a local file, renaming a local package to its content ID, and switching a disk image between PC
 * and Xbox modes. UI tests go through OpenStorage, and commands that show a message box are
 * released by TestApp.Answer. The diskpart test is a plain Fact, since BuildDiskpartScript needs
 * no UI.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Avalonia.Headless.XUnit;
using Avalonia.Input.Platform;
using XboxDownload.Helpers.Utilities;
using XboxDownload.Models.Storage;
using XboxDownload.ViewModels;
using XboxDownload.Views;
using Xunit;

namespace XboxDownload.Tests;

public class StorageTests
{
    private const string PackageUrl = "http://assets1.xboxlive.com/Z/routing/9NBLGGH4R315_xs.xvc";

    /// <summary>
    /// Sets the market on the shared Store view model to en-US, then shows the Storage tab and
    /// returns its view model.
    /// </summary>
    private static StorageViewModel OpenStorage()
    {
        var store = TestApp.Vm<StoreViewModel>();
        store.SelectedMarket = store.Markets.Single(m => m.Code == "en-US");
        return (StorageViewModel)TestApp.ShowTab<StorageView>("TabStorage").DataContext!;
    }

    [AvaloniaFact]
    public async Task ParseByUrl_FillsHeaderFieldsAndLinksStoreProduct()
    {
        var vm = OpenStorage();
        vm.DownloadUrl = "ftp://assets1.xboxlive.com/x.xvc";
        var parse = vm.ProcessDownloadCommand.ExecuteAsync(null);
        // Only http and https links are accepted, so the ftp link is refused with this message.
        Assert.Equal("Enter an http or https download link.", await TestApp.Answer());
        await parse;

        vm.DownloadUrl = PackageUrl;
        await vm.ProcessDownloadCommand.ExecuteAsync(null);
        Assert.Equal("3F0C8D2A-5B1E-4C7D-9A6F-2E8B1C4D7F90", vm.ContentId);
        Assert.Equal("4A6A8B2C-1D3E-4F50-8A7B-9C0D1E2F3A4B", vm.ProductId);
        Assert.Equal("8D2E4F6A-0B1C-4D3E-9F5A-7B6C8D9E0F1A", vm.BuildId);
        // The header time is stored in UTC and shown in local time, so the expected text goes
        // through the same conversion.
        Assert.Equal(new DateTime(2024, 5, 1, 10, 20, 30, DateTimeKind.Utc).ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss"), vm.FileTimeCreated);
        Assert.Equal(("101 GB", "1.2.3.4"), (vm.DriveSize, vm.PackageVersion));
        Assert.True(vm.IsCopyContentId && !vm.IsRename && vm.IsProductId2);

        await vm.CopyContentIdCommand.ExecuteAsync(null);
        Assert.Equal(vm.ContentId, await TestApp.ShowMainWindow().Clipboard!.TryGetTextAsync());

        // Looking up the product switches the main window to tab 5 and loads the product into the
        // Store view model.
        await vm.QueryContentIdCommand.ExecuteAsync(vm.ProductId2);
        Assert.Equal(5, TestApp.Vm<MainWindowViewModel>().SelectedTabIndex);
        Assert.Equal(("9NBLGGH4R315", "Forza Horizon 4"), (TestApp.Vm<StoreViewModel>().ProductId, TestApp.Vm<StoreViewModel>().ProductTitle));
    }

    [AvaloniaFact]
    public async Task LocalFile_ParsesAndRenamesToContentId()
    {
        var vm = OpenStorage();
        var folder = Directory.CreateTempSubdirectory().FullName;
        // Header bytes for an unknown product are saved under a name other than the content ID, so
        // renaming is offered but no product link is.
        var header = await new HttpClient().GetByteArrayAsync("http://assets2.xboxlive.com/unknown_game.xvc");
        vm.FilePath = Path.Combine(folder, "game.xvc");
        await File.WriteAllBytesAsync(vm.FilePath, header);
        await vm.ParseLocalFileAsync();
        Assert.Equal("0B1C2D3E-4F5A-4B6C-8D7E-9F0A1B2C3D4E", vm.ContentId);
        Assert.False(vm.IsProductId2);
        Assert.True(vm.IsRename);

        // A file already holding the target name makes this rename stop at the message box.
        await File.WriteAllBytesAsync(Path.Combine(folder, vm.ContentId), [1]);
        var rename = vm.RenameCommand.ExecuteAsync(null);
        Assert.StartsWith("A file of that name already exists", await TestApp.Answer());
        await rename;
        File.Delete(Path.Combine(folder, vm.ContentId));

        await vm.RenameCommand.ExecuteAsync(null);
        Assert.Equal(Path.Combine(folder, vm.ContentId), vm.FilePath);
        // The rename moves the file: its contents are unchanged, the old name is gone and renaming
        // is no longer offered.
        Assert.Equal(header, await File.ReadAllBytesAsync(vm.FilePath));
        Assert.False(vm.IsRename || File.Exists(Path.Combine(folder, "game.xvc")));
    }

    [AvaloniaFact]
    public async Task NotAPackage_ToldAndFieldsCleared()
    {
        var vm = OpenStorage();
        vm.DownloadUrl = PackageUrl;
        await vm.ProcessDownloadCommand.ExecuteAsync(null);
        vm.FilePath = Path.GetTempFileName();
        await File.WriteAllBytesAsync(vm.FilePath, new byte[4096]);
        var parse = vm.ParseLocalFileAsync();
        Assert.Equal("This is not an Xbox package.", await TestApp.Answer());
        await parse;
        // String concatenation treats null as empty, so this passes whether each field is null or
        // empty.
        Assert.Equal("", vm.ContentId + vm.ProductId2 + vm.PackageVersion);
        Assert.False(vm.IsCopyContentId || vm.IsRename);
    }

    [AvaloniaFact]
    public void Mode_ReadAndConvertOnImage()
    {
        var image = Path.GetTempFileName();
        var sector = new byte[4096];
        (sector[0x1FE], sector[0x1FF]) = (0x55, 0xAA);
        File.WriteAllBytes(image, sector);
        Assert.Equal("PC", DiskHelper.ReadMode(image));
        DiskHelper.WriteMode(image, "Xbox");
        Assert.Equal("Xbox", DiskHelper.ReadMode(image));
        // Writing the mode keeps the file length, and switching back to PC restores every original
        // byte.
        Assert.Equal(sector.Length, new FileInfo(image).Length);
        DiskHelper.WriteMode(image, "PC");
        Assert.Equal(sector, File.ReadAllBytes(image));
        File.WriteAllBytes(image, new byte[512]);
        Assert.Null(DiskHelper.ReadMode(image));

        var vm = OpenStorage();
        var disk = new DiskHelper.Disk(1, "Disk", "SN", "USB", 1 << 30, 1, "E:", "GPT");
        // A disk in one mode enables only the button that converts it to the other mode.
        vm.SelectedEntry = new StorageMappingEntry(disk, "Xbox");
        Assert.True(vm.IsEnablePcMode && !vm.IsEnableXboxMode);
        vm.SelectedEntry = new StorageMappingEntry(disk, "PC");
        Assert.True(!vm.IsEnablePcMode && vm.IsEnableXboxMode);
    }

    [Fact]
    public void DiskpartScript_MakesOneFormattedPartition()
    {
        // For GPT, the script cleans and converts the disk, makes one primary partition,
        // quick-formats it as NTFS with the given label and assigns a letter, each line ending in
        // a newline.
        Assert.Equal("select disk 2\nclean\nconvert gpt\ncreate partition primary\nformat fs=ntfs quick label=\"Xbox\"\nassign\n",
            DiskHelper.BuildDiskpartScript(2, "GPT", "Xbox"));
    }
}
