/*
 * Drives the secure DNS dialog from the Services tab through three flows: saving its server and
 * proxy address, speed-testing selected servers, and editing the per-domain server list. Each test
 * opens a fresh dialog through OpenFromServices and mostly works on the view model directly. Grid
 * cells are touched only where editing is what is checked. Commands that show a message box are
 * started unawaited, and TestApp.Answer dismisses the box before the task is awaited.
 */
using System.Linq;
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;
using Avalonia.VisualTree;
using XboxDownload.Models;
using XboxDownload.Models.Services;
using XboxDownload.ViewModels.Dialog;
using XboxDownload.Views;
using XboxDownload.Views.Dialog;
using Xunit;

namespace XboxDownload.Tests;

public class ServiceTests
{
    /// <summary>
    /// Selects the Services tab, raises a click on the named button and waits until a visible
    /// window of type T opens; WaitWindow throws a TimeoutException if none appears.
    /// </summary>
    public static async Task<T> OpenFromServices<T>(string button) where T : Window
    {
        TestApp.ShowTab<ServiceView>("TabServices").Find<Button>(button).RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        return await TestApp.WaitWindow<T>();
    }

    [AvaloniaFact]
    public async Task SecureDnsSettings_SavedAndInvalidProxyIpFocused()
    {
        var dialog = await OpenFromServices<DohServerDialog>("SecureDnsButton");
        var vm = (DohServerDialogViewModel)dialog.DataContext!;
        vm.SelectedDohServer = vm.DohServersMappings.Single(s => s.Name == "Google");
        // The address contains a letter, so saving must refuse it.
        vm.DohServerProxyIp = "104.16.x.1";
        // The command is started but not awaited because it waits on a message box; Answer
        // dismisses the box and returns its text, and only then can the task finish.
        var save = vm.SaveSettingsCommand.ExecuteAsync(null);
        Assert.Contains("104.16.x.1", await TestApp.Answer());
        await save;
        Assert.True(await TestApp.Until(() => dialog.FocusManager!.GetFocusedElement() == dialog.Find<TextBox>("ProxyIp")));
        // The stored server is still Cloudflare, not the Google picked above, so the refused save
        // wrote nothing.
        Assert.Equal("Cloudflare", AppSettings.Load().DohServer);

        // Spaces around the address are trimmed before it is stored, as the next check shows.
        vm.DohServerProxyIp = " 127.0.0.1 ";
        await vm.SaveSettingsCommand.ExecuteAsync(null);
        var saved = AppSettings.Load();
        Assert.Equal(("Google", "127.0.0.1"), (saved.DohServer, saved.DohServerProxyIp));
        vm.SelectedDohServer = vm.DohServersMappings[0];
        await vm.SaveSettingsCommand.ExecuteAsync(null);
        dialog.Close();
    }

    [AvaloniaFact]
    public async Task SpeedTest_ResolvesThroughServersAndProxyIp()
    {
        var dialog = await OpenFromServices<DohServerDialog>("SecureDnsButton");
        var vm = (DohServerDialogViewModel)dialog.DataContext!;
        vm.UpdateSelectionCommand.Execute("InvertSelection");
        Assert.DoesNotContain(vm.SpeedTestMappings, row => row.IsSelect);
        var cloudflare = vm.SpeedTestMappings[0];
        var google = vm.SpeedTestMappings.Single(row => row.Name == "Google");
        cloudflare.IsSelect = google.IsSelect = true;
        // EnableAllProxy turns the proxy on only for rows that allow it, so Google, which cannot
        // edit its proxy, stays off.
        vm.UpdateSelectionCommand.Execute("EnableAllProxy");
        Assert.True(cloudflare.UseProxy && !google.UseProxy && !google.CanEditProxy);

        vm.DohServerProxyIp = "127.0.0.1";
        await vm.SpeedTestCommand.ExecuteAsync(null);
        Assert.NotNull(cloudflare.Website1);
        Assert.Contains("23.45.180.10", cloudflare.Tip1);
        // Carriage returns are dropped so the two-address tip compares the same whichever line
        // ending joined it.
        Assert.Equal("151.101.2.133\n151.101.66.133", google.Tip3.Replace("\r", ""));
        Assert.Null(vm.SpeedTestMappings[3].Website1);

        // With another proxy address, the proxied Cloudflare row gets no Website2, while Google,
        // which does not use the proxy, still gets one.
        vm.DohServerProxyIp = "127.0.0.3";
        await vm.SpeedTestCommand.ExecuteAsync(null);
        Assert.Null(cloudflare.Website2);
        Assert.NotNull(google.Website2);
        dialog.Close();
    }

    [AvaloniaFact]
    public async Task ForceEncryption_AddEditDeleteSaveReset()
    {
        var dialog = await OpenFromServices<DohServerDialog>("SecureDnsButton");
        var vm = (DohServerDialogViewModel)dialog.DataContext!;
        vm.ClearAllCommand.Execute(null);
        vm.AddDohHostCommand.Execute(null);
        var row = vm.SelectedEntry!;
        Assert.True(row.IsEnabled);
        Assert.Equal("Cloudflare", row.DohServer!.Name);

        // The domain list is on the dialog's last tab, and its grid creates rows only after the
        // tab is shown, hence the wait.
        dialog.GetLogicalDescendants().OfType<TabItem>().Last().IsSelected = true;
        var grid = dialog.GetLogicalDescendants().OfType<DataGrid>().Last();
        await TestApp.Until(() => grid.GetVisualDescendants().OfType<DataGridRow>().Any());
        grid.CurrentColumn = grid.Columns[1];
        Assert.True(grid.BeginEdit());
        await TestApp.Until(() => grid.GetVisualDescendants().OfType<TextBox>().Any());
        grid.GetVisualDescendants().OfType<TextBox>().First().Text = "xvcf1.xboxlive.com";
        grid.CommitEdit();
        Assert.Equal("xvcf1.xboxlive.com", row.Domain);
        row.Note = "downloads";
        grid.CurrentColumn = grid.Columns[2];
        Assert.True(grid.BeginEdit());
        await TestApp.Until(() => grid.GetVisualDescendants().OfType<ComboBox>().Any());
        var servers = grid.GetVisualDescendants().OfType<ComboBox>().First();
        Assert.Equal(new[] { "Cloudflare", "Cloudflare Security", "Google", "Quad9", "AliDNS", "DNSPod" },
            servers.Items.Cast<DohServerOption>().Select(s => s.Name));
        servers.SelectedIndex = 3;
        grid.CommitEdit();

        vm.AddDohHostCommand.Execute(null);
        vm.AddDohHostCommand.Execute(null);
        vm.DeleteEntryCommand.Execute(null);
        Assert.Equal(2, vm.DohHostMappings.Count);
        vm.SaveDohHostsToJsonCommand.Execute(null);
        vm.ClearAllCommand.Execute(null);
        // Only one row comes back from the JSON file, so the blank row added above is not kept
        // across save and load.
        vm.LoadDohHostsFromJsonCommand.Execute(null);
        var loaded = Assert.Single(vm.DohHostMappings);
        Assert.Equal(("xvcf1.xboxlive.com", "downloads", "Quad9", true),
            (loaded.Domain, loaded.Note, loaded.DohServer!.Name, loaded.IsEnabled));
        Assert.Same(vm.DohServersMappings.Single(s => s.Name == "Quad9"), loaded.DohServer);
        dialog.Close();
    }
}
