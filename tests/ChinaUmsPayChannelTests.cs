using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using ELROLIN.Payment.Models;
using ELROLIN.Payment.PayChannel;
using ELROLIN.Payment.Utils;
using Microsoft.Extensions.DependencyInjection;
using PayGateway;
using Xunit;

namespace ELROLIN.Payment.Tests;

[Collection("gateway")]
public class ChinaUmsPayChannelTests
{
    private const string AppId = "ums-test-app";
    /// <summary>
    /// The channel signs with this AppId and key pair. A different key under the same AppId is
    /// refused with errCode 1000, as the token test checks.
    /// </summary>
    private const string AppKey = "ums-test-key";
    private const string Mid = "898340149000005";
    private const string Tid = "88880001";

    private readonly GatewayFixture _gateway;
    private readonly IPayChannel _channel;

    public ChinaUmsPayChannelTests(GatewayFixture gateway)
    {
        _gateway = gateway;
        // xUnit makes a new instance for each test, so each test gets a new channel, initialised
        // with InitApp before its first call.
        var channel = new ChinaUMSPayChannel { Host = gateway.BaseUrl };
        channel.InitApp(AppId, AppKey);
        _channel = channel;
    }

    /// <summary>
    /// "U" followed by the first 20 hex digits of a new GUID, so ids don't clash with the orders
    /// that other tests leave in the same gateway.
    /// </summary>
    private static string NewId() => "U" + Guid.NewGuid().ToString("N")[..20];

    /// <summary>
    /// Pays by payment code and returns the merchant order id once errCode is "00". Amounts are
    /// hundredths of the report's unit: the report test turns 700 paid and 200 refunded into a net
    /// 5.00.
    /// </summary>
    private async Task<string> PosPaidAsync(int amount)
    {
        var id = NewId();
        var pay = await _channel.SubmitPayAsync(new SubmitPayInputDto { merchantCode = Mid, terminalCode = Tid, merchantOrderId = id, transactionAmount = amount, payCode = "134567890123456789", orderDesc = "测试" });
        Assert.Equal("00", pay.errCode);
        return id;
    }

    [Fact]
    public async Task AccessToken_ReusedAndRefetchedOnceOnErrCode1000()
    {
        var book = _gateway.App.Services.GetRequiredService<ChinaUmsGateway>();
        // With the tokens revoked, the first query has to fetch a new token; the count is read
        // afterwards so that tokens issued by earlier tests don't matter.
        book.RevokeTokens();
        var issued = book.TokensIssued;

        var first = await _channel.QueryPayAsync(new QueryPayInputDto { merchantCode = Mid, terminalCode = Tid, merchantOrderId = "none" });
        var second = await _channel.QueryPayAsync(new QueryPayInputDto { merchantCode = Mid, terminalCode = Tid, merchantOrderId = "none" });

        Assert.Equal("ER", first.errCode);
        Assert.Equal("ER", second.errCode);
        // Both queries fail on the unknown order id, yet only one token is issued, so the second
        // query reuses the first query's token.
        Assert.Equal(issued + 1, book.TokensIssued);

        // Another key gets no share of the cached token.
        var wrongKey = new ChinaUMSPayChannel { Host = _gateway.BaseUrl };
        wrongKey.InitApp(AppId, "wrong-key");
        // The wrong key comes back as errCode 1000 in the reply, not as an exception.
        Assert.Equal("1000", (await wrongKey.QueryPayAsync(new QueryPayInputDto { merchantCode = Mid, terminalCode = Tid, merchantOrderId = "none" })).errCode);

        // No server answers: the network error itself comes out, with a cached token and on the token request.
        var offline = new ChinaUMSPayChannel { Host = "http://127.0.0.1:1" };
        offline.InitApp(AppId, AppKey);
        await Assert.ThrowsAsync<WebException>(() => offline.QueryPayAsync(new QueryPayInputDto { merchantCode = Mid, terminalCode = Tid, merchantOrderId = "none" }));
        // "offline-app" has no token yet, so the failure happens while fetching one. It arrives
        // wrapped in an AggregateException, unlike the bare WebException above.
        offline.InitApp("offline-app", AppKey);
        Assert.IsType<WebException>((await Assert.ThrowsAsync<AggregateException>(() => offline.QueryPayAsync(new QueryPayInputDto { merchantCode = Mid, terminalCode = Tid, merchantOrderId = "none" }))).InnerException);
    }

