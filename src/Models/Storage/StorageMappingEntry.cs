/*
 * Wraps a disk record as a table row, passing its fields through, showing the size as text such as
 * "1.5 GB", and carrying a mode that is empty by default.
 */
using XboxDownload.Helpers.Utilities;

namespace XboxDownload.Models.Storage;

public class StorageMappingEntry(DiskHelper.Disk disk, string mode = "")
{
    public DiskHelper.Disk Disk { get; } = disk;
    public int Index => Disk.Index;
    public string Model => Disk.Model;
    public string SerialNumber => Disk.SerialNumber;
    public string FormatSize => CommonHelper.FormatSize(Disk.Size);
    public string Mode { get; } = mode;
    public int Partitions => Disk.Partitions;
    public string DriveLetter => Disk.DriveLetter;
}
