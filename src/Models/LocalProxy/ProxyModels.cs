/*
 * Checkable list rows: a display text with its rules, and a named entry that can be disabled. Only
 * IsChecked raises change notifications; the rest is set at creation.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace XboxDownload.Models.LocalProxy;

public partial class ProxyModels : ObservableObject
{
    [ObservableProperty] private bool _isChecked;
    public string Display { get; init; } = string.Empty;
    public string[] Rules { get; init; } = [];
}

public partial class DohModels : ObservableObject
{
    [ObservableProperty] private bool _isChecked;
    public string Name { get; init; } = string.Empty;
    public bool IsEnabled { get; init; } = true;
}
