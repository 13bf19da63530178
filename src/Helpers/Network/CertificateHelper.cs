/*
 * Makes and keeps the program's own root CA. The CA is created once as a PKCS#12 file in the
 * application data folder and loaded from there on later runs. It can be exported as PEM, and on
 * macOS or Linux it can be added to or removed from the system trust store with a platform tool.
 * Failures come back as message text rather than exceptions.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using XboxDownload.Helpers.Utilities;

namespace XboxDownload.Helpers.Network;

public static class CertificateHelper
{
    /// <summary>
    /// Used both in the certificate subject and as the file name in the Linux trust store.
    /// </summary>
    private const string Name = "XboxDownload";

    /// <summary>The program's own root CA, made once and kept in the application data folder.</summary>
    public static X509Certificate2 RootCertificate
    {
        // Nothing is cached: each read loads the file again, or creates it on the first read, and
        // returns a new certificate object.
        get
        {
            var path = CommonHelper.AppDataPath("RootCA.pfx");
            // Exportable keeps the private key exportable from the loaded certificate.
            if (File.Exists(path)) return X509CertificateLoader.LoadPkcs12FromFile(path, null, X509KeyStorageFlags.Exportable);
            using var key = RSA.Create(2048);
            var request = new CertificateRequest($"CN={Name} Root CA", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            // Marks it as a CA with no path length limit, as a critical extension.
            request.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
            // The key may only sign certificates and revocation lists.
            request.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.KeyCertSign | X509KeyUsageFlags.CrlSign, true));
            request.CertificateExtensions.Add(new X509SubjectKeyIdentifierExtension(request.PublicKey, false));
            // Valid from a day ago, so a clock running slightly behind still accepts it, for
            // twenty years.
            using var certificate = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(20));
            // The PKCS#12 export carries the private key and has no password, matching the null
            // password used when loading.
            File.WriteAllBytes(path, certificate.Export(X509ContentType.Pkcs12));
            // Reloading from the file gives the same result on this run as on later runs.
            return X509CertificateLoader.LoadPkcs12FromFile(path, null, X509KeyStorageFlags.Exportable);
        }
    }

    public static string RootCertificatePem => RootCertificate.ExportCertificatePem();

    /// <summary>
    /// Puts the root certificate into the trust store of Linux or macOS (the menu is not offered on Windows), or
    /// takes it out. Null on success, else the error.
    /// </summary>
    public static async Task<string?> SetTrustedAsync(bool install)
    {
        try
        {
            // The tools take a file path, so the public certificate is written as PEM beside the
            // PFX first.
            var pem = CommonHelper.AppDataPath("RootCA.crt");
            await File.WriteAllTextAsync(pem, RootCertificatePem);
            if (OperatingSystem.IsMacOS())
                return await RunAsync("security", install
                    ? $"add-trusted-cert -d -r trustRoot -k /Library/Keychains/System.keychain \"{pem}\""
                    : $"remove-trusted-cert -d \"{pem}\"");
            // On any other system the certificate goes to the standard Linux CA folder; removal
            // deletes it there and rebuilds the store with --fresh.
            var target = $"/usr/local/share/ca-certificates/{Name}.crt";
            if (install) File.Copy(pem, target, true);
            else File.Delete(target);
            return await RunAsync("update-ca-certificates", install ? "" : "--fresh");
        }
        catch (Exception ex)
        {
            return ex.Message;
        }
    }

    private static async Task<string?> RunAsync(string file, string arguments)
    {
        using var process = Process.Start(new ProcessStartInfo(file, arguments) { RedirectStandardError = true })!;
        // Reading standard error before waiting keeps the child from blocking on a full pipe.
        var error = await process.StandardError.ReadToEndAsync();
        await process.WaitForExitAsync();
        return process.ExitCode == 0 ? null : error;
    }
}
