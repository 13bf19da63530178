namespace XboxDownload.Models.Services;

public class DohServerOption
{
    public string Name { get; init; } = string.Empty;
    public override string ToString() => Name;
}
