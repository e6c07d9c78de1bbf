/*
 * Fetches a program's daily reconciliation files, one of transactions and one of profit rows, and
 * parses each into a list of records; the path builders give the remote file path for a program id
 * and a date such as "20261201".
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace ELROLIN.Payment.PaymentSdk.Sftp;

/// <summary>
/// 下载并解析每日对账文件。
/// </summary>
public interface IReconciliationDownloader
{
    Task<List<TransactionReconciliationRecord>> DownloadTransactionAsync(string programId, string date, CancellationToken cancellationToken = default);

    Task<List<ProfitReconciliationRecord>> DownloadProfitAsync(string programId, string date, CancellationToken cancellationToken = default);

    string BuildTransactionPath(string programId, string date);

    string BuildProfitPath(string programId, string date);
}