    [Fact]
    public async Task Pos_PayQueryRefundAndRefundQuery_WithNormalisedReplies()
    {
        // Traced amounts: 1000 paid, 400 refunded leaves 600, so 601 is over the limit.
        var id = await PosPaidAsync(1000);

        var query = await _channel.QueryPayAsync(new QueryPayInputDto { merchantCode = Mid, terminalCode = Tid, merchantOrderId = id });
        var refund = await _channel.RefundPayAsync(new RefundPayInputDto { merchantCode = Mid, terminalCode = Tid, merchantOrderId = id, refundRequestId = "R" + id, transactionAmount = 400 });
        var tooMuch = await _channel.RefundPayAsync(new RefundPayInputDto { merchantCode = Mid, terminalCode = Tid, merchantOrderId = id, refundRequestId = "R2" + id, transactionAmount = 601 });
        var refundQuery = await _channel.QueryRefundPayAsync(new QueryRefundPayInputDto { merchantCode = Mid, terminalCode = Tid, merchantOrderId = id, refundRequestId = "R" + id });
        var neverRefunded = await _channel.QueryRefundPayAsync(new QueryRefundPayInputDto { merchantCode = Mid, terminalCode = Tid, merchantOrderId = id, refundRequestId = "none" });

        Assert.Equal("00", query.queryResCode);
        Assert.Equal(1000, query.amount);
        Assert.Equal("微信钱包", query.thirdPartyName);
        Assert.True(refund.IsResultSuccess);
        Assert.Equal(400, refund.transactionAmount);
        // RequestJson keeps the body that was sent, which must carry the caller's refundRequestId.
        Assert.Contains("\"refundRequestId\":\"R" + id + "\"", refund.RequestJson);
        // The gateway refuses the 601 refund with "ER", and NormalizeRefundSubmitOutput turns that
        // into "FAIL".
        Assert.Equal("FAIL", tooMuch.errCode);
        Assert.Equal("SUCCESS", refundQuery.refundStatus);
        Assert.Equal("TRADE_SUCCESS", refundQuery.status);
        Assert.Equal(400, refundQuery.transactionAmount);
        // A refund id that was never used comes back as errCode "00" with queryResCode "5", not as
        // an error.
        Assert.Equal("00", neverRefunded.errCode);
        Assert.Equal("5", neverRefunded.queryResCode);
    }

    [Fact]
    public async Task RemotePay_OrderQueryRefundAndRefundQuery()
    {
        var mini = NewId();
        var jsapi = NewId();
        var order = await _channel.WxMiniProgramPayUnifiedOrderAsync(new WxMiniProgramPayUnifiedOrderAsyncInputDto { msgId = "m1", mid = Mid, tid = Tid, merOrderId = mini, totalAmount = 500, subAppId = "wxapp", subOpenId = "op1" });
        // This order is only checked for errCode. It is never paid.
        var publicAccount = await _channel.SubmitWxPublicAccountPayAsync(new SubmitWxPublicAccountPayInputDto { mid = Mid, tid = Tid, merOrderId = jsapi, totalAmount = 300 });
        var waiting = await _channel.QueryRemotePayStatusAsync(new QueryRemotePayStatusInputDto { mid = Mid, tid = Tid, merOrderId = mini });
        await _gateway.FollowAsync($"{_gateway.BaseUrl}/stand-in/netpay/pay/{Mid}/{mini}");
        var paid = await _channel.QueryRemotePayStatusAsync(new QueryRemotePayStatusInputDto { mid = Mid, tid = Tid, merOrderId = mini });
        var refund = await _channel.RefundRemotePayAsync(new RefundRemotePayInputDto { mid = Mid, tid = Tid, merOrderId = mini, refundOrderId = "R" + mini, refundAmount = 200 });
        var refundQuery = await _channel.QueryRefundRemotePayAsync(new QueryRefundRemotePayInputDto { mid = Mid, tid = Tid, merOrderId = mini, refundOrderId = "R" + mini });

        Assert.Equal("SUCCESS", order.errCode);
        Assert.Equal("wxapp", order.miniPayRequest.appId);
        Assert.Equal("SUCCESS", publicAccount.errCode);
        Assert.Equal("WAIT_BUYER_PAY", waiting.status);
        Assert.Equal("TRADE_SUCCESS", paid.status);
        Assert.Equal(500, paid.totalAmount);
        Assert.Equal("SUCCESS", refund.refundStatus);
        Assert.Equal(200, refund.refundAmount);
        Assert.Equal("SUCCESS", refundQuery.refundStatus);
        Assert.Equal(200, refundQuery.sendBackAmount);
    }

