/*
 * Drives the pay channel end to end against the one gateway shared through the "gateway"
 * collection. It checks how the channel turns its fen-based DTOs into the gateway's money strings,
 * and how it maps replies back to status codes. Each test makes fresh order ids and then chains
 * calls: submit or place an order, let the fixture follow the pay link as the buyer, then query,
 * refund and query the refund. The assertions show that the code families differ by call: POS
 * calls give "00", "PG", "ER" or "FAIL", remote calls give "SUCCESS", "PROCESSING" or "ER", and a
 * query of an unknown or closed order gives lowercase "fail" or "success". Methods the channel has
 * no backing for are expected to return empty strings or null payloads without throwing.
 */
using ELROLIN.Payment.Models;
using ELROLIN.Payment.PayChannel;
using ELROLIN.Payment.PaymentSdk.Client;
using ELROLIN.Payment.PaymentSdk.Crypto;
using ELROLIN.Payment.PaymentSdk.Models.Requests;
using Xunit;

namespace ELROLIN.Payment.Tests;

/// <summary>
/// xUnit runs every class in one collection serially and gives them the same fixture instance, so
/// all these tests hit the same gateway on the same port and see each other's orders.
/// </summary>
[Collection("gateway")]
public class CopotePayChannelTests
{
    /// <summary>
    /// Merchant code sent as merchantCode or mid in each call that names a merchant.
    /// </summary>
    private const string Shop = "S1";

    private readonly GatewayFixture _gateway;
    private readonly IPayChannel _channel;

    /// <summary>
    /// xUnit injects the collection fixture, and a new channel is built for each test. InitApp gets
    /// the program id and key the fixture exposes before the channel is stored in _channel, so
    /// every test starts with a channel already set up.
    /// </summary>
    public CopotePayChannelTests(GatewayFixture gateway)
    {
        _gateway = gateway;
        var channel = new CopotePayChannel { Host = gateway.BaseUrl };
        channel.InitApp(GatewayFixture.ProgramId, GatewayFixture.AppKey);
        _channel = channel;
    }

    /// <summary>
    /// Format "N" gives 32 hex digits with no dashes. A fresh id per order keeps orders apart on
    /// the shared gateway.
    /// </summary>
    private static string NewId() => Guid.NewGuid().ToString("N");

    /// <summary>
    /// Submits a POS pay with the amount in fen. The default payCode is the one the assertions pair
    /// with the first wallet name; other tests pass other codes to reach other outcomes.
    /// </summary>
    private Task<SubmitPayOutputDto> PayAsync(string id, int fen, string payCode = "134567890123456789")
        => _channel.SubmitPayAsync(new SubmitPayInputDto { merchantCode = Shop, terminalCode = "T1", merchantOrderId = id, transactionAmount = fen, payCode = payCode, orderDesc = "测试" });

    [Fact]
    public async Task Pos_PayQueryRefundAndRefundQuery_InFen()
    {
        var id = NewId();
        // 1234 fen is sent. The assertion below needs "money":"12.34" in the request JSON, so the
        // channel divides by 100 and writes two decimals.
        var pay = await PayAsync(id, 1234);
        var query = await _channel.QueryPayAsync(new QueryPayInputDto { merchantCode = Shop, merchantOrderId = id });
        // Partial refund of 234 of the 1234 fen, shown in the request as "2.34". The refund
        // request id is "R" plus the order id, so the next query can find it by that id.
        var refund = await _channel.RefundPayAsync(new RefundPayInputDto { merchantCode = Shop, merchantOrderId = id, refundRequestId = "R" + id, transactionAmount = 234 });
        var byRequestId = await _channel.QueryRefundPayAsync(new QueryRefundPayInputDto { merchantCode = Shop, refundRequestId = "R" + id });
        // Second lookup, this time by the platform's own refund id taken from the refund reply.
        // This path reports its result in status, not refundStatus.
        var byPlatformId = await _channel.QueryRefundPayAsync(new QueryRefundPayInputDto { merchantCode = Shop, platformRefundOrderId = refund.platformRefundOrderId });

        Assert.Equal("00", pay.errCode);
        Assert.Equal(1234, pay.actualTransactionAmount);
        Assert.Equal("微信钱包", pay.thirdPartyName);
        Assert.Contains("\"money\":\"12.34\"", pay.RequestJson);
        Assert.Equal(("00", "TRADE_SUCCESS"), (query.errCode, query.orderStatus));
        Assert.Equal(1234, query.originalTransactionAmount);
        Assert.Equal("00", refund.errCode);
        Assert.Contains("\"money\":\"2.34\"", refund.RequestJson);
        Assert.Equal(("00", "SUCCESS", 234), (byRequestId.errCode, byRequestId.refundStatus, byRequestId.transactionAmount));
        Assert.Equal(("00", "TRADE_SUCCESS"), (byPlatformId.errCode, byPlatformId.status));
    }

