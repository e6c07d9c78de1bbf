/*
 * Checks the SFTP reconciliation downloader against a local SSH server, and checks the CSV parser
 * and path building on their own. The download test writes transaction and profit CSVs straight
 * into the served directory under a random program id. It then reads them back through the
 * downloader resolved from dependency injection, and checks that a wrong host key fingerprint
 * makes the connection fail. The parser test pins how headers, blank lines, short rows and empty
 * fields are handled. The path theory pins how the remote directory is joined to the file names.
 */
using ELROLIN.Payment.PaymentSdk;
using ELROLIN.Payment.PaymentSdk.Sftp;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace ELROLIN.Payment.Tests;

/// <summary>
/// Needs the local sshd that stubs/sftp/start.sh starts (the README's test command runs it first).
/// </summary>
public class ReconciliationTests
{
    /// <summary>
    /// Local path of the served directory: the test writes files here, and the downloader reads the
    /// same files over SFTP.
    /// </summary>
    private const string Directory = "/srv/reconciliation";

    /// <summary>
    /// The host key fingerprint is read from disk on each call, so the client is checked against
    /// the key the server actually has.
    /// </summary>
    private static SftpOptions Options(string directory = Directory) => new()
    {
        Host = "127.0.0.1",
        Port = 2222,
        Username = "recon",
        Password = "recon-pass",
        RemoteDirectory = directory,
        HostKeyFingerprint = File.ReadAllText("/var/lib/recon-sshd/host_key.fingerprint").Trim(),
    };

    [Fact]
    public async Task DownloadTransactionAndProfit_ThroughSftpClientAdapter()
    {
        // A random program id keeps these files apart from other runs. File names put the id
        // before the date, and profit files start with "profit_".
        var programId = "T" + Guid.NewGuid().ToString("N")[..8];
        await File.WriteAllLinesAsync($"{Directory}/{programId}_20261214.csv",
            ["header", $"{programId},M1,S1,门店,CP1,O1,0.38%,weixin,0.05,12.50,U1,C1,,op1,20261214101500", $"{programId},M1,S1,门店,CP2,O2,0.38%,alipay,0.03,8.00,U2,C2,,op2,20261214111500"]);
        await File.WriteAllLinesAsync($"{Directory}/profit_{programId}_20261214.csv",
            ["header", $"{programId},M2,S2,分账商户,CP1,O1,0.38%,weixin,0.05,12.50,PF1,3.00,1,20261214120000,20261214120100,0"]);
        var downloader = new ServiceCollection()
            .AddReconciliationDownloader(Options(Directory + "/"))
            .BuildServiceProvider()
            .GetRequiredService<IReconciliationDownloader>();

        var transactions = await downloader.DownloadTransactionAsync(programId, "20261214");
        var profits = await downloader.DownloadProfitAsync(programId, "20261214");

        // The header is dropped and rows come back in file order, so the order ids read CP1 then
        // CP2.
        Assert.Equal(["CP1", "CP2"], transactions.Select(t => t.OrderId));
        Assert.Equal("8.00", transactions[1].Amount);
        Assert.Equal("门店", transactions[0].MerchantName);
        Assert.Equal(("PF1", "3.00", "0"), (profits[0].ProfitOrderId, profits[0].ProfitAmount, profits[0].ProfitCategory));
        var otherHostKey = Options();
        // A fingerprint that does not match the server's key must make the download throw an SSH
        // exception.
        otherHostKey.HostKeyFingerprint = "SHA256:ohD8VZEXGWo6Ez8GSEJQ9WpafgLFsOfLOtGGQCQo6Og";
        await Assert.ThrowsAnyAsync<Renci.SshNet.Common.SshException>(() => new SftpReconciliationDownloader(otherHostKey, () => new SftpClientAdapter(otherHostKey)).DownloadTransactionAsync(programId, "20261214"));
    }

    [Fact]
    public void CsvParser_DropsHeader_SkipsBlankLines_ShortRowsLeaveNulls_EmptyFieldsKeepPositions()
    {
        // Input: a header, an empty line, a whitespace-only line, a three-field row and a full
        // row. The middle field of the three-field row is empty.
        var rows = new ReconciliationCsvParser().ParseTransaction(new StringReader("a,b,c\n\n  \nP1,,S1\nP2,M2,S2,N2,O2,MO2,r,t,f,9.99,u,c,b,p,20261214\n"));

        Assert.Equal(2, rows.Count);
        Assert.Equal(("P1", "", "S1", null), (rows[0].ApplicationId, rows[0].MerchantId, rows[0].MerchantCode, rows[0].MerchantName));
        Assert.Equal(("9.99", "20261214"), (rows[1].Amount, rows[1].PayTime));
        // A single line counts as the header, so the profit result is empty.
        Assert.Empty(new ReconciliationCsvParser().ParseProfit(new StringReader("P1,M1\n")));
    }

    [Theory]
    [InlineData("/data/", "/data/P1_20261214.csv", "/data/profit_P1_20261214.csv")]
    [InlineData("/data", "/data/P1_20261214.csv", "/data/profit_P1_20261214.csv")]
    [InlineData("", "/P1_20261214.csv", "/profit_P1_20261214.csv")]
    public void RemotePaths_TrimTrailingSlash_EmptyDirectoryIsRoot(string directory, string transaction, string profit)
    {
        // The client factory throws, so the test shows that building paths never opens a
        // connection.
        var downloader = new SftpReconciliationDownloader(Options(directory), () => throw new InvalidOperationException());

        Assert.Equal(transaction, downloader.BuildTransactionPath("P1", "20261214"));
        Assert.Equal(profit, downloader.BuildProfitPath("P1", "20261214"));
    }
}
