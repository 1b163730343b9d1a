/*
 * Uploads a bug report to an HTTP endpoint as a multipart POST with two parts: a JSON "metadata"
 * part built from the user's report, and the ZIP file as a "bundle" part. The constructor fixes
 * the endpoint and API key, and every SendAsync call builds its own HttpClient, request and form.
 * Progress goes to an optional IProgress callback at fixed steps (5, 20, 40, 80, 100). Details of
 * each stage are written to AppLogger. A non-success HTTP status comes back as a SendResult with
 * Success false, while network errors, timeouts and cancellation are logged, reported as "Failed"
 * and then rethrown.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace MelneTor.Support
{
    public sealed class BugReportHttpSender
    {
        private readonly Uri _endpoint;
        /// <summary>
        /// The constructor always replaces this initial value. A null argument becomes an empty
        /// string, and an empty or whitespace key means no X-Api-Key header is sent.
        /// </summary>
        private readonly string _apiKey = "YOUR_API_KEY";
        public BugReportHttpSender(string endpointUrl, string apiKey)
        {
            // Whitespace-only input is also rejected with ArgumentNullException. Input that is not
            // an absolute URI makes the Uri constructor throw UriFormatException instead.
            if (string.IsNullOrWhiteSpace(endpointUrl)) throw new ArgumentNullException(nameof(endpointUrl));
            _endpoint = new Uri(endpointUrl, UriKind.Absolute);
            _apiKey = apiKey ?? "";
        }

        /// <summary>
        /// Checks its inputs, builds the client and form, sends once and returns the parsed result.
        /// It makes no retries, and the caller owns the ZIP file, which is only opened for reading.
        /// </summary>
        public async Task<SendResult> SendAsync(
            string zipPath,
            BugReportData userReport,
            string appVersion,
            IProgress<ProgressReport> progress = null,
            CancellationToken ct = default)
        {
            // When no progress sink is given, every report is a no-op. Each call in this method
            // passes a percentage, so PercentComplete is never null here.
            void Report(string status, string log, int? percent = null)
            {
                progress?.Report(new ProgressReport
                {
                    Status = status,
                    LogMessage = log,
                    PercentComplete = percent
                });
            }

            AppLogger.LogInformation($"BugReport SendAsync started - Endpoint: {_endpoint}");
            Report("Preparing...", "Validating report data", 5);
            // These checks throw before the try block, so a bad argument gets only the 5% progress
            // report and never a "Failed" one.
            if (string.IsNullOrWhiteSpace(zipPath)) { AppLogger.LogError("BugReport SendAsync failed: zipPath is null or empty"); throw new ArgumentNullException(nameof(zipPath)); }
            if (!File.Exists(zipPath)) { AppLogger.LogError($"BugReport SendAsync failed: ZIP file not found at '{zipPath}'"); throw new FileNotFoundException("ZIP not found", zipPath); }
            if (userReport == null) { AppLogger.LogError("BugReport SendAsync failed: userReport is null"); throw new ArgumentNullException(nameof(userReport)); }

            // Log file size for debugging
            var zipInfo = new System.IO.FileInfo(zipPath);
            // Example: a 2048-byte ZIP is logged as "2048 bytes (2.0 KB)".
            AppLogger.LogInformation($"BugReport ZIP file size: {zipInfo.Length} bytes ({zipInfo.Length / 1024.0:F1} KB)");

            var handler = new HttpClientHandler
            {
                AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate
            };

            // The 45-second timeout covers the whole send, including reading the response body.
            // When it runs out, the call fails with a TaskCanceledException, caught below.
            using var http = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(45) };
            
            // Only add API key header if it's been configured
            if (!string.IsNullOrWhiteSpace(_apiKey))
            {
                http.DefaultRequestHeaders.Add("X-Api-Key", _apiKey);
                AppLogger.LogDebug($"BugReport API key header added");
            }
            else
            {
                AppLogger.LogWarning("BugReport no API key configured");
            }
            
            // Set User-Agent to identify client
            http.DefaultRequestHeaders.UserAgent.Clear();
            // ProductInfoHeaderValue validates its version as a token, so an appVersion with
            // spaces or other invalid characters throws here, before the try block.
            http.DefaultRequestHeaders.UserAgent.Add(new ProductInfoHeaderValue("ME-BugReporter", appVersion ?? "unknown"));
            AppLogger.LogDebug($"BugReport User-Agent set to ME-BugReporter/{appVersion ?? "unknown"}");

            Report("Preparing...", "Building request", 20);

            // The anonymous object is serialized with these exact property names, so they form the
            // JSON field names the server receives. clientTime uses the "O" round-trip format in
            // UTC.
            var meta = new
            {
                summary = userReport.Summary,
                severity = userReport.Severity,
                contactName = userReport.ContactName,
                contactEmail = userReport.ContactEmail,
                contactPhone = userReport.ContactPhone,
                includeScreenshot = userReport.IncludeScreenshot,
                includeLogs = userReport.IncludeLogs,
                includeProjectFile = userReport.IncludeProjectFile,
                clientTime = DateTime.UtcNow.ToString("O"),
                appVersion = appVersion ?? "unknown",
                fwVersionInfo = userReport.FWVersionInfo
            };

            // Use a proper boundary without GUID format issues
            var boundary = "----BugReport" + Guid.NewGuid().ToString("N");
            // The "N" GUID format gives 32 hex digits with no hyphens or braces, so the boundary
            // is "----BugReport" plus those digits.
            using var form = new MultipartFormDataContent(boundary);
            
            // Clear and re-add Content-Type to avoid the automatic quoting
            form.Headers.Remove("Content-Type");
            // The header is rewritten without validation so the boundary parameter goes out
            // unquoted, exactly as it appears in the body delimiters.
            form.Headers.TryAddWithoutValidation("Content-Type", $"multipart/form-data; boundary={boundary}");

            // metadata (field name exactly "metadata")
            var metaJson = System.Text.Json.JsonSerializer.Serialize(meta);
            var metaContent = new StringContent(metaJson, Encoding.UTF8);
            metaContent.Headers.ContentType = null; // remove default "application/json; charset=utf-8" so only "form-data" part type is present
            metaContent.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data")
            {
                Name = "\"metadata\"",
                FileName = null
            };
            form.Add(metaContent);
            AppLogger.LogDebug($"BugReport metadata JSON length: {metaJson.Length} chars");

            // bundle (field name exactly "bundle")
            var fileName = Path.GetFileName(zipPath);
            // The stream stays open until the finally block, because StreamContent reads it only
            // when the request body is sent.
            var fileStream = File.OpenRead(zipPath);
            var fileContent = new StreamContent(fileStream);
            fileContent.Headers.ContentType = new MediaTypeHeaderValue("application/zip");
            fileContent.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data")
            {
                Name = "\"bundle\"",
                FileName = $"\"{fileName}\""
            };
            form.Add(fileContent);
            AppLogger.LogDebug($"BugReport file attachment added: {fileName}");

            // Debug: Log the actual form content type and boundary
            AppLogger.LogInformation($"=== MULTIPART FORM DEBUG ===");
            AppLogger.LogInformation($"Form Content-Type: {form.Headers.ContentType}");
            
            // Log individual form parts
            foreach (var content in form)
            {
                var disposition = content.Headers.ContentDisposition;
                var contentType = content.Headers.ContentType;
                AppLogger.LogInformation($"Part: Name={disposition?.Name}, FileName={disposition?.FileName}, ContentType={contentType}");
                AppLogger.LogInformation($"  ContentDisposition raw: {disposition}");
                
                // Log string content values
                if (content is StringContent stringContent)
                {
                    // StringContent holds its bytes in memory, so reading it here for the log does
                    // not use up the body that is sent later.
                    var value = await stringContent.ReadAsStringAsync().ConfigureAwait(false);
                    AppLogger.LogInformation($"  StringContent value: {value}");
                }
            }
            AppLogger.LogInformation($"=== END MULTIPART FORM DEBUG ===");

            // Full HTTP request debugging
            try
            {
                var requestInfo = new StringBuilder();
                requestInfo.AppendLine("=== BugReport Request Details ===");
                requestInfo.AppendLine($"POST {_endpoint}");
                // Only the first four characters of a key longer than four characters are logged,
                // with its length. A 10-character key logs as its first four characters plus "...
                // (length=10)". Shorter keys log as "***".
                requestInfo.AppendLine($"X-Api-Key: {(_apiKey.Length > 4 ? _apiKey.Substring(0, 4) + "..." : "***")} (length={_apiKey.Length})");
                foreach (var header in http.DefaultRequestHeaders)
                {
                    var headerValue = string.Equals(header.Key, "X-Api-Key", StringComparison.OrdinalIgnoreCase) ? "***" : string.Join(", ", header.Value);
                    requestInfo.AppendLine($"{header.Key}: {headerValue}");
                }
                // This logs a fixed label, not the boundary header set on the form.
                requestInfo.AppendLine($"Content-Type: multipart/form-data");
                requestInfo.AppendLine($"Metadata JSON: {metaJson}");
                requestInfo.AppendLine($"Bundle filename: {fileName}");
                requestInfo.AppendLine("=================================");
                AppLogger.LogInformation(requestInfo.ToString());
                
                AppLogger.LogInformation($"BugReport sending POST request to {_endpoint}...");
                Report("Uploading...", "Connecting to server", 40);
                
                var stopwatch = System.Diagnostics.Stopwatch.StartNew();
                
                // Create the full request message with all defaults
                using var request = new HttpRequestMessage(HttpMethod.Post, _endpoint);
                // Disposing the request at the end of the scope also disposes the form.
                // HttpClient's default headers are merged into the request when it is sent.
                request.Content = form; // Explicitly assign the form to ensure headers are set
                
                // Log the full request before sending
                AppLogger.LogInformation($"=== FULL REQUEST DEBUG ===");
                AppLogger.LogInformation($"Method: {request.Method}");
                AppLogger.LogInformation($"RequestUri: {request.RequestUri}");
                AppLogger.LogInformation($"Version: {request.Version}");
                AppLogger.LogInformation($"Request Headers (from HttpClient.DefaultRequestHeaders):");
                foreach (var header in http.DefaultRequestHeaders)
                {
                    var headerValue = string.Equals(header.Key, "X-Api-Key", StringComparison.OrdinalIgnoreCase) ? "***" : string.Join(", ", header.Value);
                    AppLogger.LogInformation($"  {header.Key}: {headerValue}");
                }
                AppLogger.LogInformation($"Content Headers:");
                foreach (var header in form.Headers)
                {
                    AppLogger.LogInformation($"  {header.Key}: {string.Join(", ", header.Value)}");
                }
                AppLogger.LogInformation($"=== END FULL REQUEST DEBUG ===");
                
                // A non-success status does not throw here. It flows into the SendResult below.
                using var resp = await http.SendAsync(request, ct).ConfigureAwait(false);
                stopwatch.Stop();
                
                AppLogger.LogInformation($"BugReport HTTP response received in {stopwatch.ElapsedMilliseconds}ms - Status: {(int)resp.StatusCode} {resp.StatusCode}");
                Report("Processing...", "Server responded", 80);
                
                var text = await resp.Content.ReadAsStringAsync().ConfigureAwait(false);
                // Bodies longer than 500 characters are cut for the log. For example, an
                // 800-character body logs its first 500 characters followed by "...".
                AppLogger.LogDebug($"BugReport response body ({text.Length} chars): {(text.Length > 500 ? text.Substring(0, 500) + "..." : text)}");

                var result = new SendResult
                {
                    Success = resp.IsSuccessStatusCode,
                    StatusCode = resp.StatusCode,
                    ResponseText = text
                };

                if (resp.IsSuccessStatusCode)
                {
                    AppLogger.LogInformation("BugReport upload succeeded");
                    Report("Complete!", "Bug report uploaded successfully", 100);
                }
                else
                {
                    AppLogger.LogError($"BugReport upload failed with HTTP {(int)resp.StatusCode} {resp.StatusCode}: {text}");
                    Report("Failed", $"Server returned HTTP {(int)resp.StatusCode}", 100);
                }

                // try to parse ticketId if JSON
                try
                {
                    // An empty or non-JSON body throws JsonException, which is logged here and
                    // ignored. A root that is not an object is skipped. A numeric ticketId is kept
                    // as its raw text, and any other kind leaves TicketId null.
                    using var doc = JsonDocument.Parse(text);
                    // TryGetProperty throws InvalidOperationException on a non-object root, so the
                    // ValueKind check must come first.
                    if (doc.RootElement.ValueKind == JsonValueKind.Object && doc.RootElement.TryGetProperty("ticketId", out var tid))
                    {
                        result.TicketId = tid.ValueKind == JsonValueKind.String ? tid.GetString() : tid.ValueKind == JsonValueKind.Number ? tid.GetRawText() : null;
                        AppLogger.LogInformation($"BugReport ticket ID received: {result.TicketId}");
                    }
                }
                catch (JsonException jex)
                {
                    AppLogger.LogDebug($"BugReport response is not JSON or missing ticketId: {jex.Message}");
                }

                return result;
            }
            catch (TaskCanceledException tce)
            {
                AppLogger.LogError($"BugReport request timed out or was cancelled: {tce.Message}");
                Report("Failed", "Request timed out or was cancelled", 100);
                throw;
            }
            catch (HttpRequestException hre)
            {
                AppLogger.LogError($"BugReport HTTP request failed: {hre.Message} (InnerException: {hre.InnerException?.Message})");
                Report("Failed", $"Network error: {hre.Message}", 100);
                throw;
            }
            catch (Exception ex)
            {
                // HttpRequestException and TaskCanceledException are caught above, so only other
                // failures reach this handler, for example an exception thrown while reading the
                // response body.
                AppLogger.LogError(ex, $"BugReport unexpected error during send");
                Report("Failed", $"Error: {ex.Message}", 100);
                throw;
            }
            finally
            {
                // Dispose the file stream
                fileStream.Dispose();
                AppLogger.LogDebug("BugReport file stream disposed");
            }
        }

        /// <summary>
        /// Success is true only for a 2xx status. TicketId stays null unless the response body is a
        /// JSON object whose "ticketId" is a string or a number.
        /// </summary>
        public sealed class SendResult
        {
            public bool Success { get; set; }
            public System.Net.HttpStatusCode StatusCode { get; set; }
            public string ResponseText { get; set; }
            public string TicketId { get; set; }
        }

        /// <summary>
        /// PercentComplete is nullable so that a report can carry status text without a percentage.
        /// </summary>
        public sealed class ProgressReport
        {
            public string Status { get; set; }
            public string LogMessage { get; set; }
            public int? PercentComplete { get; set; }
        }
    }
}
