/*
 * Exercises the SDK client against the shared gateway, mostly as resolved from dependency
 * injection through AddPaymentSdk. It checks request signing, decimal money in yuan, typed enums
 * and error replies. Helpers build a client per test from options that point at the fixture, make
 * fresh order ids and produce an already paid order, so refund and profit tests start from a
 * success state. Several tests chain placing an order, letting the fixture follow the pay link as
 * the buyer, and querying to see the recorded state change. Others cover response sign checking,
 * the HTTP timeout taken from options, and the configured program id replacing one set on a
 * request.
 */
using System.Net;
using System.Net.Sockets;
using ELROLIN.Payment.PaymentSdk;
using ELROLIN.Payment.PaymentSdk.Callbacks;
using ELROLIN.Payment.PaymentSdk.Client;
using ELROLIN.Payment.PaymentSdk.Enums;
using ELROLIN.Payment.PaymentSdk.Models.Common;
using ELROLIN.Payment.PaymentSdk.Models.Requests;
using ELROLIN.Payment.PaymentSdk.Sftp;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace ELROLIN.Payment.Tests;

/// <summary>
/// Shares the single gateway fixture with the channel tests, and xUnit runs the classes of this
/// collection one after another.
/// </summary>
[Collection("gateway")]
public class PaymentClientTests
{
    private readonly GatewayFixture _gateway;

    public PaymentClientTests(GatewayFixture gateway)
    {
        _gateway = gateway;
    }

    /// <summary>
    /// Builds a fresh service provider on each call so every client gets its own options. verify
    /// turns on response sign checking, and appKey lets a test sign with a key other than the
    /// gateway's.
    /// </summary>
    private IPaymentClient Client(string appKey = GatewayFixture.AppKey, bool verify = false)
        => new ServiceCollection()
            .AddPaymentSdk(new PaymentOptions { BaseUrl = _gateway.BaseUrl, ProgramId = GatewayFixture.ProgramId, AppKey = appKey, VerifyResponseSign = verify })
            .BuildServiceProvider()
            .GetRequiredService<IPaymentClient>();

    private static string NewId() => Guid.NewGuid().ToString("N");

    /// <summary>
    /// Pays by scanned code and asserts PayStatus "success" before returning the id, so callers can
    /// refund or share profit at once. Money here is in yuan, unlike the channel's fen.
    /// </summary>
    private async Task<string> PaidOrderAsync(IPaymentClient client, decimal money)
    {
        var id = NewId();
        var pay = await client.MicroPayAsync(new MicroPayRequest { ShopId = "S1", OrderId = id, Money = money, AuthCode = "134567890123456789", Device = "T1" });
        Assert.Equal("success", pay.PayStatus);
        return id;
    }

