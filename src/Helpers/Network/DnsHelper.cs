/*
 * Resolves a host name over DNS-over-HTTPS. It builds a wire-format query, encodes it as unpadded
 * base64url in the dns parameter, and sends it through the shared HTTP helper, or through a
 * one-off client that connects to a proxy IP. It then reads the answers, keeping only records of
 * the asked type, and reports the round-trip time.
 */
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using XboxDownload.Models.Services;

namespace XboxDownload.Helpers.Network;

/// <summary>DNS over HTTPS (RFC 8484): GET with ?dns=, application/dns-message.</summary>
public static class DnsHelper
{
    /// <summary>
    /// The addresses of a host (A, or AAAA when ipv6) and the milliseconds the query took. With a proxy IP
    /// the request connects there on port 443, keeping the server's name for TLS and Host. Throws on failure.
    /// </summary>
    public static async Task<(List<string> Addresses, long Milliseconds)> QueryAsync(DohServerOption server, string host,
        bool ipv6, string? proxyIp = null)
    {
        // The record type: 28 for AAAA, 1 for A.
        var type = (ushort)(ipv6 ? 28 : 1);
        var query = new List<byte> { 0, 0, 1, 0, 0, 1, 0, 0, 0, 0, 0, 0 };
        foreach (var label in host.TrimEnd('.').Split('.'))
        {
            query.Add((byte)label.Length);
            query.AddRange(Encoding.ASCII.GetBytes(label));
        }
        // A zero byte ends the name, followed by the two-byte type and the two-byte class.
        query.AddRange([0, 0, (byte)type, 0, 1]);
        // Base64url without padding, as RFC 8484 requires for GET.
        var dns = Convert.ToBase64String(query.ToArray()).TrimEnd('=').Replace('+', '-').Replace('/', '_');

        // With no proxy IP the client is null and the shared client is used. Otherwise every
        // connection goes to the proxy IP on port 443, whatever the URL host is.
        using var client = string.IsNullOrEmpty(proxyIp) ? null : new HttpClient(new SocketsHttpHandler
        {
            UseProxy = false,
            ConnectCallback = async (_, token) =>
            {
                var socket = new Socket(SocketType.Stream, ProtocolType.Tcp) { NoDelay = true };
                await socket.ConnectAsync(IPAddress.Parse(proxyIp), 443, token);
                return new NetworkStream(socket, true);
            }
        }) { Timeout = TimeSpan.FromSeconds(10) };
        // The time covers connecting, TLS setup and reading the whole body.
        var watch = Stopwatch.StartNew();
        using var response = await HttpClientHelper.SendRequestAsync($"{server.Url}?dns={dns}",
            headers: new Dictionary<string, string> { ["Accept"] = "application/dns-message" }, client: client);
        // SendRequestAsync returns null on any exception, including an unparsable proxy IP thrown
        // from the connect callback, which shows here as "No response".
        if (response is not { IsSuccessStatusCode: true })
            throw new HttpRequestException(response is null ? "No response" : $"HTTP {(int)response.StatusCode}");
        var message = await response.Content.ReadAsByteArrayAsync();
        watch.Stop();

        // The response code is the low four bits of byte 3.
        var rcode = message[3] & 0xF;
        if (rcode != 0) throw new InvalidOperationException(rcode == 3 ? "NXDOMAIN" : $"RCODE {rcode}");
        // Skips the question name, then its four bytes of type and class.
        var offset = SkipName(message, 12) + 4;
        var addresses = new List<string>();
        // The answer count sits at offset 6.
        for (var i = BinaryPrimitives.ReadUInt16BigEndian(message.AsSpan(6)); i > 0; i--)
        {
            offset = SkipName(message, offset);
            // The data length follows the type, class and TTL (2 + 2 + 4 bytes).
            var length = BinaryPrimitives.ReadUInt16BigEndian(message.AsSpan(offset + 8));
            // Records of another type, such as CNAME, are stepped over and not returned.
            if (BinaryPrimitives.ReadUInt16BigEndian(message.AsSpan(offset)) == type)
                addresses.Add(new IPAddress(message.AsSpan(offset + 10, length)).ToString());
            offset += 10 + length;
        }
        return (addresses, watch.ElapsedMilliseconds);
    }

    /// <summary>The offset after a name: labels ending with 0, or a two-byte compression pointer.</summary>
    private static int SkipName(byte[] message, int offset)
    {
        while (message[offset] != 0)
        {
            if (message[offset] >= 0xC0) return offset + 2;
            offset += message[offset] + 1;
        }
        return offset + 1;
    }
}
