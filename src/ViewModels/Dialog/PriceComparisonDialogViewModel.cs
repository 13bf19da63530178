/*
 * Compares a product's list price across Store markets and converts each price into one currency
 * the user picks. The constructor adds the markets from MarketBuilder.BuildMarket preselected and
 * those from BuildMarket2 unselected, and seeds the currency from the system region. QueryAsync
 * validates the code and fetches exchange rates with that code as base. It then queries the
 * catalog for every selected market in parallel and fills each row's currency, price and converted
 * value.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using XboxDownload.Helpers.Network;
using XboxDownload.Helpers.Resources;
using XboxDownload.Helpers.Utilities;
using XboxDownload.Models.Store;
using XboxDownload.Views.Dialog;

namespace XboxDownload.ViewModels.Dialog;

public partial class PriceComparisonDialogViewModel : ObservableObject
{
    private readonly StoreViewModel _storeViewModel;

    /// <summary>
    /// Raised when the currency code is rejected, so the view can put focus back on its input.
    /// </summary>
    public event Action? RequestFocus;
    public string Title { get; }
    public ObservableCollection<MarketMappingEntry> MarketMappings { get; } = [];

    [ObservableProperty] private MarketMappingEntry? _selectedMarket;
    [ObservableProperty] private string _convertedPrice = string.Empty, _useCurrencyCode = string.Empty;

    public PriceComparisonDialogViewModel(StoreViewModel storeViewModel)
    {
        _storeViewModel = storeViewModel;
        Title = storeViewModel.ProductTitle;
        foreach (var market in MarketBuilder.BuildMarket())
            MarketMappings.Add(new MarketMappingEntry(market) { IsSelect = true });
        foreach (var market in MarketBuilder.BuildMarket2())
            MarketMappings.Add(new MarketMappingEntry(market));
        GetSystemCurrencyCode();
        ConvertedPrice = string.Format(ResourceHelper.GetString("Store.PriceComparison.ConvertedPrice"), UseCurrencyCode);
    }

    [RelayCommand]
    private void VisitWebsite()
    {
        if (SelectedMarket is not null)
            CommonHelper.OpenUrl($"https://www.xbox.com/{SelectedMarket.Source.Code}/games/store/-/{_storeViewModel.ProductId}");
    }

    [RelayCommand]
    private void UpdateSelection(string action)
    {
        // "SelectAll" checks every row; any other action inverts each row's selection.
        foreach (var entry in MarketMappings)
            entry.IsSelect = action == "SelectAll" || !entry.IsSelect;
    }

    [RelayCommand]
    private void GetSystemCurrencyCode() => UseCurrencyCode = RegionInfo.CurrentRegion.ISOCurrencySymbol;

    [RelayCommand]
    private async Task QueryAsync()
    {
        // Trimmed and upper-cased before the three-letter check, so " usd" becomes USD.
        var code = UseCurrencyCode.Trim().ToUpperInvariant();
        if (!CurrencyRegex().IsMatch(code))
        {
            await MessageBox.ShowAsync(ResourceHelper.GetString("Store.PriceComparison.InvalidCurrency"));
            RequestFocus?.Invoke();
            return;
        }
        UseCurrencyCode = code;
        ConvertedPrice = string.Format(ResourceHelper.GetString("Store.PriceComparison.ConvertedPrice"), code);
        JsonElement rates = default;
        try
        {
            // A null download becomes "" and throws, as does a missing "rates" property; either
            // case is caught below and ends the query.
            rates = JsonDocument.Parse(await HttpClientHelper.GetStringContentAsync("https://open.er-api.com/v6/latest/" + code) ?? "")
                .RootElement.GetProperty("rates");
        }
        catch (Exception)
        {
            await MessageBox.ShowAsync(ResourceHelper.GetString("Store.PriceComparison.NoRates"));
            return;
        }
        await Task.WhenAll(MarketMappings.Where(entry => entry.IsSelect).Select(async entry =>
        {
            var product = await StoreViewModel.QueryCatalogAsync("?bigIds=" + _storeViewModel.ProductId, entry.Source);
            // Each row is reset first, so a market with no product keeps no stale values and shows
            // NotSold.
            entry.ListPrice = entry.ExchangeRates = entry.ConvertPrices = null;
            entry.Currency = ResourceHelper.GetString("Store.PriceComparison.NotSold");
            // Only a null product is handled here; the price comes from the first SKU's first
            // availability.
            if (product?.GetProperty("DisplaySkuAvailabilities")[0].GetProperty("Availabilities")[0]
                    .GetProperty("OrderManagementData").GetProperty("Price") is not { } price) return;
            entry.Currency = price.GetProperty("CurrencyCode").GetString()!;
            entry.ListPrice = price.GetProperty("ListPrice").GetDouble();
            // A currency missing from the rates leaves the exchange rate and converted price null,
            // while the list price still shows.
            if (rates.TryGetProperty(entry.Currency, out var rate))
            {
                // Inverting the base-to-market rate gives base units per market unit. For example,
                // with base USD and a CNY rate of 7.2, the factor is 0.1389, so a list price of 72
                // converts to 10.
                entry.ExchangeRates = 1 / rate.GetDouble();
                entry.ConvertPrices = entry.ListPrice * entry.ExchangeRates;
            }
        }));
    }

    [GeneratedRegex("^[A-Z]{3}$")]
    private static partial Regex CurrencyRegex();
}

public partial class MarketMappingEntry(Market market) : ObservableObject
{
    /// <summary>
    /// Row state; IsSelect decides whether QueryAsync queries this market.
    /// </summary>
    [ObservableProperty] private bool _isSelect;
    [ObservableProperty] private string _currency = string.Empty;
    [ObservableProperty] private double? _listPrice, _convertPrices, _exchangeRates;
    public Market Source { get; } = market;
    public string Market { get; } = $"{market.Name} ({market.Region})";
}
