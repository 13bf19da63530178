using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Headless;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.DependencyInjection;
using XboxDownload.ViewModels;
using XboxDownload.Views;
using XboxDownload.Views.Dialog;

[assembly: Avalonia.Headless.AvaloniaTestApplication(typeof(XboxDownload.Tests.TestApp))]
[assembly: Avalonia.Headless.AvaloniaTestIsolation(Avalonia.Headless.AvaloniaTestIsolationLevel.PerAssembly)]
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
[assembly: Xunit.TestCollectionOrderer(typeof(XboxDownload.Tests.ExitLast))]

namespace XboxDownload.Tests;

/// <summary>The program's App on the headless platform, with the desktop lifetime it starts with.</summary>
public static class TestApp
{
    private static readonly List<Window> Opened = [];

    public static AppBuilder BuildAvaloniaApp()
    {
        Window.WindowOpenedEvent.AddClassHandler(typeof(Window), (sender, _) => Opened.Add((Window)sender!));
        var builder = AppBuilder.Configure<App>().UseHeadless(new AvaloniaHeadlessPlatformOptions());
        // What SetupWithLifetime would set; the headless session sets the builder up itself.
        typeof(AppBuilder).GetField("_lifetime", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!
            .SetValue(builder, new ClassicDesktopStyleApplicationLifetime());
        return builder;
    }

    public static IClassicDesktopStyleApplicationLifetime Desktop =>
        (IClassicDesktopStyleApplicationLifetime)Application.Current!.ApplicationLifetime!;

    public static T Vm<T>() where T : class => Ioc.Default.GetRequiredService<T>();

    /// <summary>The main window that App made at start, shown, with the windows an earlier test left open closed:
    /// the headless platform keeps every shown window active, so they would own the next message box.</summary>
    public static MainWindow ShowMainWindow()
    {
        var window = (MainWindow)Desktop.MainWindow!;
        foreach (var other in Desktop.Windows.Where(w => w != window).ToList()) other.Close();
        window.Show();
        return window;
    }

    /// <summary>Shows the main window on the tab that holds the view T, and returns the view.</summary>
    public static T ShowTab<T>(string tabName) where T : Control
    {
        var window = ShowMainWindow();
        window.Find<TabItem>(tabName).IsSelected = true;
        Dispatcher.UIThread.RunJobs();
        return window.GetLogicalDescendants().OfType<T>().First();
    }

    /// <summary>Runs the UI's jobs until the condition holds; false after the time is up.</summary>
    public static async Task<bool> Until(Func<bool> condition, int seconds = 20)
    {
        for (var end = DateTime.Now.AddSeconds(seconds); DateTime.Now < end; await Task.Delay(20))
        {
            Dispatcher.UIThread.RunJobs();
            if (condition()) return true;
        }
        return false;
    }

    /// <summary>Waits for a window of type T to open and returns it.</summary>
    public static async Task<T> WaitWindow<T>() where T : Window =>
        await Until(() => Opened.OfType<T>().Any(w => w.IsVisible))
            ? Opened.OfType<T>().Last(w => w.IsVisible)
            : throw new TimeoutException(typeof(T).Name + " did not open");

    /// <summary>Waits for the message box, answers it (first button: OK/Yes) and returns its text.</summary>
    public static async Task<string> Answer(bool yes = true)
    {
        var box = await WaitWindow<MessageBox>();
        var text = box.GetLogicalDescendants().OfType<TextBlock>().First().Text!;
        var buttons = box.GetLogicalDescendants().OfType<Button>().ToList();
        (yes ? buttons[0] : buttons[^1]).RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        return text;
    }

    /// <summary>Waits until the browser stand-in (stubs/bin/xdg-open) has been given the URL.</summary>
    public static async Task<bool> BrowserOpened(string url)
    {
        var log = Environment.GetEnvironmentVariable("BROWSER_LOG")!;
        return await Until(() => System.IO.File.Exists(log) && System.IO.File.ReadAllLines(log).Contains(url), 5);
    }

    public static T Find<T>(this Control root, string name) where T : Control =>
        root.GetLogicalDescendants().OfType<T>().First(c => c.Name == name);
}


/// <summary>Exit shuts the dispatcher down, so its test runs after all others.</summary>
public class ExitLast : Xunit.v3.ITestCollectionOrderer
{
    public IReadOnlyCollection<T> OrderTestCollections<T>(IReadOnlyCollection<T> collections) where T : Xunit.Sdk.ITestCollection =>
        collections.OrderBy(c => c.TestCollectionDisplayName.Contains(nameof(ExitTests))).ToList();
}
