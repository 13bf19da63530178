using System.IO;
using System.Threading.Tasks;
using Avalonia.Headless.XUnit;
using Avalonia.Input.Platform;
using XboxDownload.ViewModels;
using XboxDownload.ViewModels.Dialog;
using XboxDownload.Views.Dialog;
using Xunit;

namespace XboxDownload.Tests;

public class MenuTests
{
    [AvaloniaFact]
    public async Task CheckUpdate_OffersNewestReleaseAndOpensItsPage()
    {
        var vm = (MainWindowViewModel)TestApp.ShowMainWindow().DataContext!;
        var check = vm.CheckUpdateCommand.ExecuteAsync(null);
        Assert.Contains("3.1.0", await TestApp.Answer(yes: true));
        await check;
        Assert.True(await TestApp.BrowserOpened("https://github.com/dortalio/XboxDownload/releases/tag/v3.1.0"));
    }

    [AvaloniaFact]
    public async Task Download_OpensUrlInBrowser()
    {
        var vm = TestApp.Vm<MainWindowViewModel>();
        vm.AppDownloadCommand.Execute("https://github.com/dortalio/XboxDownload/releases");
        Assert.True(await TestApp.BrowserOpened("https://github.com/dortalio/XboxDownload/releases"));
    }

    [AvaloniaFact]
    public async Task About_ShowsVersionOpensProjectAndCopiesAddress()
    {
        var dialog = new AboutDialog();
        dialog.Show();
        var vm = (AboutDialogViewModel)dialog.DataContext!;
        Assert.Equal("v3.0.0", vm.Version);
        Assert.False(vm.IsChineseUser);
        vm.OpenUrlCommand.Execute(null);
        Assert.True(await TestApp.BrowserOpened(vm.Project));
        await vm.CopyCommand.ExecuteAsync(null);
        Assert.Equal("TExampleDonationAddress0000000000000", await dialog.Clipboard!.TryGetTextAsync());

        TestApp.Vm<MainWindowViewModel>().SwitchLanguageCommand.Execute("zh-Hans");
        try
        {
            Assert.True(new AboutDialogViewModel().IsChineseUser);
        }
        finally
        {
            TestApp.Vm<MainWindowViewModel>().SwitchLanguageCommand.Execute("en-US");
        }
    }

    [AvaloniaFact]
    public async Task RootCertificate_InstallsAndUninstalls()
    {
        var vm = (MainWindowViewModel)TestApp.ShowMainWindow().DataContext!;
        const string installed = "/usr/local/share/ca-certificates/XboxDownload.crt";
        try
        {
            var install = vm.InstallRootCertificateCommand.ExecuteAsync(null);
            Assert.Equal("The root certificate was installed.", await TestApp.Answer());
            await install;
            Assert.True(File.Exists(installed));
        }
        finally
        {
            var uninstall = vm.UninstallRootCertificateCommand.ExecuteAsync(null);
            Assert.Equal("The root certificate was uninstalled.", await TestApp.Answer());
            await uninstall;
        }
        Assert.False(File.Exists(installed));
    }

    [AvaloniaFact]
    public void StartupSettings_SaveCloses()
    {
        var dialog = new StartupSettingsDialog();
        dialog.Show();
        ((StartupSettingsDialogViewModel)dialog.DataContext!).SaveSettingsCommand.Execute(null);
        Assert.False(dialog.IsVisible);
    }
}