    [Fact]
    public async Task H5Links_AcceptedWhenFollowed_RefusedWhenAltered()
    {
        var builders = new Func<BuildH5PayUrlInputDto, Task<string>>[] { _channel.BuildWxMiniProgramPayH5UrlAsync, _channel.BuildAlipayPayH5UrlAsync, _channel.BuildUnionPayH5UrlAsync };
        foreach (var build in builders)
        {
            var id = NewId();
            var url = await build(new BuildH5PayUrlInputDto { mid = Mid, tid = Tid, merOrderId = id, totalAmount = 100, orderDesc = "H5" });

            // The link must be accepted as built.
            Assert.True((await _gateway.Http.GetAsync(url)).IsSuccessStatusCode);
            // The order JSON travels URL-encoded inside the link, so changing the encoded amount
            // from 100 to 1 breaks its signature and the gateway answers 401.
            var altered = url.Replace(HttpUtility.UrlEncode("\"totalAmount\":100"), HttpUtility.UrlEncode("\"totalAmount\":1"));
            // This guards that the replace actually matched. Otherwise the 401 check would be
            // fetching the unchanged link.
            Assert.NotEqual(url, altered);
            Assert.Equal(401, (int)(await _gateway.Http.GetAsync(altered)).StatusCode);
            // Following the link records the order at the gateway but does not pay it.
            var recorded = await _channel.QueryRemotePayStatusAsync(new QueryRemotePayStatusInputDto { mid = Mid, tid = Tid, merOrderId = id });
            Assert.Equal("WAIT_BUYER_PAY", recorded.status);
        }
    }

    [Fact]
    public async Task Reports_ListTheTransactionsMade()
    {
        var id = await PosPaidAsync(700);
        await _channel.RefundPayAsync(new RefundPayInputDto { merchantCode = Mid, terminalCode = Tid, merchantOrderId = id, refundRequestId = "R" + id, transactionAmount = 200 });
        var now = DateTime.Now;

        // The window runs from an hour back to a minute ahead so that this order's transactions
        // fall inside it. pageSize 1000 keeps rows left by other tests from pushing them off page
        // 1.
        var realTime = await _channel.QueryRealTimeReportAsync(new QueryRealTimeReportInputDto { mchntNo = Mid, transBeginTime = now.AddHours(-1).ToString("yyyyMMddHHmmss"), transEndTime = now.AddMinutes(1).ToString("yyyyMMddHHmmss"), pageIdx = "1", pageSize = "1000" });
        var statements = await _channel.QueryStatementsReportAsync(new QueryStatementsReportInputDto { merchantCode = Mid, terminalCode = Tid, statementsDate = now.ToString("yyyyMMdd") });

        Assert.True(realTime.IsResultSuccess);
        var mine = realTime.queryResult.Where(t => t.merOrderId == id).ToList();
        // This order's rows net to 5.00: 700 paid less 200 refunded, in hundredths.
        Assert.Equal(5.00m, mine.Sum(t => t.realTransAmt));
        Assert.Equal("00", statements.errCode);
        Assert.Contains(id, statements.statementList);
    }

    [Fact]
    public async Task ShoppingReceipts_UploadedForAKnownOrder_RefusedForOthers()
    {
        var id = await PosPaidAsync(100);

        var wx = await _channel.UploadWxPayShoppingReceiptsAsync(new UploadWxPayShoppingReceiptsInputDto { orderNo = id, shoppingReceipts = "[{\"goods\":\"咖啡\"}]", msgId = "m1" });
        var ali = await _channel.UploadAlpayShoppingReceiptsAsync(new UploadAlipayShoppingReceiptsInputDto { orderNo = id, shoppingReceipts = "[{\"goods\":\"咖啡\"}]", msgId = "m2" });
        // An unknown order number is refused. msgId is left out here.
        var unknown = await _channel.UploadAlpayShoppingReceiptsAsync(new UploadAlipayShoppingReceiptsInputDto { orderNo = "none", shoppingReceipts = "[]" });

        Assert.True(wx.IsResultSuccess);
        Assert.True(ali.IsResultSuccess);
        Assert.False(unknown.IsResultSuccess);
    }
}

