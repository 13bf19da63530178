/*
 * Tests the Store tab's search, product loading and price comparison in the en-US market that
 * OpenStore selects. Results, icons and product details load asynchronously, so checks that depend
 * on them wait with TestApp.Until. The price test opens the comparison dialog from the view's last
 * button and then drives its view model directly.
 */
using System.Linq;
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;
using XboxDownload.ViewModels;
using XboxDownload.ViewModels.Dialog;
using XboxDownload.Views;
using XboxDownload.Views.Dialog;
using Xunit;

namespace XboxDownload.Tests;

public class StoreTests
{
    private static StoreViewModel OpenStore(out StoreView view)
    {
        view = TestApp.ShowTab<StoreView>("TabStore");
        var vm = (StoreViewModel)view.DataContext!;
        vm.SelectedMarket = vm.Markets.Single(m => m.Code == "en-US");
        return vm;
    }

    [AvaloniaFact]
    public async Task Search_ListsResultsWithIcons()
    {
        var vm = OpenStore(out _);
        vm.Query = "forza";
        await vm.SearchCommand.ExecuteAsync(null);
        Assert.Equal(new[] { "Forza Horizon 4", "Forza Horizon 5" }, vm.SearchResults.Select(r => r.Title));
        // Icons arrive after the search returns, so the test waits until every result has a
        // bitmap.
        Assert.True(await TestApp.Until(() => vm.SearchResults.All(r => r.IconBitmap is not null)));

        // A blank query runs no search and leaves the two earlier results in place.
        vm.Query = "  ";
        await vm.SearchCommand.ExecuteAsync(null);
        Assert.Equal(2, vm.SearchResults.Count);
    }

    [AvaloniaFact]
    public async Task Product_LoadsFromResultAndFromProductId()
    {
        var vm = OpenStore(out _);
        vm.Query = "horizon 5";
        await vm.SearchCommand.ExecuteAsync(null);
        vm.SelectedResult = vm.SearchResults[0];
        Assert.True(await TestApp.Until(() => vm.ProductId == "9PNJXVCVWD4K"));
        Assert.Equal("Forza Horizon 5", vm.ProductTitle);

        // A query that is a product ID loads that product directly, and the lowercase ID comes
        // back upper-cased.
        vm.Query = "9mz11kt5klp6";
        await vm.SearchCommand.ExecuteAsync(null);
        Assert.Equal(("9MZ11KT5KLP6", "Halo Infinite"), (vm.ProductId, vm.ProductTitle));
    }

    [AvaloniaFact]
    public async Task PriceComparison_ConvertsSelectedMarkets()
    {
        var vm = OpenStore(out var view);
        await vm.LoadProductAsync("9NBLGGH4R315");
        view.GetLogicalDescendants().OfType<Button>().Last().RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        var dialog = await TestApp.WaitWindow<PriceComparisonDialog>();
        var dvm = (PriceComparisonDialogViewModel)dialog.DataContext!;
        Assert.Equal("Forza Horizon 4", dvm.Title);
        // The dialog lists 72 markets, and 42 of them start selected.
        Assert.Equal(42 + 30, dvm.MarketMappings.Count);
        Assert.Equal(42, dvm.MarketMappings.Count(m => m.IsSelect));

        // The dialog rejects this currency code with a message and moves focus to the currency
        // box.
        dvm.UseCurrencyCode = "E1";
        var query = dvm.QueryCommand.ExecuteAsync(null);
        await TestApp.Answer();
        await query;
        Assert.True(await TestApp.Until(() => dialog.FocusManager!.GetFocusedElement() == dialog.Find<TextBox>("CurrencyTextBox")));

        // Lowercase codes are accepted and shown upper-cased.
        dvm.UseCurrencyCode = "eur";
        await dvm.QueryCommand.ExecuteAsync(null);
        Assert.Equal("Price in EUR", dvm.ConvertedPrice);
        var us = dvm.MarketMappings.Single(m => m.Market == "United States (US)");
        Assert.Equal(("USD", 59.99), (us.Currency, us.ListPrice));
        // The US list price is converted at 0.92 and compared to two decimal places.
        Assert.Equal(59.99 * 0.92, us.ConvertPrices!.Value, 2);
        // A market where the product is not sold keeps a null list price.
        var russia = dvm.MarketMappings.Single(m => m.Source.Region == "RU");
        Assert.Equal(("Not sold here", null), (russia.Currency, russia.ListPrice));
        Assert.Null(dvm.MarketMappings.Last().ListPrice);

        dvm.SelectedMarket = us;
        dvm.VisitWebsiteCommand.Execute(null);
        // The URL is built from the market code and the product ID.
        Assert.True(await TestApp.BrowserOpened("https://www.xbox.com/en-US/games/store/-/9NBLGGH4R315"));
        dialog.Close();
    }
}