    [Fact]
    public async Task PlacePayment_EachKind_RepliesForThatOrder()
    {
        var client = Client();
        // Five distinct ids, used in the order of the five payment calls below.
        var ids = Enumerable.Range(0, 5).Select(_ => NewId()).ToArray();

        // 12.5 yuan with a notify url. The reply Url must end in "/" plus the order id, and the
        // later query still sees the order Paying at 12.5.
        var buy = await client.BuyPayAsync(new BuyPayRequest { ShopId = "S1", OrderId = ids[0], Money = 12.5m, OrderType = OrderType.Alipay, NotifyUrl = "http://n" });
        var js = await client.JsNativePayAsync(new JsNativePayRequest { ShopId = "S1", OrderId = ids[1], Money = 1m, Openid = "op1", OrderType = OrderType.Weixin, Appid = "wx1" });
        // This auth code is expected to come back as an Alipay order with PaidOut 3.2. PayType Pos
        // is set only on this call.
        var micro = await client.MicroPayAsync(new MicroPayRequest { ShopId = "S1", OrderId = ids[2], Money = 3.2m, AuthCode = "284567890123456789", PayType = PayType.Pos });
        var vpre = await client.VprePayAsync(new VprePayRequest { ShopId = "S1", OrderId = ids[3], Money = 2m });
        var mini = await client.MiniAppPayAsync(new MiniAppPayRequest { ShopId = "S1", OrderId = ids[4], Money = 4m, Appid = "wx2", Openid = "op2", OrderType = OrderType.Weixin });

        Assert.True(buy.IsSuccess && js.IsSuccess && micro.IsSuccess && vpre.IsSuccess && mini.IsSuccess);
        Assert.EndsWith("/" + ids[0], buy.Url);
        Assert.Equal(ids[1], js.OrderId);
        Assert.Equal("wx1", js.Appid);
        // The JS pay reply must carry a package that begins with "prepay_id=".
        Assert.StartsWith("prepay_id=", js.Package);
        Assert.Equal("success", micro.PayStatus);
        Assert.Equal(OrderType.Alipay, micro.OrderType);
        Assert.Equal(3.2m, micro.PaidOut);
        Assert.EndsWith("/" + ids[3], vpre.CodeUrl);
        Assert.Equal("wx2", mini.Appid);
        Assert.NotEmpty(mini.PaySign);
        // The raw request JSON is kept on the reply, and it holds the sign field the client added
        // before sending.
        Assert.Contains("\"sign\":", buy.RequestJson);

        // Querying right after placement shows the buy order as recorded: still Paying, with the
        // amount and type that were sent.
        var recorded = await client.QueryAsync(new QueryRequest { ShopId = "S1", OrderId = ids[0] });
        Assert.Equal(OrderStatus.Paying, recorded.OrderStatus);
        Assert.Equal(12.5m, recorded.PayBle);
        Assert.Equal(OrderType.Alipay, recorded.OrderType);
    }

    [Fact]
    public async Task Query_PaidOrder_And_UnknownOrderFails()
    {
        var client = Client();
        var id = NewId();
        var buy = await client.BuyPayAsync(new BuyPayRequest { ShopId = "S1", OrderId = id, Money = 8m, OrderType = OrderType.Weixin });
        // The fixture posts to the link as the buyer, which the next query sees as Success with
        // PaidOut 8.
        await _gateway.FollowAsync(buy.Url);

        var query = await client.QueryAsync(new QueryRequest { ShopId = "S1", OrderId = id });
        // A never-placed id gives IsSuccess false and a non-empty ErrorMsg, not an exception.
        var unknown = await client.QueryAsync(new QueryRequest { ShopId = "S1", OrderId = NewId() });

        Assert.True(query.IsSuccess);
        Assert.Equal(OrderStatus.Success, query.OrderStatus);
        Assert.Equal(8m, query.PaidOut);
        Assert.Equal(RefundStatus.None, query.RefundStatus);
        Assert.False(unknown.IsSuccess);
        Assert.NotEmpty(unknown.ErrorMsg);
    }

    [Fact]
    public async Task Refund_LookedUpByEitherId_AndRefusedPastWhatIsLeft()
    {
        var client = Client();
        var id = await PaidOrderAsync(client, 10m);

        // Refunds 4 of the 10 yuan paid, which leaves 6 that can still be refunded.
        var refund = await client.RefundAsync(new RefundRequest { ShopId = "S1", ShopOrderId = id, RefundOrderId = "R" + id, Money = 4m });
        var byRefundId = await client.QueryRefundOrderAsync(new QueryRefundOrderRequest { ShopId = "S1", RefundOrderId = "R" + id });
        // The same refund looked up by the platform's refund id must give back the merchant's "R"
        // id, Success and 4.
        var byPlatId = await client.QueryRefundOrderAsync(new QueryRefundOrderRequest { ShopId = "S1", PlatRefundOrderId = refund.PlatRefundOrderId });
        // 6.01 is one cent more than the 6 left, so it is refused. The order afterwards still
        // shows RefundMoney 4 and exactly one refund entry.
        var tooMuch = await client.RefundAsync(new RefundRequest { ShopId = "S1", ShopOrderId = id, RefundOrderId = "R2" + id, Money = 6.01m });
        var order = await client.QueryAsync(new QueryRequest { ShopId = "S1", OrderId = id });

        Assert.True(refund.IsSuccess);
        Assert.Equal(RefundStatus.Success, refund.RefundStatus);
        Assert.Equal(4m, refund.RefundMoney);
        Assert.Equal(refund.PlatRefundOrderId, byRefundId.PlatRefundOrderId);
        Assert.Equal("R" + id, byPlatId.RefundOrderId);
        Assert.Equal(RefundStatus.Success, byPlatId.RefundStatus);
        Assert.Equal(4m, byPlatId.RefundMoney);
        Assert.False(tooMuch.IsSuccess);
        Assert.Equal(4m, order.RefundMoney);
        Assert.Equal(refund.PlatRefundOrderId, Assert.Single(order.RefundInfoList).PlatRefundOrderId);
    }

