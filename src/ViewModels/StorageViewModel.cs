using System;
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using XboxDownload.Models.Storage;

namespace XboxDownload.ViewModels;

public partial class StorageViewModel : ObservableObject
{
    public bool IsWindows { get; } = OperatingSystem.IsWindows();
    public ObservableCollection<StorageMappingEntry> StorageMappings { get; } = [];

    [ObservableProperty] private StorageMappingEntry? _selectedEntry;
    [ObservableProperty] private bool _isEnablePcMode, _isEnableXboxMode, _isCopyContentId, _isRename, _isProductId2;
    [ObservableProperty] private string _downloadUrl = string.Empty, _filePath = string.Empty, _contentId = string.Empty,
        _productId = string.Empty, _productId2 = string.Empty, _buildId = string.Empty, _fileTimeCreated = string.Empty,
        _driveSize = string.Empty, _packageVersion = string.Empty;

    [RelayCommand] private void ConvertStorage(string mode) { }
    [RelayCommand] private void Scan() { }
    [RelayCommand] private void OpenUrl(string page) { }
    [RelayCommand] private void ProcessDownload() { }
    [RelayCommand] private void OpenFile() { }
    [RelayCommand] private void CopyContentId() { }
    [RelayCommand] private void Rename() { }
    [RelayCommand] private void QueryContentId(string productId) { }
}
