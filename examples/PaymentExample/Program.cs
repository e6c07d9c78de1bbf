// The library as a caller uses it, against the stand-ins (see the README):
// dotnet run --project examples/PaymentExample -- [gatewayUrl] [sftpHost] [sftpPort] [sftpUser] [sftpPassword] [sftpDirectory] [sftpHostKeyFingerprint]
using ELROLIN.Payment.Models;
using ELROLIN.Payment.PayChannel;
using ELROLIN.Payment.PaymentSdk;
using ELROLIN.Payment.PaymentSdk.Client;
using ELROLIN.Payment.PaymentSdk.Models.Requests;
using ELROLIN.Payment.PaymentSdk.Sftp;
using Microsoft.Extensions.DependencyInjection;

// Returns positional argument i when it was given, otherwise the fallback. For example, when only
// a URL and a host are passed, Arg(2, "2222") gives "2222".
string Arg(int i, string fallback) => args.Length > i ? args[i] : fallback;

// The same base URL serves both the SDK client and the ChinaUMS channel below.
var gatewayUrl = Arg(0, "http://127.0.0.1:5080");
// Without a seventh argument, the host key fingerprint is read from a file, so the run throws if
// that file is missing. The Port line likewise throws when the third argument is not a number.
var provider = new ServiceCollection()
    .AddPaymentSdk(new PaymentOptions { BaseUrl = gatewayUrl, ProgramId = "P100", AppKey = "copote-test-key", VerifyResponseSign = true })
    .AddReconciliationDownloader(new SftpOptions
    {
        Host = Arg(1, "127.0.0.1"),
        Port = int.Parse(Arg(2, "2222")),
        Username = Arg(3, "recon"),
        Password = Arg(4, "recon-pass"),
        RemoteDirectory = Arg(5, "/srv/reconciliation"),
        // stubs/sftp/start.sh writes the local sshd's fingerprint to this file.
        HostKeyFingerprint = args.Length > 6 ? args[6] : File.ReadAllText("/var/lib/recon-sshd/host_key.fingerprint").Trim(),
    })
    .BuildServiceProvider();

// SDK client: pay, query, refund part of it.
var client = provider.GetRequiredService<IPaymentClient>();
// The id has millisecond precision, for example "EX20261201093015123". It is reused for the refund
// id and for the ChinaUMS POS order below, so each run needs a fresh one.
var orderId = "EX" + DateTime.Now.ToString("yyyyMMddHHmmssfff");
var pay = await client.MicroPayAsync(new MicroPayRequest { ShopId = "S1", OrderId = orderId, Money = 12.50m, AuthCode = "134567890123456789", Device = "T1" });
Console.WriteLine($"microPay:  {pay.ResultCode} pay_status={pay.PayStatus} out_trade_no={pay.OutTradeNo}");
var query = await client.QueryAsync(new QueryRequest { ShopId = "S1", OrderId = orderId });
Console.WriteLine($"query:     {query.ResultCode} order_status={query.OrderStatus} paid_out={query.PaidOut}");
// This is a partial refund: 2.50 of the 12.50 paid, leaving 10.00 refundable.
var refund = await client.RefundAsync(new RefundRequest { ShopId = "S1", ShopOrderId = orderId, RefundOrderId = "R" + orderId, Money = 2.50m });
Console.WriteLine($"refund:    {refund.ResultCode} refund_status={refund.RefundStatus} refund_money={refund.RefundMoney}");

// One pay channel: ChinaUMS, pointed at the stand-in.
IPayChannel channel = new ChinaUMSPayChannel { Host = gatewayUrl };
channel.InitApp("ums-test-app", "ums-test-key");
var posPay = await channel.SubmitPayAsync(new SubmitPayInputDto { merchantCode = "898340149000005", terminalCode = "88880001", merchantOrderId = orderId, transactionAmount = 1250, payCode = "134567890123456789" });
Console.WriteLine($"POS pay:   errCode={posPay.errCode} {posPay.thirdPartyName} amount={posPay.transactionAmount}");
var posQuery = await channel.QueryPayAsync(new QueryPayInputDto { merchantCode = "898340149000005", terminalCode = "88880001", merchantOrderId = orderId });
Console.WriteLine($"POS query: errCode={posQuery.errCode} queryResCode={posQuery.queryResCode} amount={posQuery.amount}");

// The day's reconciliation files over SFTP.
var downloader = provider.GetRequiredService<IReconciliationDownloader>();
// Both downloads use the program id given to PaymentOptions and a fixed date, so they read that
// day's files whatever was just paid.
var transactions = await downloader.DownloadTransactionAsync("P100", "20261201");
var profits = await downloader.DownloadProfitAsync("P100", "20261201");
Console.WriteLine($"reconciliation 20261201: {transactions.Count} transactions, {profits.Count} profit rows");
