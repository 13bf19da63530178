/*
 * Represents one store search hit with a notifying title, product id and icon, and can fill the
 * icon by downloading an image from a URL and decoding it into an Avalonia bitmap.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Avalonia.Media.Imaging;
using CommunityToolkit.Mvvm.ComponentModel;
using XboxDownload.Helpers.Network;

namespace XboxDownload.Models.Store;

public partial class StoreSearchResult : ObservableObject
{
    [ObservableProperty]
    private string title = string.Empty;
    [ObservableProperty]
    private string productId = string.Empty;
    [ObservableProperty]
    private Bitmap? iconBitmap;
    public async Task LoadIconFromUrlAsync(string url)
    {
        // Relative or malformed URLs return at once, leaving IconBitmap as it was.
        if (!Uri.IsWellFormedUriString(url, UriKind.Absolute))
        {
            return;
        }

        HttpResponseMessage? response = await HttpClientHelper.SendRequestAsync(url);
        try
        {
            if (response is not null && response.IsSuccessStatusCode)
            {
                // The bytes are buffered first so the Bitmap decodes from an in-memory stream;
                // setting IconBitmap notifies bound views.
                byte[] bytes = await response.Content.ReadAsByteArrayAsync();
                using MemoryStream stream = new(bytes);
                IconBitmap = new Bitmap(stream);
            }
        }
        finally
        {
            // Runs even if decoding throws; a null or unsuccessful response leaves the icon
            // unchanged.
            response?.Dispose();
        }
    }
}
