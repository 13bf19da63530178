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
using XboxDownload.Models.Store;

namespace XboxDownload.ViewModels;

public partial class StoreViewModel : ObservableObject
{
    private const string Catalog = "https://displaycatalog.mp.microsoft.com/v7.0/";

    public ObservableCollection<Market> Markets { get; } = [];
    public ObservableCollection<StoreSearchResult> SearchResults { get; } = [];

    [ObservableProperty] private Market? _selectedMarket;
    [ObservableProperty] private StoreSearchResult? _selectedResult;
    [ObservableProperty] private string _query = string.Empty, _productTitle = string.Empty, _productId = string.Empty;

    public StoreViewModel() => LoadMarkets();

    /// <summary>Rebuilds the market list, so that its names follow the current language.</summary>
    public void LoadMarkets()
    {
        // Read before Clear, since clearing can drop the current selection.
        var code = SelectedMarket?.Code;
        Markets.Clear();
        foreach (var market in MarketBuilder.BuildMarket()) Markets.Add(market);
        // Order: the previous market, then the system region's market, then en-US, which must
        // exist in the list.
        SelectedMarket = Markets.FirstOrDefault(m => m.Code == code)
                         ?? Markets.FirstOrDefault(m => m.Region == RegionInfo.CurrentRegion.TwoLetterISORegionName)
                         ?? Markets.First(m => m.Code == "en-US");
    }

    /// <summary>The catalog's first product for a query in a market, or null.</summary>
    public static async Task<JsonElement?> QueryCatalogAsync(string query, Market market)
    {
        var json = await HttpClientHelper.GetStringContentAsync(
            $"{Catalog}products{query}&market={market.Region}&languages={market.Code},neutral");
        try
        {
            var products = JsonDocument.Parse(json ?? "").RootElement.GetProperty("Products");
            // Only the first product is returned; an empty list gives null.
            return products.GetArrayLength() > 0 ? products[0] : null;
        }
        catch (Exception)
        {
            // A missing or malformed reply gives null rather than an error.
            return null;
        }
    }

    [RelayCommand]
    private async Task SearchAsync()
    {
        var query = Query.Trim();
        if (query.Length == 0 || SelectedMarket is not { } market) return;
        // Twelve letters or digits are taken as a product ID and loaded directly, upper-cased.
        if (ProductIdRegex().IsMatch(query))
        {
            await LoadProductAsync(query.ToUpperInvariant());
            return;
        }
        SearchResults.Clear();
        var json = await HttpClientHelper.GetStringContentAsync(
            $"{Catalog}productFamilies/autosuggest?market={market.Region}&languages={market.Code}&query={Uri.EscapeDataString(query)}&mediaType=games,apps");
        // A failed request leaves the results empty.
        if (json is null) return;
        foreach (var family in JsonDocument.Parse(json).RootElement.GetProperty("Results").EnumerateArray())
        foreach (var product in family.GetProperty("Products").EnumerateArray())
        {
            var result = new StoreSearchResult
            {
                Title = product.GetProperty("Title").GetString()!,
                ProductId = product.GetProperty("ProductId").GetString()!
            };
            SearchResults.Add(result);
            // Icons load in the background; the catalog's icon value lacks a scheme, so "https:"
            // is prefixed.
            _ = result.LoadIconFromUrlAsync("https:" + product.GetProperty("Icon").GetString());
        }
    }

    partial void OnSelectedResultChanged(StoreSearchResult? value)
    {
        // Not awaited; a later selection can start a second load while the first is running.
        if (value is not null) _ = LoadProductAsync(value.ProductId);
    }

    /// <summary>Loads a product of the Store's catalog, in the chosen market, by its product ID.</summary>
    public async Task LoadProductAsync(string productId)
    {
        // Cleared first so a failed lookup shows no product and the price dialog has no ID to use.
        ProductId = ProductTitle = string.Empty;
        if (await QueryCatalogAsync("?bigIds=" + productId, SelectedMarket!) is not { } product) return;
        ProductTitle = product.GetProperty("LocalizedProperties")[0].GetProperty("ProductTitle").GetString()!;
        // Set last, only once the title has been read.
        ProductId = productId;
    }

    [GeneratedRegex("^[0-9A-Za-z]{12}$")]
    private static partial Regex ProductIdRegex();
}
