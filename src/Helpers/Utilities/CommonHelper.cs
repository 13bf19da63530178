using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.Json;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;

namespace XboxDownload.Helpers.Utilities;

public static class CommonHelper
{
    private static readonly JsonSerializerOptions JsonOptions = new() { WriteIndented = true };

    /// <summary>The active window of the program (the last opened, where several report active), else its main window: the owner of dialogs and pickers.</summary>
    public static Window? ActiveWindow =>
        Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop
            ? desktop.Windows.LastOrDefault(window => window.IsActive) ?? desktop.MainWindow
            : null;

    /// <summary>Shows a dialog over the window of a control; being async void, it writes out its own errors.</summary>
    public static async void ShowOver(this Window dialog, Control owner)
    {
        try
        {
            if (TopLevel.GetTopLevel(owner) is Window window)
                await dialog.ShowDialog(window);
        }
        catch (Exception ex)
        {
            Console.WriteLine($"Error in show dialog: {ex}");
        }
    }

    /// <summary>The path of a file in the program's folder under the user's application data.</summary>
    public static string AppDataPath(string fileName)
    {
        var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "XboxDownload");
        Directory.CreateDirectory(folder);
        return Path.Combine(folder, fileName);
    }

    /// <summary>Default when the file is missing or unreadable.</summary>
    public static T? ReadJson<T>(string fileName)
    {
        try
        {
            return JsonSerializer.Deserialize<T>(File.ReadAllText(AppDataPath(fileName)));
        }
        catch (Exception)
        {
            return default;
        }
    }

    public static void WriteJson<T>(string fileName, T value) =>
        File.WriteAllText(AppDataPath(fileName), JsonSerializer.Serialize(value, JsonOptions));

    /// <summary>A byte count in readable units, such as 1.50 GB.</summary>
    public static string FormatSize(double bytes)
    {
        string[] units = ["B", "KB", "MB", "GB", "TB", "PB"];
        var unit = 0;
        for (; bytes >= 1024 && unit < units.Length - 1; unit++) bytes /= 1024;
        return $"{bytes:0.##} {units[unit]}";
    }

    /// <summary>Opens a URL in the default browser.</summary>
    public static void OpenUrl(string url)
    {
        if (OperatingSystem.IsWindows())
            Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
        else
            Process.Start(OperatingSystem.IsMacOS() ? "open" : "xdg-open", url);
    }
}
