/*
 * Turns reconciliation CSV text into record lists. Both public methods read the data rows through
 * one shared reader. They then map columns by fixed position to the transaction or profit record's
 * properties. Values stay as strings, and no number or date parsing happens here.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ELROLIN.Payment.PaymentSdk.Sftp;

/// <summary>
/// 对账文件 CSV 解析：首行为标题（自动跳过），逗号分隔。
/// </summary>
public sealed class ReconciliationCsvParser
{
    /// <summary>
    /// Single comma separator, with no quote handling.
    /// </summary>
    private static readonly string[] Separator = [","];

    /// <summary>
    /// Columns 0 to 14 fill the 15 transaction fields in order; a short row leaves the missing
    /// fields null and extra columns are ignored.
    /// </summary>
    public List<TransactionReconciliationRecord> ParseTransaction(TextReader reader)
    {
        var rows = ReadDataRows(reader);
        return rows.Select(r => new TransactionReconciliationRecord
        {
            ApplicationId = r.Get(0),
            MerchantId = r.Get(1),
            MerchantCode = r.Get(2),
            MerchantName = r.Get(3),
            OrderId = r.Get(4),
            MerchantOrderId = r.Get(5),
            Rate = r.Get(6),
            OrderType = r.Get(7),
            Fee = r.Get(8),
            Amount = r.Get(9),
            UpstreamOrderId = r.Get(10),
            ChannelOrderId = r.Get(11),
            BankCardType = r.Get(12),
            Payer = r.Get(13),
            PayTime = r.Get(14),
        }).ToList();
    }

    /// <summary>
    /// Same scheme as transactions, but with 16 columns, 0 to 15, ending with the profit fields.
    /// </summary>
    public List<ProfitReconciliationRecord> ParseProfit(TextReader reader)
    {
        var rows = ReadDataRows(reader);
        return rows.Select(r => new ProfitReconciliationRecord
        {
            ApplicationId = r.Get(0),
            MerchantId = r.Get(1),
            MerchantCode = r.Get(2),
            MerchantName = r.Get(3),
            TradeOrderId = r.Get(4),
            MerchantOrderId = r.Get(5),
            Rate = r.Get(6),
            OrderType = r.Get(7),
            Fee = r.Get(8),
            Amount = r.Get(9),
            ProfitOrderId = r.Get(10),
            ProfitAmount = r.Get(11),
            ProfitType = r.Get(12),
            ProfitCreateTime = r.Get(13),
            ProfitCompleteTime = r.Get(14),
            ProfitCategory = r.Get(15),
        }).ToList();
    }

    private static List<string[]> ReadDataRows(TextReader reader)
    {
        var rows = new List<string[]>();
        string? line;
        var firstLine = true;

        while ((line = reader.ReadLine()) != null)
        {
            // The first line is skipped whatever it holds, even when it is blank; an empty reader
            // returns an empty list.
            if (firstLine)
            {
                firstLine = false;
                continue;
            }

            // Blank data lines are dropped instead of producing an all-null record.
            if (string.IsNullOrWhiteSpace(line))
                continue;

            // A quoted field that contains a comma shifts every later column; empty fields are
            // kept as empty strings, so "a,,b" gives "a", "", "b".
            rows.Add(line.Split(Separator, StringSplitOptions.None));
        }

        return rows;
    }
}

internal static class RowExtensions
{
    /// <summary>
    /// An out-of-range index yields null instead of throwing, so index 15 on a 15-column row is
    /// null.
    /// </summary>
    public static string? Get(this string[] row, int index)
    {
        return index < row.Length ? row[index] : null;
    }
}