    [Fact]
    public async Task RemotePay_OrdersQueryRefundAndRefundQuery()
    {
        var mini = NewId();
        var jsapi = NewId();
        // Mini-program order for 500 fen. The reply is expected to hold a miniPayRequest that
        // echoes subAppId as appId and carries a non-empty paySign, with the order still
        // WAIT_BUYER_PAY.
        var order = await _channel.WxMiniProgramPayUnifiedOrderAsync(new WxMiniProgramPayUnifiedOrderAsyncInputDto { mid = Shop, tid = "T1", merOrderId = mini, totalAmount = 500, subAppId = "wxapp", subOpenId = "op1", msgId = "m1" });
        var publicAccount = await _channel.SubmitWxPublicAccountPayAsync(new SubmitWxPublicAccountPayInputDto { mid = Shop, tid = "T1", merOrderId = jsapi, totalAmount = 300 });
        // Queried before any buyer acts, so the expected status is PAYING.
        var waiting = await _channel.QueryRemotePayStatusAsync(new QueryRemotePayStatusInputDto { mid = Shop, merOrderId = mini });
        // The mini order's reply gives no link, so the test posts to the gateway's pay path built
        // from the order id. The public-account order is paid through the url its own reply
        // returned.
        await _gateway.FollowAsync($"{_gateway.BaseUrl}/stand-in/pay/{mini}");
        await _gateway.FollowAsync(publicAccount.url);
        var paid = await _channel.QueryRemotePayStatusAsync(new QueryRemotePayStatusInputDto { mid = Shop, merOrderId = jsapi });
        // Refunds 200 of the 500 fen mini order; the query below reads the amount back as
        // sendBackAmount 200.
        var refund = await _channel.RefundRemotePayAsync(new RefundRemotePayInputDto { mid = Shop, merOrderId = mini, refundOrderId = "R" + mini, refundAmount = 200 });
        var refundQuery = await _channel.QueryRefundRemotePayAsync(new QueryRefundRemotePayInputDto { mid = Shop, merOrderId = mini, refundOrderId = "R" + mini });

        Assert.Equal(("SUCCESS", "WAIT_BUYER_PAY"), (order.errCode, order.status));
        Assert.Equal("wxapp", order.miniPayRequest.appId);
        Assert.NotEmpty(order.miniPayRequest.paySign);
        Assert.Equal("SUCCESS", publicAccount.errCode);
        Assert.Equal(("SUCCESS", "PAYING"), (waiting.errCode, waiting.status));
        // paid is the 300 fen public-account order; waiting was the mini order queried before
        // payment.
        Assert.Equal(("SUCCESS", "TRADE_SUCCESS", 300), (paid.errCode, paid.status, paid.totalAmount));
        Assert.Equal(("SUCCESS", "SUCCESS"), (refund.errCode, refund.refundStatus));
        Assert.Equal(("SUCCESS", "SUCCESS", 200), (refundQuery.errCode, refundQuery.refundStatus, refundQuery.sendBackAmount));
    }