    [Fact]
    public async Task CancelOrder_And_UserCancelOrder_ShowCancelled()
    {
        var client = Client();
        var first = NewId();
        var second = NewId();
        await client.BuyPayAsync(new BuyPayRequest { ShopId = "S1", OrderId = first, Money = 1m, OrderType = OrderType.Weixin });
        await client.BuyPayAsync(new BuyPayRequest { ShopId = "S1", OrderId = second, Money = 1m, OrderType = OrderType.Weixin });

        // The merchant cancel and the user cancel with a reason are separate calls, but both leave
        // the order Cancelled.
        Assert.True((await client.CancelOrderAsync(new CancelOrderRequest { ShopId = "S1", OrderId = first })).IsSuccess);
        Assert.True((await client.UserCancelOrderAsync(new UserCancelOrderRequest { ShopId = "S1", OrderId = second, ErrorMsg = "不要了" })).IsSuccess);

        Assert.Equal(OrderStatus.Cancelled, (await client.QueryAsync(new QueryRequest { ShopId = "S1", OrderId = first })).OrderStatus);
        Assert.Equal(OrderStatus.Cancelled, (await client.QueryAsync(new QueryRequest { ShopId = "S1", OrderId = second })).OrderStatus);
    }

    [Fact]
    public async Task ProfitOrder_ThenProfitOrderBack()
    {
        var client = Client();
        var id = await PaidOrderAsync(client, 10m);

        // Shares 3 of the 10 yuan paid with shop S2; the assertions expect ProfitStatus "0" for
        // the new share.
        var profit = await client.ProfitOrderAsync(new ProfitOrderRequest
        {
            ShopId = "S1",
            OrderId = id,
            IsProfit = 1,
            ProfitRuleList = [new ProfitRule { ShopId = "S2", Money = 3m }],
        });
        // Takes back 1 of the 3 shared, addressed by the profit order id and the receiving shop
        // S2.
        var back = await client.ProfitOrderBackAsync(new ProfitOrderBackRequest { ShopId = "S1", OrderId = id, ProfitOrderId = profit.ProfitOrderId, PsShopId = "S2", PsOrderBackMoney = 1m });

        Assert.True(profit.IsSuccess);
        Assert.Equal("0", profit.ProfitStatus);
        Assert.True(back.IsSuccess);
        Assert.NotEmpty(back.ProfitOrderBackId);
    }

    [Fact]
    public async Task MerchantSettings_AndOpenidLookups()
    {
        var client = Client();
        // A fresh shop id keeps these settings and openids apart from other tests.
        var shop = NewId();

        // AuthList is a JSON array passed as a string. The search gives it back as a JSON string
        // element holding the same text.
        var set = await client.SetMerchantWxAppMsgAsync(new SetMerchantWxAppMsgRequest { ShopId = shop, ConfigType = "MINAPP", Appid = "wx9", AuthList = "[\"wxa\"]" });
        var search = await client.SearchMerchantWxAppMsgAsync(new SearchMerchantWxAppMsgRequest { ShopId = shop });
        var openid = await client.GetOpenidByAuthCodeAsync(new GetOpenidByAuthCodeRequest { ShopId = shop, AuthCode = "code-1" });
        // The same auth code twice must give the same openid, and a different code a different
        // one.
        var again = await client.GetOpenidByAuthCodeAsync(new GetOpenidByAuthCodeRequest { ShopId = shop, AuthCode = "code-1" });
        var other = await client.GetOpenidByAuthCodeAsync(new GetOpenidByAuthCodeRequest { ShopId = shop, AuthCode = "code-2" });
        var union = await client.GetUnionOpenidAsync(new GetUnionOpenidRequest { ShopId = shop, Code = "code-1", PaymentApp = "UnionPay" });

        Assert.True(set.IsSuccess);
        Assert.Equal("wx9", Assert.Single(search.AppidList).SubAppid);
        Assert.Equal("[\"wxa\"]", search.AuthList.Value.GetString());
        Assert.NotEmpty(openid.Openid);
        Assert.Equal(openid.Openid, again.Openid);
        Assert.NotEqual(openid.Openid, other.Openid);
        Assert.True(union.IsSuccess);
        Assert.NotEmpty(union.Openid);
    }

