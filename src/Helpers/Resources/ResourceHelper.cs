/*
 * Switches the user interface language and theme at run time. Language texts come from Key=Value
 * asset files and are merged into the application's resources as one dictionary. That dictionary
 * is replaced on each switch, and the choice is stored in the settings.
 */
using System;
using System.IO;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Platform;
using Avalonia.Styling;

namespace XboxDownload.Helpers.Resources;

public static class ResourceHelper
{
    /// <summary>
    /// The dictionary this helper added, so the next switch removes only it and leaves other merged
    /// dictionaries in place.
    /// </summary>
    private static ResourceDictionary? _language;

    /// <summary>The text of a key in the current language; the key itself when there is none.</summary>
    public static string GetString(string key) =>
        Application.Current?.TryGetResource(key, null, out var value) == true && value is string text ? text : key;

    /// <summary>Replaces the language dictionary (Resources/Languages/{language}.txt, Key=Value lines).</summary>
    public static void SwitchLanguage(string language)
    {
        var dictionary = new ResourceDictionary();
        using var reader = new StreamReader(AssetLoader.Open(new Uri($"avares://XboxDownload/Resources/Languages/{language}.txt")));
        while (reader.ReadLine() is { } line)
        {
            var index = line.IndexOf('=');
            // Splits at the first '=', so "A=b=c" gives key A and value "b=c". Lines without '='
            // or starting with it are skipped, and a repeated key keeps its last value.
            if (index > 0) dictionary[line[..index]] = line[(index + 1)..];
        }
        var merged = Application.Current!.Resources.MergedDictionaries;
        if (_language is not null) merged.Remove(_language);
        // The old dictionary is removed before the new one is added, so lookups resolve through
        // the new texts.
        merged.Add(_language = dictionary);
        App.Settings.Language = language;
    }

    public static void SwitchTheme(string theme)
    {
        // Any name other than Light or Dark follows the system theme.
        Application.Current!.RequestedThemeVariant = theme switch
        {
            "Light" => ThemeVariant.Light,
            "Dark" => ThemeVariant.Dark,
            _ => ThemeVariant.Default
        };
        App.Settings.Theme = theme;
    }
}