    [Fact]
    public async Task H5Links_ThroughBuyPay_AndUnsupportedMethodsEmpty()
    {
        var alipay = NewId();
        var input = new BuildH5PayUrlInputDto { mid = Shop, tid = "T1", merOrderId = alipay, totalAmount = 100 };
        // Link for 100 fen that must end with the order id. Following it as the buyer makes the
        // later status query return TRADE_SUCCESS.
        var alipayUrl = await _channel.BuildAlipayPayH5UrlAsync(input);
        // Union link under its own new id; it is only checked for being non-empty.
        var unionUrl = await _channel.BuildUnionPayH5UrlAsync(new BuildH5PayUrlInputDto { mid = Shop, tid = "T1", merOrderId = NewId(), totalAmount = 100 });
        await _gateway.FollowAsync(alipayUrl);

        Assert.EndsWith(alipay, alipayUrl);
        Assert.NotEmpty(unionUrl);
        Assert.Equal("TRADE_SUCCESS", (await _channel.QueryRemotePayStatusAsync(new QueryRemotePayStatusInputDto { mid = Shop, merOrderId = alipay })).status);
        // No mini-program H5 link is built and an empty string comes back. The report and receipt
        // calls below return objects with null payloads, so callers see no exception.
        Assert.Equal(string.Empty, await _channel.BuildWxMiniProgramPayH5UrlAsync(input));
        Assert.Null((await _channel.QueryRealTimeReportAsync(new QueryRealTimeReportInputDto())).queryResult);
        Assert.Null((await _channel.QueryStatementsReportAsync(new QueryStatementsReportInputDto())).statementList);
        Assert.Null((await _channel.UploadWxPayShoppingReceiptsAsync(new UploadWxPayShoppingReceiptsInputDto())).ResponseJson);
        Assert.Null((await _channel.UploadAlpayShoppingReceiptsAsync(new UploadAlipayShoppingReceiptsInputDto())).ResponseJson);
    }

    [Fact]
    public async Task SubmitPay_PayingFailAndSuccessStatuses()
    {
        // 150000 fen is expected to leave the pay pending with errCode "PG". The query test below
        // reuses this amount to get a waiting order.
        var paying = await PayAsync(NewId(), 150000);
        // An empty pay code is expected to give "FAIL" with a non-empty errInfo.
        var fail = await PayAsync(NewId(), 100, payCode: "");
        // This pay code is expected to map to the second wallet name, unlike the default code.
        var success = await PayAsync(NewId(), 100, payCode: "284567890123456789");

        Assert.Equal("PG", paying.errCode);
        Assert.Equal("FAIL", fail.errCode);
        Assert.NotEmpty(fail.errInfo);
        Assert.Equal("00", success.errCode);
        Assert.Equal("支付宝钱包", success.thirdPartyName);
    }

    [Fact]
    public async Task QueryPay_PayingUnknownAndCancelled()
    {
        var waiting = NewId();
        await PayAsync(waiting, 150000);
        var cancelled = NewId();
        // Placed as a remote order so the SDK client below can cancel it, which leaves it
        // TRADE_CLOSED.
        await _channel.SubmitWxPublicAccountPayAsync(new SubmitWxPublicAccountPayInputDto { mid = Shop, tid = "T1", merOrderId = cancelled, totalAmount = 100 });
        // A PaymentClient built by hand, without dependency injection, with the same base url,
        // program id and key as the channel.
        var client = new PaymentClient(new HttpClient(), new PaymentOptions { BaseUrl = _gateway.BaseUrl, ProgramId = GatewayFixture.ProgramId, AppKey = GatewayFixture.AppKey }, new SignatureService());
        await client.CancelOrderAsync(new CancelOrderRequest { ShopId = Shop, OrderId = cancelled });

        var payingQuery = await _channel.QueryPayAsync(new QueryPayInputDto { merchantCode = Shop, merchantOrderId = waiting });
        var unknown = await _channel.QueryPayAsync(new QueryPayInputDto { merchantCode = Shop, merchantOrderId = NewId() });
        var closed = await _channel.QueryPayAsync(new QueryPayInputDto { merchantCode = Shop, merchantOrderId = cancelled });

        // A still-pending order gives errCode "ER" with queryFlag "Y" and status WAIT_BUYER_PAY.
        Assert.Equal(("ER", "Y", "WAIT_BUYER_PAY"), (payingQuery.errCode, payingQuery.queryFlag, payingQuery.orderStatus));
        // Unknown and cancelled orders both give queryResCode "5"; only errCode and orderStatus
        // tell them apart.
        Assert.Equal(("fail", "5", null), (unknown.errCode, unknown.queryResCode, unknown.orderStatus));
        Assert.Equal(("success", "5", "TRADE_CLOSED"), (closed.errCode, closed.queryResCode, closed.orderStatus));
    }

