using System;
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace XboxDownload.ViewModels.Dialog;

public partial class PriceComparisonDialogViewModel(StoreViewModel storeViewModel) : ObservableObject
{
    public event Action? RequestFocus;
    public string Title { get; } = string.Empty;
    public ObservableCollection<MarketMappingEntry> MarketMappings { get; } = [];

    [ObservableProperty] private MarketMappingEntry? _selectedMarket;
    [ObservableProperty] private string _convertedPrice = string.Empty, _useCurrencyCode = string.Empty;

    [RelayCommand] private void VisitWebsite() { }
    [RelayCommand] private void UpdateSelection(string action) { }
    [RelayCommand] private void Query() => RequestFocus?.Invoke();
    [RelayCommand] private void GetSystemCurrencyCode() { }
}

public partial class MarketMappingEntry : ObservableObject
{
    [ObservableProperty] private bool _isSelect;
    [ObservableProperty] private string _currency = string.Empty;
    [ObservableProperty] private double? _listPrice, _convertPrices, _exchangeRates;
    public string Market { get; init; } = string.Empty;
}
