/*
 * Fetches a day's transaction or profit reconciliation file from the configured remote directory
 * and returns it parsed. Each call builds the remote path from the program ID and date. It then
 * opens a new client from the factory, connects, and streams the file as UTF-8 into the parser.
 * Everything is disposed before the call returns. The work runs synchronously on the caller's
 * thread, and the Task only wraps the finished result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using ELROLIN.Payment.PaymentSdk.Models.Requests;
using Renci.SshNet;

namespace ELROLIN.Payment.PaymentSdk.Sftp;

/// <summary>
/// SFTP 下载对账文件并解析为领域模型。
/// </summary>
public sealed class SftpReconciliationDownloader : IReconciliationDownloader
{
    private readonly SftpOptions _options;
    private readonly Func<ISftpClient> _clientFactory;
    private readonly ReconciliationCsvParser _parser;

    public SftpReconciliationDownloader(SftpOptions options, Func<ISftpClient> clientFactory, ReconciliationCsvParser? parser = null)
    {
        _options = options;
        _clientFactory = clientFactory;
        // With no parser supplied, a default ReconciliationCsvParser is created.
        _parser = parser ?? new ReconciliationCsvParser();
    }

    public Task<List<TransactionReconciliationRecord>> DownloadTransactionAsync(string programId, string date, CancellationToken cancellationToken = default)
    {
        cancellationToken.ThrowIfCancellationRequested();
        var path = BuildPath($"{programId}_{date}.csv");

        // Cancellation is checked once before the download starts, and a token cancelled during
        // the transfer has no effect.
        return Task.FromResult(DownloadAndParse(path, _parser.ParseTransaction));
    }

    public Task<List<ProfitReconciliationRecord>> DownloadProfitAsync(string programId, string date, CancellationToken cancellationToken = default)
    {
        cancellationToken.ThrowIfCancellationRequested();
        var path = BuildPath($"profit_{programId}_{date}.csv");

        return Task.FromResult(DownloadAndParse(path, _parser.ParseProfit));
    }

    /// <summary>
    /// Same file naming as the downloads: transaction files are {programId}_{date}.csv, and profit
    /// files carry a profit_ prefix.
    /// </summary>
    public string BuildTransactionPath(string programId, string date)
        => BuildPath($"{programId}_{date}.csv");

    public string BuildProfitPath(string programId, string date)
        => BuildPath($"profit_{programId}_{date}.csv");

    private string BuildPath(string fileName)
    {
        // Trailing slashes are trimmed so the join never doubles them: "/data/" with "a.csv" gives
        // "/data/a.csv", and an empty or all-slash directory gives "/a.csv".
        var directory = _options.RemoteDirectory.TrimEnd('/');

        return string.IsNullOrEmpty(directory)
            ? "/" + fileName
            : directory + "/" + fileName;
    }

    private TResult DownloadAndParse<TResult>(string path, Func<TextReader, TResult> parse)
    {
        using var client = _clientFactory();
        // Connect must come before OpenRead because the adapter does not connect on construction.
        client.Connect();

        using var stream = client.OpenRead(path);
        // The text is decoded as UTF-8, though StreamReader still follows a byte-order mark if the
        // file has one.
        using var reader = new StreamReader(stream, System.Text.Encoding.UTF8);
        return parse(reader);
    }
}