    [Fact]
    public async Task Refund_StillRefunding_OnPosAndRemote()
    {
        var pos = NewId();
        // A pay code of this form, and the union H5 link below, are the two paths whose refunds
        // the assertions expect to stay pending.
        await PayAsync(pos, 1000, payCode: "6212345678901234567");
        var remote = NewId();
        var url = await _channel.BuildUnionPayH5UrlAsync(new BuildH5PayUrlInputDto { mid = Shop, tid = "T1", merOrderId = remote, totalAmount = 800 });
        await _gateway.FollowAsync(url);

        var posRefund = await _channel.RefundPayAsync(new RefundPayInputDto { merchantCode = Shop, merchantOrderId = pos, refundRequestId = "R" + pos, transactionAmount = 100 });
        var posQuery = await _channel.QueryRefundPayAsync(new QueryRefundPayInputDto { merchantCode = Shop, refundRequestId = "R" + pos });
        var remoteRefund = await _channel.RefundRemotePayAsync(new RefundRemotePayInputDto { mid = Shop, merOrderId = remote, refundOrderId = "R" + remote, refundAmount = 800 });
        var remoteQuery = await _channel.QueryRefundRemotePayAsync(new QueryRefundRemotePayInputDto { mid = Shop, merOrderId = remote, refundOrderId = "R" + remote });

        Assert.Equal("PG", posRefund.errCode);
        Assert.Equal(("PG", "REFUNDING"), (posQuery.errCode, posQuery.refundStatus));
        // A pending refund reads "PG" on the POS side and "PROCESSING" on the remote side, both
        // with refundStatus REFUNDING.
        Assert.Equal(("PROCESSING", "REFUNDING"), (remoteRefund.errCode, remoteRefund.refundStatus));
        Assert.Equal(("PROCESSING", "REFUNDING"), (remoteQuery.errCode, remoteQuery.refundStatus));
    }

    [Fact]
    public async Task RefundRemote_FailedCallsAreUnknown()
    {
        var id = NewId();
        // Paid for 100 fen through the POS path; the remote refund call below is used on it all
        // the same.
        await PayAsync(id, 100);

        // 101 fen is one more than the 100 paid, so the refund is refused: errCode "ER", a
        // non-empty errMsg and a null refundStatus.
        var tooMuch = await _channel.RefundRemotePayAsync(new RefundRemotePayInputDto { mid = Shop, merOrderId = id, refundOrderId = "R" + id, refundAmount = 101 });
        // No refund was recorded under that refund id, so the query also answers "ER".
        var unknown = await _channel.QueryRefundRemotePayAsync(new QueryRefundRemotePayInputDto { mid = Shop, merOrderId = id, refundOrderId = "R" + id });

        Assert.Equal("ER", tooMuch.errCode);
        Assert.NotEmpty(tooMuch.errMsg);
        Assert.Null(tooMuch.refundStatus);
        Assert.Equal("ER", unknown.errCode);
    }
}