    [Fact]
    public async Task VerifyResponseSign_SignedReplyPasses_WrongAppKeyThrows()
    {
        var shop = NewId();
        var client = Client(verify: true);
        // Stores settings for a fresh shop so that the search below has an appid_list array in its
        // reply.
        await client.SetMerchantWxAppMsgAsync(new SetMerchantWxAppMsgRequest { ShopId = shop, ConfigType = "LUA", Appid = "wx3" });

        // The reply's appid_list is an array: it is signed as raw JSON.
        var search = await client.SearchMerchantWxAppMsgAsync(new SearchMerchantWxAppMsgRequest { ShopId = shop });

        Assert.True(search.IsSuccess);
        // With the wrong key the call ends in PaymentException, not in a reply object.
        await Assert.ThrowsAsync<PaymentException>(() => Client("wrong-key", verify: true).QueryAsync(new QueryRequest { ShopId = shop, OrderId = "x" }));
    }

    [Fact]
    public async Task Registration_ResolvesServices_AndHttpClientTakesTimeout()
    {
        // A loopback port that takes the connection and never answers: only the timeout ends the call, well within 10 s.
        var silent = new TcpListener(IPAddress.Loopback, 0);
        silent.Start();
        // A timeout of one tick makes the HttpClient give up at once. AddReconciliationDownloader
        // is chained on the same collection so that both registrations are checked.
        var provider = new ServiceCollection()
            .AddPaymentSdk(new PaymentOptions { BaseUrl = $"http://127.0.0.1:{((IPEndPoint)silent.LocalEndpoint).Port}", ProgramId = GatewayFixture.ProgramId, AppKey = GatewayFixture.AppKey, Timeout = TimeSpan.FromTicks(1) })
            .AddReconciliationDownloader(new SftpOptions { Host = "127.0.0.1" })
            .BuildServiceProvider();

        Assert.IsType<CallbackVerifier>(provider.GetRequiredService<ICallbackVerifier>());
        Assert.IsType<SftpReconciliationDownloader>(provider.GetRequiredService<IReconciliationDownloader>());
        var client = provider.GetRequiredService<IPaymentClient>();
        // The 10-second WaitAsync only bounds the test. The expected TaskCanceledException comes
        // from the client's own timeout, since a WaitAsync timeout would throw TimeoutException
        // instead.
        await Assert.ThrowsAsync<TaskCanceledException>(() => client.QueryAsync(new QueryRequest { OrderId = "x" }).WaitAsync(TimeSpan.FromSeconds(10)));
        silent.Stop();
    }

    [Fact]
    public async Task ProgramId_IsAlwaysTheConfiguredOne()
    {
        // Sets P999 on the request. Afterwards the request holds the configured P100, so the
        // client writes the field on the caller's request object itself.
        var request = new QueryRequest { ProgramId = "P999", ShopId = "S1", OrderId = NewId() };

        var reply = await new PaymentClient(new HttpClient(), new PaymentOptions { BaseUrl = _gateway.BaseUrl, ProgramId = GatewayFixture.ProgramId, AppKey = GatewayFixture.AppKey }, new ELROLIN.Payment.PaymentSdk.Crypto.SignatureService())
            .QueryAsync(request);

        Assert.Equal(GatewayFixture.ProgramId, request.ProgramId);
        // The order id is new, so the gateway answers with its order-not-found message; the call
        // went through under the configured id.
        Assert.Equal("订单不存在", reply.ErrorMsg);
    }
}
