using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Runtime.Versioning;
using System.Threading.Tasks;

namespace XboxDownload.Helpers.Utilities;

/// <summary>Physical disks on Windows (management queries, diskpart) and their first sector's boot signature.</summary>
public static class DiskHelper
{
    public record Disk(int Index, string Model, string SerialNumber, string InterfaceType, ulong Size, int Partitions, string DriveLetter, string PartitionScheme)
    {
        public string DevicePath => $@"\\.\PhysicalDrive{Index}";
        public bool IsSystem => DriveLetter.Contains(Environment.GetEnvironmentVariable("SystemDrive") ?? "C:");
    }

    /// <summary>The disk drives that the WQL condition selects, with their partitions' scheme and drive letters.</summary>
    [SupportedOSPlatform("windows")]
    public static List<Disk> GetDisks(string condition = "")
    {
        using var drives = new ManagementObjectSearcher("SELECT * FROM Win32_DiskDrive " + condition);
        return drives.Get().Cast<ManagementObject>().Select(drive =>
        {
            var deviceId = drive["DeviceID"].ToString()!.Replace(@"\", @"\\");
            var partitions = Associators($"Win32_DiskDrive.DeviceID='{deviceId}'", "Win32_DiskDriveToDiskPartition");
            var letters = partitions.SelectMany(p => Associators($"Win32_DiskPartition.DeviceID='{p["DeviceID"]}'", "Win32_LogicalDiskToPartition"))
                .Select(l => l["DeviceID"].ToString());
            var scheme = partitions.Select(p => p["Type"]?.ToString()?.StartsWith("GPT") == true ? "GPT" : "MBR").FirstOrDefault() ?? "";
            return new Disk(Convert.ToInt32(drive["Index"]), $"{drive["Model"]}", $"{drive["SerialNumber"]}".Trim(),
                $"{drive["InterfaceType"]}", Convert.ToUInt64(drive["Size"] ?? 0UL),
                Convert.ToInt32(drive["Partitions"] ?? 0), string.Join(" ", letters), scheme);
        }).OrderBy(d => d.Index).ToList();
    }

    [SupportedOSPlatform("windows")]
    private static List<ManagementObject> Associators(string path, string assocClass)
    {
        using var searcher = new ManagementObjectSearcher($"ASSOCIATORS OF {{{path}}} WHERE AssocClass = {assocClass}");
        return searcher.Get().Cast<ManagementObject>().ToList();
    }

    /// <summary>The diskpart script that empties a disk and makes one formatted partition with a drive letter.</summary>
    public static string BuildDiskpartScript(int index, string partitionScheme, string label) =>
        $"select disk {index}\nclean\nconvert {partitionScheme.ToLowerInvariant()}\ncreate partition primary\n" +
        $"format fs=ntfs quick label=\"{label}\"\nassign\n";

    /// <summary>Runs a diskpart script; null on success, else its output.</summary>
    public static async Task<string?> RunDiskpartAsync(string script)
    {
        var file = Path.GetTempFileName();
        await File.WriteAllTextAsync(file, script);
        using var process = Process.Start(new ProcessStartInfo("diskpart.exe", $"/s \"{file}\"")
            { RedirectStandardOutput = true, CreateNoWindow = true })!;
        var output = await process.StandardOutput.ReadToEndAsync();
        await process.WaitForExitAsync();
        File.Delete(file);
        return process.ExitCode == 0 ? null : output;
    }

    /// <summary>"PC" for the boot signature 55 AA at 0x1FE of the first sector, "Xbox" for 99 CC, else (or unreadable) null.</summary>
    public static string? ReadMode(string devicePath)
    {
        var sector = new byte[512];
        try
        {
            using var stream = new FileStream(devicePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            stream.ReadExactly(sector);
        }
        catch (Exception)
        {
            return null;
        }
        return (sector[0x1FE], sector[0x1FF]) switch
        {
            (0x55, 0xAA) => "PC",
            (0x99, 0xCC) => "Xbox",
            _ => null
        };
    }

    /// <summary>Writes the boot signature of a mode into the first sector.</summary>
    public static void WriteMode(string devicePath, string mode)
    {
        var sector = new byte[512];
        using var stream = new FileStream(devicePath, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite);
        stream.ReadExactly(sector);
        (sector[0x1FE], sector[0x1FF]) = mode == "PC" ? ((byte)0x55, (byte)0xAA) : ((byte)0x99, (byte)0xCC);
        stream.Position = 0;
        stream.Write(sector);
    }
}
