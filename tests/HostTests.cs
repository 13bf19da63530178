using System.Linq;
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Interactivity;
using XboxDownload.ViewModels;
using XboxDownload.ViewModels.Dialog;
using XboxDownload.Views;
using XboxDownload.Views.Dialog;
using Xunit;

namespace XboxDownload.Tests;

public class HostTests
{
    private static async Task<T> OpenFromHost<T>(string button) where T : Window
    {
        var view = TestApp.ShowTab<HostView>("TabHost");
        view.Find<Button>(button).RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        return await TestApp.WaitWindow<T>();
    }

    [AvaloniaFact]
    public async Task Import_AddsOneRulePerNameAndSkipsBadLines()
    {
        var host = TestApp.Vm<HostViewModel>();
        host.HostMappings.Clear();
        host.AddRule("b.example.com", "192.0.2.9");
        var dialog = await OpenFromHost<ImportHostDialog>("ImportButton");
        var vm = (ImportHostDialogViewModel)dialog.DataContext!;
        vm.Content = "# comment\nnot-an-ip a.example.com\n";
        var confirm = vm.ConfirmCommand.ExecuteAsync(null);
        Assert.StartsWith("No valid line", await TestApp.Answer());
        await confirm;
        Assert.True(dialog.IsVisible);

        vm.Content += "192.0.2.1 a.example.com b.example.com # two names\r\n2001:db8::1\tc.example.com";
        await vm.ConfirmCommand.ExecuteAsync(null);
        Assert.False(dialog.IsVisible);
        Assert.Equal(new[] { "b.example.com 192.0.2.1", "a.example.com 192.0.2.1", "c.example.com 2001:db8::1" },
            host.HostMappings.Select(e => $"{e.HostName} {e.Ip}"));
    }

    [AvaloniaFact]
    public async Task Resolve_QueriesSelectedServersChoosesAndConfirms()
    {
        var dialog = await OpenFromHost<ResolveDomainDialog>("ResolveButton");
        var vm = (ResolveDomainDialogViewModel)dialog.DataContext!;
        vm.HostnameToResolve = "bad host";
        var query = vm.QueryAsync();
        await TestApp.Answer();
        await query;
        Assert.True(await TestApp.Until(() => dialog.FocusManager!.GetFocusedElement() == dialog.Find<TextBox>("Host")));

        vm.UpdateSelectionCommand.Execute("InvertSelection");
        var cloudflare = vm.ResolveHostMappings[0];
        var google = vm.ResolveHostMappings.Single(r => r.Name == "Google");
        cloudflare.IsSelect = google.IsSelect = true;
        vm.UpdateSelectionCommand.Execute("ToggleProxy");
        Assert.True(cloudflare.UseProxy && !google.UseProxy);
        App.Settings.DohServerProxyIp = "127.0.0.1";
        vm.HostnameToResolve = "www.xbox.com";
        vm.PreferIPv6 = true;
        await vm.QueryCommand.ExecuteAsync(null);
        Assert.Equal("2600:1406:3a00::17c4:ac8a", cloudflare.ResolvedIp);
        Assert.Equal("United States Virginia Ashburn Akamai", google.Location);
        Assert.NotNull(google.Delay);
        vm.PreferIPv6 = false;
        await vm.QueryCommand.ExecuteAsync(null);
        Assert.Equal("23.45.180.10, 23.45.180.11", google.ResolvedIp);
        Assert.Equal("", vm.ResolveHostMappings[3].ResolvedIp);

        vm.ConfirmCommand.Execute(null);
        Assert.True(await TestApp.Until(() => dialog.FocusManager!.GetFocusedElement() == dialog.Find<TextBox>("Ip")));
        vm.SelectedItem = google;
        vm.SetIpForHostCommand.Execute(google);
        Assert.Equal("23.45.180.10", vm.ResolveIp);
        vm.ConfirmCommand.Execute(null);
        Assert.False(dialog.IsVisible);
        Assert.Contains(TestApp.Vm<HostViewModel>().HostMappings, e => e.HostName == "www.xbox.com" && e.Ip == "23.45.180.10");
        App.Settings.DohServerProxyIp = "";
    }

    [AvaloniaFact]
    public void SaveAndReset_KeepRules()
    {
        var vm = (HostViewModel)TestApp.ShowTab<HostView>("TabHost").DataContext!;
        vm.HostMappings.Clear();
        vm.AddRule("x.example.com", "192.0.2.5", "note");
        vm.AddRule("X.example.com", "192.0.2.6");
        vm.SaveHostsCommand.Execute(null);
        vm.HostMappings.Clear();
        vm.LoadHostsCommand.Execute(null);
        var entry = Assert.Single(vm.HostMappings);
        Assert.Equal(("X.example.com", "192.0.2.6", true), (entry.HostName, entry.Ip, entry.IsEnabled));
        Assert.Single(new HostViewModel().HostMappings);
    }
}
