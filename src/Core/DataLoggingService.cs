/*
 * Talks to the device through the application's shared protocol service to list stored logs, erase
 * one, format log memory and download chosen logs to files. The first three calls block the caller
 * until a reply arrives, and report failure as null or false. DownloadLogs instead runs on a
 * background task. It reads each log in chunks, saves it to its file and reports through the three
 * events, which are raised on that task's thread, so UI handlers must marshal back themselves.
 * IsDownloading and the cancellation source are the state shared between a running download and
 * CancelDownload.
 */
using EVLAZA.Comms.Messages.DataLog;
using EVLAZA.Comms.Messages.Enumerations;
using Status = EVLAZA.Comms.Messages.Enumerations.Status;
using EVLAZA.Models.Datalogging;

namespace EVLAZA.Core
{
    public class DataLoggingService
    {
        /// <summary>
        /// Replaced by each DownloadLogs call that starts a batch, so CancelDownload cancels the
        /// batch started most recently.
        /// </summary>
        private CancellationTokenSource? _cts;

        /// <summary>
        /// Carries the entries received so far across the whole batch and the sum of NumEntries
        /// over all its logs; raised after each chunk.
        /// </summary>
        public event System.EventHandler<(long CurrentTotal, long GrandTotal)>? DownloadProgress;
        public event System.EventHandler? DownloadComplete;
        public event System.EventHandler? DownloadTimeout;

        public bool IsDownloading { get; private set; }

        /// <summary>
        /// Returns null when no reply arrives or its status is not Success, and an empty list when
        /// the device reports no logs.
        /// </summary>
        public List<LogModel>? GetLogsSummary()
        {
            var request = new GetLogsSummaryRequest();
            var response = PDMApplicationCoordinator.Instance.CommService.ProtocolService
                .SendMessageFrame(request)?.AwaitResponse() as GetLogsSummaryResponse;
            if (response != null && response.Status == Status.MessageStatus.Success)
            {
                var logs = new List<LogModel>();
                foreach (var logInfo in response.LogsSummaries)
                {
                    logs.Add(new LogModel(logInfo));
                }
                return logs;
            }
            return null;
        }

        public bool EraseLog(byte logIdx)
        {
            var request = new EraseLogRequest(logIdx);
            // Passes 10000 as the wait, where the summary request uses the default; a missing
            // reply counts as failure.
            var response = PDMApplicationCoordinator.Instance.CommService.ProtocolService
                .SendMessageFrame(request)?.AwaitResponse(10000) as EraseLogResponse;
            if (response != null && response.Status == Status.MessageStatus.Success)
            {
                return true;
            }
            return false;
        }

        public bool FormatMemory()
        {
            var request = new FormatMemoryRequest();
            var response = PDMApplicationCoordinator.Instance.CommService.ProtocolService
                .SendMessageFrame(request)?.AwaitResponse(30000) as FormatMemoryResponse;
            if (response != null && response.Status == Status.MessageStatus.Success)
            {
                return true;
            }
            return false;
        }

        public void DownloadLogs(List<(LogModel Log, string FilePath)> files)
        {
            // A call made while a batch is running is ignored, not queued. IsDownloading is set
            // before the task starts, so a second call right after sees it.
            if (IsDownloading) return;

            _cts = new CancellationTokenSource();
            IsDownloading = true;

            _ = Task.Run(() =>
            {
                try
                {
                    // The grand total is counted up front from each log's NumEntries, so progress
                    // is a fraction of the whole batch.
                    long grandTotal = 0;
                    foreach (var item in files)
                    {
                        var log = item.Log;
                        grandTotal += log.NumEntries;
                    }

                    long currentTotal = 0;

                    foreach (var item in files)
                    {
                        var log = item.Log;
                        var filePath = item.FilePath;

                        if (_cts.Token.IsCancellationRequested) break;

                        var detailsRequest = new GetLogDetailRequest(log.Id);
                        var detailsResp = PDMApplicationCoordinator.Instance.CommService.ProtocolService
                            .SendMessageFrame(detailsRequest)?.AwaitResponse(_cts.Token) as GetLogDetailResponse;
                        if (detailsResp == null || detailsResp.Status != Status.MessageStatus.Success)
                        {
                            // A missing or failed detail reply stops the whole batch without
                            // DownloadComplete, while logs saved earlier stay on disk.
                            DownloadTimeout?.Invoke(this, EventArgs.Empty);
                            return;
                        }

                        log.UpdateChannels(detailsResp.ChanIds);
                        // The model stays on the manager's list row, so a second download of the
                        // same log starts from no entries instead of appending a second copy.
                        log.Entries.Clear();

                        int entrySize = LogModel.Entry.GetEntrySize(log.NumChannels);
                        // Each read asks for as many entries as fit in 512 bytes, and at least
                        // one. With an entry size of 20 that is 25 per request, so a 60-entry log
                        // takes requests for 25, 25 and 10.
                        uint maxEntriesPerReadReq = (uint)(512 / entrySize);
                        if (maxEntriesPerReadReq < 1) maxEntriesPerReadReq = 1;

                        uint remainingEntries = log.NumEntries;
                        uint startEntry = 0;

                        while (remainingEntries > 0)
                        {
                            if (_cts.Token.IsCancellationRequested) break;

                            uint requestCount = Math.Min(maxEntriesPerReadReq, remainingEntries);
                            var regionReq = new GetLogRegionRequest(log.Id, startEntry, requestCount);
                            var regionResp = PDMApplicationCoordinator.Instance.CommService.ProtocolService
                                .SendMessageFrame(regionReq)?.AwaitResponse(_cts.Token) as GetLogRegionResponse;

                            if (regionResp == null || regionResp.Status != Status.MessageStatus.Success)
                            {
                                DownloadTimeout?.Invoke(this, EventArgs.Empty);
                                return;
                            }

                            log.AddEntries(regionResp.Entries);
                            // Advances by the count the device returned, not the count asked for,
                            // so after a short reply the next request asks for the rest.
                            startEntry += regionResp.NumEntries;
                            remainingEntries -= regionResp.NumEntries;

                            currentTotal += regionResp.NumEntries;
                            DownloadProgress?.Invoke(this, (currentTotal, grandTotal));
                        }

                        // A log cancelled mid-read is left unsaved instead of being written in
                        // part.
                        if (_cts.Token.IsCancellationRequested) break;

                        log.Save(filePath);
                    }

                    if (!_cts.Token.IsCancellationRequested)
                    {
                        DownloadComplete?.Invoke(this, EventArgs.Empty);
                    }
                }
                catch (OperationCanceledException)
                {
                    // Cancelled
                }
                catch (Exception)
                {
                    // Any other failure, such as a save error, also ends the batch without
                    // DownloadComplete.
                    DownloadTimeout?.Invoke(this, EventArgs.Empty);
                }
                finally
                {
                    // Reset in finally so every exit, including failure and cancellation, lets a
                    // new batch start.
                    IsDownloading = false;
                }
            });
        }

        public void CancelDownload()
        {
            // Does nothing if no download was ever started. The token is checked between requests
            // and is also passed to each wait.
            _cts?.Cancel();
        }
    }
}
