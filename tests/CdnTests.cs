using System.Linq;
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.LogicalTree;
using Avalonia.Threading;
using XboxDownload.ViewModels;
using XboxDownload.Views;
using Xunit;

namespace XboxDownload.Tests;

public class CdnTests
{
    [AvaloniaFact]
    public async Task SaveResetAndNextStart()
    {
        var view = TestApp.ShowTab<CdnView>("TabCdn");
        var window = TestApp.Desktop.MainWindow!;
        var vm = (CdnViewModel)view.DataContext!;
        Assert.Contains("xvcf1.xboxlive.com", vm.AkamaiHost1);

        vm.AkamaiCdnIp = "23.1.2.3, 2600:1406::1 nonsense";
        var save = vm.SaveAkamaiHostsCommand.ExecuteAsync(null);
        Assert.Contains("nonsense", await TestApp.Answer());
        await save;
        Dispatcher.UIThread.RunJobs();
        Assert.Same(view.Find<TextBox>("CdnIpAddressInput"), window.FocusManager!.GetFocusedElement());

        vm.AkamaiCdnIp = "23.1.2.3 2600:1406::1";
        vm.AkamaiHost2 = " a.example.com \n\nb.example.com";
        await vm.SaveAkamaiHostsCommand.ExecuteAsync(null);
        vm.AkamaiCdnIp = vm.AkamaiHost2 = "";
        vm.LoadAkamaiHostsCommand.Execute(null);
        Assert.Equal("23.1.2.3, 2600:1406::1", vm.AkamaiCdnIp);
        Assert.Equal(new[] { "a.example.com", "b.example.com" }, vm.AkamaiHost2.Split(System.Environment.NewLine));

        var next = new CdnViewModel();
        Assert.Equal(vm.AkamaiCdnIp, next.AkamaiCdnIp);
        Assert.Equal(vm.AkamaiHost2, next.AkamaiHost2);
    }
}
