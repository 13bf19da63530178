namespace XboxDownload.Models.Services;

/// <summary>A public DNS-over-HTTPS server; one behind Cloudflare can be reached through the Cloudflare proxy IP.</summary>
public class DohServerOption
{
    public string Name { get; init; } = string.Empty;
    public string Url { get; init; } = string.Empty;
    public bool IsCloudflare { get; init; }
    public override string ToString() => Name;
}
