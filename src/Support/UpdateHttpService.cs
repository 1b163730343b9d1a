using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using EVLAZA.Models.App;

namespace EVLAZA.Support;

/// <summary>
/// Handles fetching the update manifest JSON and downloading release installers.
/// </summary>
public sealed class UpdateHttpService
{
    private readonly string _appVersion;

    public UpdateHttpService(string appVersion)
    {
        // A null version becomes "unknown" so the User-Agent header can still be built.
        _appVersion = appVersion ?? "unknown";
    }

    /// <summary>
    /// Each call builds a new handler and client; the caller disposes them.
    /// </summary>
    private HttpClient CreateClient(TimeSpan timeout, bool allowCompression = true)
    {
        var handler = new HttpClientHandler
        {
            // Only request gzip/deflate if the caller knows it's safe (JSON manifest)
            AutomaticDecompression = allowCompression ? DecompressionMethods.GZip | DecompressionMethods.Deflate : DecompressionMethods.None
        };
        var http = new HttpClient(handler) { Timeout = timeout };
        // The defaults are cleared so this product token is the only User-Agent sent.
        http.DefaultRequestHeaders.UserAgent.Clear();
        http.DefaultRequestHeaders.UserAgent.Add(
            new ProductInfoHeaderValue("LorsaRo-Updater", _appVersion));

        // Some CDNs/edge servers behave better when the client is explicit about accepting
        // identity (no compression). Add it only if compression is disabled.
        if (!allowCompression)
        {
            http.DefaultRequestHeaders.AcceptEncoding.Add(new StringWithQualityHeaderValue("identity"));
        }

        return http;
    }

    /// <summary>
    /// Downloads and deserialises the update manifest JSON.
    /// </summary>
    public async Task<UpdateManifest> FetchManifestAsync(string manifestUrl, CancellationToken ct = default)
    {
        return await FetchJsonAsync<UpdateManifest>(manifestUrl, ct);
    }

    /// <summary>
    /// Downloads JSON from <paramref name="url"/> and deserialises it to <typeparamref name="T"/>.
    /// </summary>
    public async Task<T> FetchJsonAsync<T>(string url, CancellationToken ct = default)
    {
        AppLogger.LogInformation($"Update: fetching JSON from {url}", nameof(FetchJsonAsync));

        // The 10-second timeout covers the whole request, including reading the body.
        using var http = CreateClient(TimeSpan.FromSeconds(10));
        using var resp = await http.GetAsync(url, ct).ConfigureAwait(false);
        // A non-success status throws before the body is read or parsed.
        resp.EnsureSuccessStatusCode();

        var json = await resp.Content.ReadAsStringAsync().ConfigureAwait(false);
        AppLogger.LogDebug($"Update: JSON received ({json.Length} chars)", nameof(FetchJsonAsync));

        // Case-insensitive matching lets lower-case JSON keys bind to the model properties. A JSON
        // null literal gives null, which is turned into an exception.
        var result = System.Text.Json.JsonSerializer.Deserialize<T>(json,
            new System.Text.Json.JsonSerializerOptions { PropertyNameCaseInsensitive = true });
        return result ?? throw new InvalidOperationException(
            $"JSON deserialized to null for type {typeof(T).Name}.");
    }

    /// <summary>
    /// Asynchronously downloads a release binary (setup .exe) to a local file.
    /// </summary>
    /// <param name="url">Source URL.</param>
    /// <param name="savePath">Destination file path.</param>
    /// <param name="progress">Optional progress reporter (bytes received / total bytes).</param>
    /// <param name="ct">Cancellation token.</param>
    public async Task DownloadInstallerAsync(
        string url,
        string savePath,
        IProgress<(long Received, long Total)> progress = null,
        CancellationToken ct = default)
    {
        AppLogger.LogInformation($"Update: downloading installer from {url}", nameof(DownloadInstallerAsync));

        // Disable automatic compression for binary downloads; some servers incorrectly
        // return compressed/streamed content for .exe files which causes SocketException.
        using var http = CreateClient(TimeSpan.FromMinutes(5), allowCompression: false);
        // Only headers are awaited, so the body is streamed to disk instead of buffered in memory;
        // the stall timer below guards the body reads.
        using var resp = await http.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, ct).ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();

        // If the server incorrectly attaches gzip to the file, fail fast with a clear message
        if (resp.Content.Headers.ContentEncoding.Contains("gzip"))
        {
            throw new InvalidOperationException("Server returned compressed content for the installer download.");
        }

        // -1 marks an unknown size; the progress callback receives it as Total.
        var totalBytes = resp.Content.Headers.ContentLength ?? -1L;
        AppLogger.LogInformation("Update: download size = " + (totalBytes >= 0 ? $"{totalBytes} bytes" : "unknown"),
            nameof(DownloadInstallerAsync));

        var stallTimeout = TimeSpan.FromSeconds(60);
        // Linked so that both user cancellation and the stall timer stop reads and writes. The
        // catch filter below tells them apart, and user cancellation propagates unchanged.
        using var stallCts = CancellationTokenSource.CreateLinkedTokenSource(ct);

        try
        {
            // Armed before the stream is opened, so waiting for the stream also counts toward a
            // stall.
            stallCts.CancelAfter(stallTimeout);

            using var contentStream = await resp.Content.ReadAsStreamAsync().ConfigureAwait(false);
            // FileMode.Create overwrites any existing file at the path.
            using var fileStream = new FileStream(savePath, FileMode.Create, FileAccess.Write, FileShare.None, bufferSize: 8192, useAsync: true);

            var buffer = new byte[8192];
            long totalRead = 0;
            int bytesRead;
            int lastPct = -1;
            var lastReport = System.Diagnostics.Stopwatch.StartNew();

            while ((bytesRead = await contentStream.ReadAsync(buffer, 0, buffer.Length, stallCts.Token).ConfigureAwait(false)) > 0)
            {
                // Reset stall timeout each time we receive data
                stallCts.CancelAfter(stallTimeout);

                await fileStream.WriteAsync(buffer, 0, bytesRead, stallCts.Token).ConfigureAwait(false);
                totalRead += bytesRead;

                // For example, 3,000,000 of 12,000,000 bytes gives 25. With an unknown size this
                // stays -1, so only the 100 ms timer triggers reports.
                var newPct = totalBytes > 0 ? (int)(totalRead * 100 / totalBytes) : -1;
                if (newPct != lastPct || lastReport.ElapsedMilliseconds >= 100)
                {
                    progress?.Report((totalRead, totalBytes));
                    lastPct = newPct;
                    lastReport.Restart();
                }
            }

            // Final progress report to ensure 100%
            progress?.Report((totalRead, totalBytes));
            // The final report above runs even if the last chunk was throttled, so the UI shows
            // the final byte count.
            AppLogger.LogInformation($"Update: download complete — {totalRead} bytes written to {savePath}", nameof(DownloadInstallerAsync));
        }
        catch (OperationCanceledException) when (!ct.IsCancellationRequested)
        {
            // Stall timeout fired — convert to a friendlier exception
            throw new TimeoutException($"Download stalled — no data received for {stallTimeout.TotalSeconds:F0} seconds.");
        }
    }
}
