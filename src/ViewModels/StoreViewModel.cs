using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using XboxDownload.Models.Store;

namespace XboxDownload.ViewModels;

public partial class StoreViewModel : ObservableObject
{
    public ObservableCollection<Market> Markets { get; } = [];

    public StoreViewModel() => LoadMarkets();

    /// <summary>Rebuilds the market list, so that its names follow the current language.</summary>
    public void LoadMarkets()
    {
        Markets.Clear();
        foreach (var market in MarketBuilder.BuildMarket()) Markets.Add(market);
    }
}
