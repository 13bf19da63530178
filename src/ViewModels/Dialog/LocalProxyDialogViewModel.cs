/*
 * Edits and persists the local proxy settings in LocalProxy.json: custom rules, chosen DoH
 * servers, third-party rules and certificate-check domains. The constructor loads the saved
 * settings, joins each string array into newline-separated text, and builds one DoH checkbox per
 * ServiceViewModel server. Every save command splits its text into trimmed non-empty lines and
 * validates them with CheckAsync. On success it writes a copy of _settings with only that section
 * replaced, so sections saved separately keep each other's values. Preset rule groups can be
 * toggled into the rule text, and downloaded third-party rules are converted to the same line
 * format.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.Json;
using System.Threading.Tasks;
using Avalonia.Platform.Storage;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using XboxDownload.Helpers.Network;
using XboxDownload.Helpers.Resources;
using XboxDownload.Helpers.Utilities;
using XboxDownload.Models.LocalProxy;
using XboxDownload.Views.Dialog;

namespace XboxDownload.ViewModels.Dialog;

public partial class LocalProxyDialogViewModel : ObservableObject
{
    private const string SettingsFile = "LocalProxy.json";
    /// <summary>
    /// Last written settings; Save replaces it, so later 'with' copies start from what was last
    /// written.
    /// </summary>
    private LocalProxySettings _settings;

    /// <summary>What the dialog saves: rules as lines "domain[,domain...]|IP[|SNI]", DoH server names, validated domains.</summary>
    public record LocalProxySettings(string[] Rules, string[] DohServers, string[] ThirdPartyRules, string[] CertDomains);

    public Action? CloseDialog { get; init; }
    public bool IsLinux { get; } = OperatingSystem.IsLinux();

    /// <summary>
    /// Preset rule groups; a group starts checked only when every one of its lines is among the
    /// saved rules.
    /// </summary>
    public ObservableCollection<ProxyModels> ProxyRules { get; } =
    [
        new() { Display = "Steam", Rules = ["steamcommunity.com,*.steamcommunity.com|23.45.180.10|steamcommunity.rmbgame.net"] },
        new() { Display = "GitHub", Rules = ["github.com,*.github.com|140.82.112.3", "*.githubusercontent.com|185.199.108.133"] },
        new() { Display = "Pixiv", Rules = ["pixiv.net,*.pixiv.net|210.140.131.224|pixivision.net"] }
    ];

    public ObservableCollection<DohModels> DohModelsMappings { get; } = [];

    public string CertDomain1Text { get; } = string.Join(Environment.NewLine,
        "*.xboxlive.com", "*.xbox.com", "*.microsoft.com", "*.playstation.net", "*.playstation.com", "*.nintendo.net");

    /// <summary>
    /// Only _doHServers has an initializer; the other three are assigned in the constructor.
    /// </summary>
    [ObservableProperty] private string _rulesText, _rules2Text, _certDomain2Text, _doHServers = string.Empty;
    [ObservableProperty] private int _selectionStart, _selectionEnd;

    public LocalProxyDialogViewModel(ServiceViewModel serviceViewModel)
    {
        _settings = CommonHelper.ReadJson<LocalProxySettings>(SettingsFile) ?? new([], [], [], []);
        _rulesText = string.Join(Environment.NewLine, _settings.Rules);
        _rules2Text = string.Join(Environment.NewLine, _settings.ThirdPartyRules);
        _certDomain2Text = string.Join(Environment.NewLine, _settings.CertDomains);
        var defaultServer = serviceViewModel.DefaultDohServer;
        foreach (var server in serviceViewModel.DohServers)
        {
            // The default server is always checked and cannot be unchecked (IsEnabled false);
            // other servers are checked when their name was saved.
            var model = new DohModels
            {
                Name = server.Name, IsEnabled = server != defaultServer,
                IsChecked = server == defaultServer || _settings.DohServers.Contains(server.Name)
            };
            // Any property change on a model triggers a recount, which keeps the DoHServers label
            // current as boxes are toggled.
            model.PropertyChanged += (_, _) => CountDohServers();
            DohModelsMappings.Add(model);
        }
        CountDohServers();
        // Compares against the saved rules, not the rule text currently being edited.
        foreach (var model in ProxyRules)
            model.IsChecked = model.Rules.All(_settings.Rules.Contains);
    }

    private void CountDohServers() => DoHServers =
        string.Format(ResourceHelper.GetString("Service.LocalProxy.DoHServers"), DohModelsMappings.Count(m => m.IsChecked));

    /// <summary>
    /// Trimming also removes the '\r' left by CRLF text. Blank lines are dropped, so the line
    /// numbers CheckAsync reports count non-empty lines only.
    /// </summary>
    private static string[] Lines(string text) =>
        text.Split('\n').Select(line => line.Trim()).Where(line => line.Length > 0).ToArray();

    /// <summary>
    /// A leading "*." is stripped before the check, so "*.github.com" is checked as github.com; a
    /// bare "*" or "*." fails.
    /// </summary>
    private static bool IsDomain(string name) =>
        Uri.CheckHostName(name.StartsWith("*.") ? name[2..] : name) == UriHostNameType.Dns;

    /// <summary>Tells the user of the first line that is not a rule; true when all are.</summary>
    private static async Task<bool> CheckAsync(string[] lines, Func<string, bool> isValid)
    {
        // bad is zero-based, so the message shows bad + 1; for example, the third line is reported
        // as 3.
        var bad = Array.FindIndex(lines, line => !isValid(line));
        if (bad < 0) return true;
        await MessageBox.ShowAsync(string.Format(ResourceHelper.GetString("Service.LocalProxy.RuleInvalid"), bad + 1, lines[bad]));
        return false;
    }

    private static bool IsRule(string line)
    {
        var parts = line.Split('|');
        return parts.Length is 2 or 3 && parts[0].Split(',').All(domain => IsDomain(domain.Trim())) &&
               IPAddress.TryParse(parts[1].Trim(), out _) && (parts.Length == 2 || IsDomain(parts[2].Trim()));
    }

    /// <summary>
    /// Assigns _settings first, then writes that same object.
    /// </summary>
    private void Save(LocalProxySettings settings) => CommonHelper.WriteJson(SettingsFile, _settings = settings);

    [RelayCommand]
    private void ApplyProxyRule(ProxyModels model)
    {
        // This group's lines are removed first, so unchecking deletes them and checking does not
        // duplicate them.
        var lines = Lines(RulesText).Where(line => !model.Rules.Contains(line)).ToList();
        RulesText = string.Join(Environment.NewLine, lines);
        if (!model.IsChecked) return;
        // The start of the appended block is the current length plus one separator when earlier
        // lines remain. For example, text "a" with a two-character newline gives a start of 3.
        var start = RulesText.Length + (lines.Count > 0 ? Environment.NewLine.Length : 0);
        RulesText = string.Join(Environment.NewLine, lines.Concat(model.Rules));
        // The selection spans the newly appended lines.
        SelectionStart = start;
        SelectionEnd = RulesText.Length;
    }

    [RelayCommand]
    private static void OpenUrl(string url) => CommonHelper.OpenUrl(url);

    [RelayCommand]
    private async Task DownloadRootCertificateAsync()
    {
        if (CommonHelper.ActiveWindow is not { } window) return;
        var file = await window.StorageProvider.SaveFilePickerAsync(new FilePickerSaveOptions { SuggestedFileName = "XboxDownload.crt" });
        // A cancelled picker or a file without a local path writes nothing.
        if (file?.TryGetLocalPath() is { } path) await SaveRootCertificateAsync(path);
    }

    /// <summary>Writes the program's root certificate (the one Options > Root certificate installs) as PEM.</summary>
    public static Task SaveRootCertificateAsync(string path) => File.WriteAllTextAsync(path, CertificateHelper.RootCertificatePem);

    [RelayCommand]
    private async Task SaveRulesAsync()
    {
        var rules = Lines(RulesText);
        // The checked DoH server names, including the forced default, are saved together with the
        // rules.
        if (await CheckAsync(rules, IsRule))
            Save(_settings with { Rules = rules, DohServers = DohModelsMappings.Where(m => m.IsChecked).Select(m => m.Name).ToArray() });
    }

    /// <summary>Downloads the Cealing-Host list: entries of [domains, SNI, IP].</summary>
    [RelayCommand]
    private async Task UpdateThirdPartyRulesAsync()
    {
        // A failed download gives null, which parses as "" and throws into the catch, as does any
        // malformed entry.
        var json = await HttpClientHelper.GetStringContentAsync("https://rules.example/Cealing-Host/Cealing-Host.json");
        try
        {
            Rules2Text = string.Join(Environment.NewLine, JsonDocument.Parse(json ?? "").RootElement.EnumerateArray().Select(entry =>
            {
                var sni = entry[1].ValueKind == JsonValueKind.String ? entry[1].GetString() : null;
                return string.Join(",", entry[0].EnumerateArray().Select(d => d.GetString())) + "|" + entry[2].GetString() +
                       (string.IsNullOrEmpty(sni) ? "" : "|" + sni);
            }));
        }
        catch (Exception)
        {
            // Rules2Text keeps its old text on failure, because it is assigned only after the
            // whole list converts.
            await MessageBox.ShowAsync(ResourceHelper.GetString("Service.LocalProxy.UpdateFailed"));
        }
    }

    [RelayCommand]
    private void ClearThirdPartyRules() => Rules2Text = string.Empty;

    [RelayCommand]
    private async Task SaveThirdPartyRulesAsync()
    {
        var rules = Lines(Rules2Text);
        // Third-party rules use the same line format and IsRule check as the custom rules.
        if (await CheckAsync(rules, IsRule)) Save(_settings with { ThirdPartyRules = rules });
    }

    [RelayCommand]
    private async Task SaveCertVerifyRulesAsync()
    {
        var domains = Lines(CertDomain2Text);
        // One domain per line, checked with IsDomain, so the "*." wildcard is allowed.
        if (await CheckAsync(domains, IsDomain)) Save(_settings with { CertDomains = domains });
    }
}
