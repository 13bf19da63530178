using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.LogicalTree;
using XboxDownload.Models.LocalProxy;
using XboxDownload.ViewModels;
using XboxDownload.ViewModels.Dialog;
using XboxDownload.Views.Dialog;
using Xunit;

namespace XboxDownload.Tests;

public class LocalProxyTests
{
    private static async Task<(LocalProxyDialog, LocalProxyDialogViewModel)> Open()
    {
        var dialog = await ServiceTests.OpenFromServices<LocalProxyDialog>("LocalProxyButton");
        return (dialog, (LocalProxyDialogViewModel)dialog.DataContext!);
    }

    [AvaloniaFact]
    public async Task LocalRules_SavedAndBadLineRefused()
    {
        var (dialog, vm) = await Open();
        vm.RulesText = "xbox.com,*.xbox.com|23.45.180.10\n\nexample.com|2600:1406::1|sni.example.com";
        await vm.SaveRulesCommand.ExecuteAsync(null);
        vm.RulesText += "\nexample.org|not-an-ip";
        var save = vm.SaveRulesCommand.ExecuteAsync(null);
        Assert.Equal("Line 3 is not a valid rule: example.org|not-an-ip", await TestApp.Answer());
        await save;
        dialog.Close();

        (dialog, vm) = await Open();
        Assert.Equal(new[] { "xbox.com,*.xbox.com|23.45.180.10", "example.com|2600:1406::1|sni.example.com" },
            vm.RulesText.Split(Environment.NewLine));
        dialog.Close();
    }

    [AvaloniaFact]
    public async Task ProxyRule_AppendsSelectsAndRemovesServiceLines()
    {
        var (dialog, vm) = await Open();
        vm.RulesText = "a.example.com|192.0.2.1";
        var github = vm.ProxyRules.Single(m => m.Display == "GitHub");
        var checkBox = dialog.GetLogicalDescendants().OfType<CheckBox>().First(c => c.DataContext == github);
        checkBox.IsChecked = true;
        checkBox.Command!.Execute(checkBox.CommandParameter);
        var added = string.Join(Environment.NewLine, github.Rules);
        Assert.Equal("a.example.com|192.0.2.1" + Environment.NewLine + added, vm.RulesText);
        Assert.Equal(added, vm.RulesText[vm.SelectionStart..vm.SelectionEnd]);

        checkBox.IsChecked = false;
        checkBox.Command.Execute(checkBox.CommandParameter);
        Assert.Equal("a.example.com|192.0.2.1", vm.RulesText);
        dialog.Close();
    }

    [AvaloniaFact]
    public async Task DohServers_DefaultFixedAndChoiceSaved()
    {
        var (dialog, vm) = await Open();
        var first = vm.DohModelsMappings[0];
        Assert.True(first.IsChecked && !first.IsEnabled);
        foreach (var model in vm.DohModelsMappings.Skip(1)) model.IsChecked = model.Name == "Google";
        Assert.Equal("DoH servers (2 chosen)", vm.DoHServers);
        vm.RulesText = "";
        await vm.SaveRulesCommand.ExecuteAsync(null);
        dialog.Close();

        (dialog, vm) = await Open();
        Assert.Equal(new[] { "Cloudflare", "Google" }, vm.DohModelsMappings.Where(m => m.IsChecked).Select(m => m.Name));
        dialog.Close();
    }

    [AvaloniaFact]
    public async Task RootCertificate_SavedAsPem()
    {
        var (dialog, vm) = await Open();
        Assert.Equal(OperatingSystem.IsLinux(), vm.IsLinux);
        var path = Path.GetTempFileName();
        await LocalProxyDialogViewModel.SaveRootCertificateAsync(path);
        var saved = System.Security.Cryptography.X509Certificates.X509Certificate2.CreateFromPem(await File.ReadAllTextAsync(path));
        Assert.Equal(XboxDownload.Helpers.Network.CertificateHelper.RootCertificate.Thumbprint, saved.Thumbprint);
        dialog.Close();
    }

    [AvaloniaFact]
    public async Task ThirdPartyRules_UpdateClearSave()
    {
        var (dialog, vm) = await Open();
        await vm.UpdateThirdPartyRulesCommand.ExecuteAsync(null);
        Assert.Equal(new[] { "*.pixiv.net,pixiv.net|210.140.131.224|pixivision.net", "*.wikipedia.org,wikipedia.org|185.15.59.224",
            "archive.org|207.241.224.2" }, vm.Rules2Text.Split(Environment.NewLine));
        await vm.SaveThirdPartyRulesCommand.ExecuteAsync(null);
        vm.ClearThirdPartyRulesCommand.Execute(null);
        Assert.Equal("", vm.Rules2Text);
        dialog.Close();

        (dialog, vm) = await Open();
        Assert.StartsWith("*.pixiv.net", vm.Rules2Text);
        dialog.Close();
    }

    [AvaloniaFact]
    public async Task CertificateDomains_SavedWithWildcardsAndBadOneRefused()
    {
        var (dialog, vm) = await Open();
        Assert.Contains("*.xboxlive.com", vm.CertDomain1Text);
        vm.CertDomain2Text = "*.example.com\nbad domain";
        var save = vm.SaveCertVerifyRulesCommand.ExecuteAsync(null);
        Assert.Equal("Line 2 is not a valid rule: bad domain", await TestApp.Answer());
        await save;
        vm.CertDomain2Text = "*.example.com\nexample.org";
        await vm.SaveCertVerifyRulesCommand.ExecuteAsync(null);
        dialog.Close();

        (dialog, vm) = await Open();
        Assert.Equal("*.example.com" + Environment.NewLine + "example.org", vm.CertDomain2Text);
        dialog.Close();
    }
}