/// <summary>
/// Pure unit tests of the channel's helpers and static normalisers; no gateway is needed.
/// </summary>
public class ChinaUmsRuleTests
{
    [Fact]
    public void CryptoUtils_Sha256HexLowercase_HmacSha256Base64()
    {
        // The non-ASCII text checks that both helpers hash the UTF-8 bytes.
        var data = "appId20240102030405nonce内容";
        var sha = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(data))).ToLowerInvariant();
        var hmac = Convert.ToBase64String(HMACSHA256.HashData(Encoding.UTF8.GetBytes("key"), Encoding.UTF8.GetBytes(data)));

        Assert.Equal(sha, CryptoUtils.Sha256Hex(data));
        // HmacSHA256 takes the key first and returns Base64, while Sha256Hex returns lower-case
        // hex.
        Assert.Equal(hmac, CryptoUtils.HmacSHA256("key", data));
    }

    [Fact]
    public void TokenUtils_Signature_IsSha1HexInOrder()
    {
        // The expected value is lower-case SHA-1 hex over appId, timestamp, nonce and key, joined
        // with nothing between them.
        var expected = Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes("app" + "20240102030405" + "n1" + "key"))).ToLowerInvariant();

        Assert.Equal(expected, TokenUtils.generateSignature("app", "20240102030405", "n1", "key"));
        // Swapping the timestamp and the nonce changes the result, so the argument order matters.
        Assert.NotEqual(expected, TokenUtils.generateSignature("app", "n1", "20240102030405", "key"));
    }

    [Theory]
    [InlineData("ER", "FAIL")]
    [InlineData("00", "00")]
    [InlineData("PG", "PG")]
    public void NormalizeRefundSubmitOutput_OnlyFailedErBecomesFail(string errCode, string expected)
    {
        var output = new RefundPayOutputDto { errCode = errCode };
        // Only "ER" is rewritten, to "FAIL"; "00" and "PG" pass through unchanged.
        ChinaUMSPayChannel.NormalizeRefundSubmitOutput(output);
        Assert.Equal(expected, output.errCode);
    }

    [Fact]
    public void NormalizeRefundQueryOutput_Branches()
    {
        // Traced rules: "ER" with a queryResCode becomes "00", and errInfo is copied into an empty
        // queryResInfo. An existing queryResInfo is kept.
        var business = new QueryRefundPayOutputDto { errCode = "ER", errInfo = "无退款", queryResCode = "2" };
        var keptInfo = new QueryRefundPayOutputDto { errCode = "ER", errInfo = "x", queryResCode = "2", queryResInfo = "渠道说明" };
        // "ER" with no queryResCode but this errInfo becomes "00" with queryResCode "5" and the
        // info copied. Any other "ER" is left as it was, refundStatus included.
        var notFound = new QueryRefundPayOutputDto { errCode = "ER", errInfo = "原订单不存在" };
        var otherError = new QueryRefundPayOutputDto { errCode = "ER", errInfo = "系统繁忙", refundStatus = "X" };
        // A "00"/"00" reply gets refundStatus SUCCESS and status TRADE_SUCCESS.
        var success = new QueryRefundPayOutputDto { errCode = "00", queryResCode = "00" };

        foreach (var o in new[] { business, keptInfo, notFound, otherError, success })
            ChinaUMSPayChannel.NormalizeRefundQueryOutput(o);

        Assert.Equal(("00", "2", "无退款"), (business.errCode, business.queryResCode, business.queryResInfo));
        Assert.Equal("渠道说明", keptInfo.queryResInfo);
        Assert.Equal(("00", "5", "原订单不存在"), (notFound.errCode, notFound.queryResCode, notFound.queryResInfo));
        Assert.Equal(("ER", "X"), (otherError.errCode, otherError.refundStatus));
        Assert.Equal(("SUCCESS", "TRADE_SUCCESS"), (success.refundStatus, success.status));
    }
}
