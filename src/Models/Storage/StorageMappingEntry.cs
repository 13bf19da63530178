namespace XboxDownload.Models.Storage;

public class StorageMappingEntry
{
    public int Index { get; init; }
    public string Model { get; init; } = string.Empty;
    public string SerialNumber { get; init; } = string.Empty;
    public string FormatSize { get; init; } = string.Empty;
    public string Mode { get; init; } = string.Empty;
    public int Partitions { get; init; }
    public string DriveLetter { get; init; } = string.Empty;
}
