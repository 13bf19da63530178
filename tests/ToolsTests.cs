/*
 * Checks the hosts-file editor opened from the speed test tab and the USB drive dialog opened from
 * the tools tab. The hosts test rewrites the real file and restores it in a finally block.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;
using XboxDownload.Helpers.Utilities;
using XboxDownload.ViewModels.Dialog;
using XboxDownload.Views;
using XboxDownload.Views.Dialog;
using Xunit;

namespace XboxDownload.Tests;

public class ToolsTests
{
    [AvaloniaFact]
    public async Task EditHosts_ReadsSavesAndResets()
    {
        // The original text is read first so the finally block can write it back whatever happens.
        var original = await File.ReadAllTextAsync(EditHostsDialogViewModel.HostsPath);
        TestApp.ShowTab<SpeedTestView>("TabSpeedTest").Find<Button>("OpenEditHostsDialog").RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        var dialog = await TestApp.WaitWindow<EditHostsDialog>();
        var vm = (EditHostsDialogViewModel)dialog.DataContext!;
        Assert.Equal(original, vm.Content);
        try
        {
            vm.Content = original + "192.0.2.7 edited.example.com\n";
            // Reading the file again discards the unsaved edit.
            vm.ReadHostsCommand.Execute(null);
            Assert.Equal(original, vm.Content);
            vm.Content = original + "192.0.2.7 edited.example.com\n";
            // Saving writes the file and closes the dialog.
            await vm.SaveHostsCommand.ExecuteAsync(null);
            Assert.False(dialog.IsVisible);
            Assert.EndsWith("192.0.2.7 edited.example.com\n", await File.ReadAllTextAsync(EditHostsDialogViewModel.HostsPath));
        }
        finally
        {
            await File.WriteAllTextAsync(EditHostsDialogViewModel.HostsPath, original);
        }
    }

    [AvaloniaFact]
    public async Task UsbDrive_PartitionTypeChoosesDiskpartScheme()
    {
        TestApp.ShowTab<ToolsView>("TabTools").Find<Button>("OpenUsbDriveDialog").RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        var dialog = await TestApp.WaitWindow<UsbDriveDialog>();
        var vm = (UsbDriveDialogViewModel)dialog.DataContext!;
        Assert.False(vm.IsEnabled);
        // Checking the MBR radio button sets the view model's partition type.
        dialog.GetLogicalDescendants().OfType<RadioButton>().Single(r => (string?)r.Content == "MBR").IsChecked = true;
        Assert.Equal(UsbDriveDialogViewModel.PartitionType.Mbr, vm.DiskPartitionType);
        // The enum's name is passed as the scheme, and MBR yields a convert mbr line.
        Assert.Contains("\nconvert mbr\n", DiskHelper.BuildDiskpartScript(3, vm.DiskPartitionType.ToString(), "USB"));
        dialog.Close();
    }
}
