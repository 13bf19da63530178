using System;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.LogicalTree;
using Avalonia.Styling;
using XboxDownload.Models;
using XboxDownload.ViewModels;
using Xunit;

namespace XboxDownload.Tests;

public class MainWindowTests
{
    [AvaloniaFact]
    public void Start_OpensMainWindowWithTabs()
    {
        Assert.IsType<MainWindowViewModel>(TestApp.Desktop.MainWindow!.DataContext);
        var window = TestApp.ShowMainWindow();
        var tabs = window.GetLogicalDescendants().OfType<TabItem>().Where(t => t.IsVisible).Select(t => t.Header).ToList();
        var expected = new[] { "Services", "Speed test", "Host", "CDN", "Storage", "Store" }.ToList();
        if (OperatingSystem.IsWindows()) expected.Add("Tools");
        Assert.Equal(expected, tabs);
        Assert.Same(TestApp.Vm<ServiceViewModel>(), ((MainWindowViewModel)window.DataContext!).ServiceViewModel);
    }

    [AvaloniaFact]
    public void Language_SwitchesWindowTextsAndMarketNames()
    {
        var window = TestApp.ShowMainWindow();
        var vm = (MainWindowViewModel)window.DataContext!;
        try
        {
            vm.SwitchLanguageCommand.Execute("zh-Hans");
            Assert.Equal("服务", window.Find<TabItem>("TabServices").Header);
            Assert.Equal("阿根廷", vm.StoreViewModel.Markets[0].Name);
            vm.SwitchLanguageCommand.Execute("zh-Hant");
            Assert.Equal("服務", window.Find<TabItem>("TabServices").Header);
        }
        finally
        {
            vm.SwitchLanguageCommand.Execute("en-US");
        }
        Assert.Equal("Services", window.Find<TabItem>("TabServices").Header);
        Assert.Equal("Argentina", vm.StoreViewModel.Markets[0].Name);
    }

    [AvaloniaFact]
    public void Theme_SwitchesVariant()
    {
        var vm = TestApp.Vm<MainWindowViewModel>();
        vm.SwitchThemeCommand.Execute("Dark");
        Assert.Equal(ThemeVariant.Dark, Application.Current!.ActualThemeVariant);
        vm.SwitchThemeCommand.Execute("Light");
        Assert.Equal(ThemeVariant.Light, Application.Current.ActualThemeVariant);
        vm.SwitchThemeCommand.Execute("Default");
        Assert.Equal(ThemeVariant.Default, Application.Current.RequestedThemeVariant);
    }

}

public class ExitTests
{
    [AvaloniaFact]
    public void Exit_SavesSettingsThatTheNextStartReads()
    {
        var window = TestApp.ShowMainWindow();
        var vm = (MainWindowViewModel)window.DataContext!;
        vm.SwitchThemeCommand.Execute("Dark");
        vm.SwitchLanguageCommand.Execute("zh-Hant");
        vm.ExitCommand.Execute(null);
        vm.SwitchLanguageCommand.Execute("en-US");
        vm.SwitchThemeCommand.Execute("Default");

        Assert.False(window.IsVisible);
        var next = AppSettings.Load();
        Assert.Equal(("zh-Hant", "Dark"), (next.Language, next.Theme));
    }
}
