/*
 * Sends GET requests for the program through one shared client, or through a client the caller
 * passes in. Every failure becomes null, so callers check a single value instead of catching
 * exceptions.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace XboxDownload.Helpers.Network;

public static class HttpClientHelper
{
    /// <summary>Follows the system proxy (HTTPS_PROXY/HTTP_PROXY where they are set).</summary>
    private static readonly HttpClient Client = new(new SocketsHttpHandler
    {
        AutomaticDecompression = DecompressionMethods.All
    })
    {
        // Thirty seconds for the whole request; a timeout ends as null in SendRequestAsync.
        Timeout = TimeSpan.FromSeconds(30),
        DefaultRequestHeaders = { { "User-Agent", "XboxDownload" } }
    };

    /// <summary>The response, or null when the request fails.</summary>
    public static async Task<HttpResponseMessage?> SendRequestAsync(string url,
        Dictionary<string, string>? headers = null, HttpClient? client = null)
    {
        try
        {
            using var request = new HttpRequestMessage(HttpMethod.Get, url);
            // Added without validation, so header values are not parsed or rejected here.
            foreach (var (name, value) in headers ?? [])
                request.Headers.TryAddWithoutValidation(name, value);
            return await (client ?? Client).SendAsync(request);
        }
        catch (Exception)
        {
            // Every exception, timeouts included, becomes null.
            return null;
        }
    }

    /// <summary>The body of a successful response, or null.</summary>
    public static async Task<string?> GetStringContentAsync(string url)
    {
        using var response = await SendRequestAsync(url);
        // Both a missing response and a non-success status give null.
        if (response is not { IsSuccessStatusCode: true }) return null;
        try
        {
            return await response.Content.ReadAsStringAsync();
        }
        catch (Exception)
        {
            return null;
        }
    }
}
