// Stand-in for the ChinaUMS open platform that ChinaUMSPayChannel calls: it issues access tokens,
// checks them and the H5 link signatures itself, and keeps an in-memory book of the POS and remote
// orders, refunds and receipts it was sent.
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace PayGateway;

public sealed class ChinaUmsGateway
{
    private const string NotFound = "订单不存在";

    private static readonly JsonSerializerOptions Json = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    private static readonly string[] DateFormats = ["yyyyMMddHHmmss", "yyyy-MM-dd HH:mm:ss", "yyyyMMdd", "yyyy-MM-dd"];

    private readonly IConfiguration _config;
    private readonly object _lock = new();
    private readonly Dictionary<string, DateTime> _tokens = new();
    /// <summary>
    /// Orders, refunds, transactions and receipts live only in this process's memory and are lost
    /// when it stops, whereas the real platform keeps them.
    /// </summary>
    private readonly Dictionary<string, Order> _orders = new();
    private readonly List<Trans> _trans = new();
    private readonly List<JsonObject> _receipts = new();
    private int _seq;

    public ChinaUmsGateway(IConfiguration config)
    {
        _config = config;
    }

    /// <summary>
    /// How many access tokens were issued so far.
    /// </summary>
    public int TokensIssued { get; private set; }

    /// <summary>
    /// Makes every issued token stale, as when the platform expires them early.
    /// </summary>
    public void RevokeTokens()
    {
        lock (_lock)
            _tokens.Clear();
    }

    private sealed class Order
    {
        public string Mid, Tid, OrderId, Wallet, BuyerId, Status;
        public int Amount;
        public List<Refund> Refunds = new();
        public int Left => Amount - Refunds.Sum(r => r.Amount);
    }

    private sealed class Refund
    {
        public string RefundId, PlatformId, Time;
        public int Amount;
    }

    private sealed class Trans
    {
        public string Mid, Tid, OrderId, RefNo, DealType;
        public DateTime Time;
        public int Amount;
    }

    public void Map(WebApplication app)
    {
        app.MapPost("/v1/token/access", IssueToken);
        Post(app, "/v6/poslink/transaction/pay", PosPay);
        Post(app, "/v6/poslink/transaction/query", PosQuery);
        Post(app, "/v2/poslink/transaction/refund", PosRefund);
        Post(app, "/v6/poslink/transaction/query-refund", PosQueryRefund);
        Post(app, "/v1/netpay/wx/unified-order", req => Remote(req, UnifiedOrder));
        Post(app, "/v1/netpay/query", req => Remote(req, RemoteQuery));
        Post(app, "/v1/netpay/refund", req => Remote(req, RemoteRefund));
        Post(app, "/v1/netpay/refund-query", req => Remote(req, RemoteQueryRefund));
        Post(app, "/v1/uis/wf/query-trans", QueryTrans);
        Post(app, "/v1/uis/wf/query-settle-detail", QuerySettle);
        Post(app, "/v1/ccsp/shopping-receipts/jumpinfos", Receipt);
        Post(app, "/v1/ccsp/commerce-receipts/sync", Receipt);
        foreach (var path in new[] { "/v1/netpay/wxpay/h5-to-minipay", "/v1/netpay/trade/h5-pay", "/v1/netpay/uac/order" })
            app.MapGet(path, H5Pay);
        // Stand-in only: plays the buyer paying a waiting remote order.
        app.MapPost("/stand-in/netpay/pay/{mid}/{merOrderId}", (string mid, string merOrderId) =>
        {
            lock (_lock)
            {
                if (!_orders.TryGetValue(mid + "/" + merOrderId, out var order))
                    return Results.NotFound();
                if (order.Status != "WAIT_BUYER_PAY")
                    return Results.Conflict();
                order.Status = "TRADE_SUCCESS";
                order.BuyerId = "o" + Hash(merOrderId)[..16];
                Record(order.Mid, order.Tid, order.OrderId, order.Amount, "00");
                return Results.Ok(new { merOrderId, status = order.Status });
            }
        });
    }

    private async Task IssueToken(HttpContext ctx)
    {
        var req = (await JsonNode.ParseAsync(ctx.Request.Body)).AsObject();
        string appId = S(req, "appId"), timestamp = S(req, "timestamp"), nonce = S(req, "nonce");
        var appKey = appId == null ? null : _config[$"ChinaUMS:Apps:{appId}"];
        JsonObject reply;
        if (appKey == null || S(req, "signature") != Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(appId + timestamp + nonce + appKey))).ToLowerInvariant())
            reply = new JsonObject { ["errCode"] = "1001", ["errInfo"] = "签名错误" };
        else
        {
            var expiresIn = _config.GetValue("ChinaUMS:TokenExpiresIn", 3600);
            var token = Guid.NewGuid().ToString("N");
            lock (_lock)
            {
                _tokens[token] = DateTime.Now.AddSeconds(expiresIn);
                TokensIssued++;
            }
            reply = new JsonObject { ["errCode"] = "0000", ["errInfo"] = "正常", ["accessToken"] = token, ["expiresIn"] = expiresIn };
        }
        await Write(ctx, reply);
    }

    private void Post(WebApplication app, string path, Func<JsonObject, JsonObject> handler)
    {
        app.MapPost(path, async ctx =>
        {
            var req = (await JsonNode.ParseAsync(ctx.Request.Body)).AsObject();
            var auth = ctx.Request.Headers.Authorization.ToString();
            const string prefix = "OPEN-ACCESS-TOKEN AccessToken=";
            JsonObject reply;
            lock (_lock)
            {
                reply = auth.StartsWith(prefix) && _tokens.TryGetValue(auth[prefix.Length..], out var expiry) && expiry > DateTime.Now
                    ? handler(req)
                    : new JsonObject { ["errCode"] = "1000", ["errInfo"] = "AccessToken无效" };
            }
            await Write(ctx, reply);
        });
    }

    /// <summary>
    /// In this stub any non-empty pay code is paid at once, with the wallet chosen only from its
    /// first digit. On the real platform the code goes to the wallet, which can decline it or leave
    /// the payment waiting on the buyer.
    /// </summary>
    private JsonObject PosPay(JsonObject req)
    {
        string mid = S(req, "merchantCode"), orderId = S(req, "merchantOrderId"), payCode = S(req, "payCode");
        if (mid == null || orderId == null || _orders.ContainsKey(mid + "/" + orderId))
            return Error("ER", "订单号为空或重复");
        if (string.IsNullOrEmpty(payCode))
            return Error("FAIL", "付款码无效");
        var order = new Order
        {
            Mid = mid,
            Tid = S(req, "terminalCode"),
            OrderId = orderId,
            Amount = (int)req["transactionAmount"],
            Wallet = payCode[0] == '1' ? "微信钱包" : payCode[0] == '6' ? "银联二维码" : "支付宝钱包",
            BuyerId = "b" + Hash(payCode)[..16],
            Status = "TRADE_SUCCESS",
        };
        _orders[mid + "/" + orderId] = order;
        var trans = Record(mid, order.Tid, orderId, order.Amount, "00");
        return new JsonObject
        {
            ["errCode"] = "00",
            ["errInfo"] = "成功",
            ["orderId"] = trans.RefNo,
            ["thirdPartyName"] = order.Wallet,
            ["thirdPartyOrderId"] = "T" + trans.RefNo,
            ["thirdPartyBuyerId"] = order.BuyerId,
            ["transactionAmount"] = order.Amount,
            ["actualTransactionAmount"] = order.Amount,
            ["transactionTime"] = trans.Time.ToString("yyyyMMddHHmmss"),
        };
    }

    private JsonObject PosQuery(JsonObject req)
    {
        if (!_orders.TryGetValue(S(req, "merchantCode") + "/" + S(req, "merchantOrderId"), out var order))
            return Error("ER", NotFound);
        return new JsonObject
        {
            ["errCode"] = "00",
            ["queryResCode"] = "00",
            ["orderStatus"] = order.Status,
            ["merchantOrderId"] = order.OrderId,
            ["thirdPartyName"] = order.Wallet,
            ["thirdPartyBuyerId"] = order.BuyerId,
            ["originalTransactionAmount"] = order.Amount,
            ["actualTransactionAmount"] = order.Amount,
            ["amount"] = order.Amount,
            ["refundedAmount"] = order.Amount - order.Left,
        };
    }

    private JsonObject PosRefund(JsonObject req)
    {
        if (!_orders.TryGetValue(S(req, "merchantCode") + "/" + S(req, "merchantOrderId"), out var order))
            return Error("ER", NotFound);
        var (refund, error) = AddRefund(order, S(req, "refundRequestId"), (int?)req["transactionAmount"] ?? 0);
        if (refund == null)
            return Error("ER", error);
        return new JsonObject
        {
            ["errCode"] = "00",
            ["orderId"] = refund.PlatformId,
            ["platformRefundOrderId"] = refund.PlatformId,
            ["transactionAmount"] = refund.Amount,
            ["thirdPartyName"] = order.Wallet,
        };
    }

    private JsonObject PosQueryRefund(JsonObject req)
    {
        if (!_orders.TryGetValue(S(req, "merchantCode") + "/" + S(req, "merchantOrderId"), out var order))
            return Error("ER", NotFound);
        var refund = order.Refunds.FirstOrDefault(r => r.RefundId == S(req, "refundRequestId"));
        if (refund == null)
            return Error("ER", "退款" + NotFound);
        return new JsonObject
        {
            ["errCode"] = "00",
            ["queryResCode"] = "00",
            ["platformRefundOrderId"] = refund.PlatformId,
            ["transactionAmount"] = refund.Amount,
            ["transactionTime"] = refund.Time,
            ["thirdPartyName"] = order.Wallet,
        };
    }

    /// <summary>
    /// Remote (netpay) calls need mid, tid, instMid and requestTimestamp, and work on orders keyed
    /// by mid and merOrderId.
    /// </summary>
    private JsonObject Remote(JsonObject req, Func<JsonObject, string, JsonObject> handler)
    {
        if (new[] { "mid", "tid", "instMid", "requestTimestamp", "merOrderId" }.Any(k => string.IsNullOrEmpty(S(req, k))))
            return RemoteError("BAD_REQUEST", "缺少必填参数");
        var reply = handler(req, S(req, "mid") + "/" + S(req, "merOrderId"));
        reply["msgId"] = S(req, "msgId");
        reply["merOrderId"] = S(req, "merOrderId");
        return reply;
    }

    /// <summary>
    /// The miniPayRequest here is made from SHA-256 hex strings, and its paySign is not an RSA
    /// signature, although signType says RSA. WeChat would not accept it, unlike a real unified
    /// order's.
    /// </summary>
    private JsonObject UnifiedOrder(JsonObject req, string key)
    {
        if (_orders.ContainsKey(key))
            return RemoteError("DUP_ORDER", "订单号重复");
        var order = NewRemoteOrder(S(req, "mid"), S(req, "tid"), S(req, "merOrderId"), (int?)req["totalAmount"] ?? 0);
        var nonce = Hash(key)[..16];
        return new JsonObject
        {
            ["errCode"] = "SUCCESS",
            ["status"] = order.Status,
            ["targetSys"] = "WXPay",
            ["totalAmount"] = order.Amount,
            ["miniPayRequest"] = new JsonObject
            {
                ["appId"] = S(req, "subAppId"),
                ["timeStamp"] = DateTimeOffset.Now.ToUnixTimeSeconds().ToString(),
                ["nonceStr"] = nonce,
                ["package"] = "prepay_id=" + Hash(nonce)[..20],
                ["signType"] = "RSA",
                ["paySign"] = Hash(key + nonce),
            },
        };
    }

    private JsonObject RemoteQuery(JsonObject req, string key)
    {
        if (!_orders.TryGetValue(key, out var order))
            return RemoteError("NO_ORDER", NotFound);
        return new JsonObject
        {
            ["errCode"] = "SUCCESS",
            ["status"] = order.Status,
            ["totalAmount"] = order.Amount,
            ["buyerId"] = order.BuyerId,
            ["targetOrderId"] = "T" + Hash(key)[..20],
        };
    }

    private JsonObject RemoteRefund(JsonObject req, string key)
    {
        if (!_orders.TryGetValue(key, out var order) || order.Status != "TRADE_SUCCESS")
            return RemoteError("NO_ORDER", NotFound);
        var (refund, error) = AddRefund(order, S(req, "refundOrderId"), (int?)req["refundAmount"] ?? 0);
        if (refund == null)
            return RemoteError("REFUND_AMOUNT_ERROR", error);
        return new JsonObject
        {
            ["errCode"] = "SUCCESS",
            ["status"] = "TRADE_SUCCESS",
            ["refundStatus"] = "SUCCESS",
            ["refundOrderId"] = refund.RefundId,
            ["platformRefundOrderId"] = refund.PlatformId,
            ["refundAmount"] = refund.Amount,
            ["totalAmount"] = order.Amount,
        };
    }

    private JsonObject RemoteQueryRefund(JsonObject req, string key)
    {
        var refund = _orders.TryGetValue(key, out var order) ? order.Refunds.FirstOrDefault(r => r.RefundId == S(req, "refundOrderId")) : null;
        if (refund == null)
            return RemoteError("NO_ORDER", NotFound);
        return new JsonObject
        {
            ["errCode"] = "SUCCESS",
            ["status"] = "TRADE_SUCCESS",
            ["refundStatus"] = "SUCCESS",
            ["refundOrderId"] = refund.RefundId,
            ["platformRefundOrderId"] = refund.PlatformId,
            ["refundTargetOrderId"] = "T" + refund.PlatformId,
            ["sendBackAmount"] = refund.Amount,
            ["totalAmount"] = order.Amount,
            ["payTime"] = refund.Time,
        };
    }

    private JsonObject QueryTrans(JsonObject req)
    {
        if (!TryDate(S(req, "transBeginTime"), out var begin) || !TryDate(S(req, "transEndTime"), out var end))
            return new JsonObject { ["respCode"] = "06000001", ["respDesc"] = "时间格式错误" };
        var found = _trans.Where(t => t.Mid == S(req, "mchntNo") && t.Time >= begin && t.Time <= end).ToList();
        var pageIdx = int.TryParse(S(req, "pageIdx"), out var p) && p > 0 ? p : 1;
        var pageSize = int.TryParse(S(req, "pageSize"), out var z) && z > 0 ? z : 20;
        var page = found.Skip((pageIdx - 1) * pageSize).Take(pageSize).Select(t => (JsonNode)new JsonObject
        {
            ["refNo"] = t.RefNo,
            ["merOrderId"] = t.OrderId,
            ["termNo"] = t.Tid,
            ["transDt"] = t.Time.ToString("yyyyMMdd"),
            ["transTm"] = t.Time.ToString("HHmmss"),
            ["transAmt"] = t.Amount / 100m,
            ["dealType"] = t.DealType,
            ["transType"] = t.DealType == "00" ? "消费" : "退货",
            ["transStatus"] = "00",
        }).ToArray();
        return new JsonObject
        {
            ["respCode"] = "06000000",
            ["respDesc"] = "成功",
            ["total"] = found.Count.ToString(),
            ["finalPage"] = pageIdx * pageSize >= found.Count ? "1" : "0",
            ["queryResult"] = new JsonArray(page),
        };
    }

    private JsonObject QuerySettle(JsonObject req)
    {
        if (!TryDate(S(req, "statementsDate"), out var day))
            return Error("ER", "日期格式错误");
        var list = new JsonArray(_trans.Where(t => t.Mid == S(req, "merchantCode") && t.Time.Date == day.Date).Select(t => (JsonNode)new JsonObject
        {
            ["merOrderId"] = t.OrderId,
            ["refNo"] = t.RefNo,
            ["termNo"] = t.Tid,
            ["transAmt"] = t.Amount,
            ["dealType"] = t.DealType,
            ["transTime"] = t.Time.ToString("yyyyMMddHHmmss"),
        }).ToArray());
        return new JsonObject { ["errCode"] = "00", ["statementList"] = list.ToJsonString(Json) };
    }

    private JsonObject Receipt(JsonObject req)
    {
        if (!_orders.Values.Any(o => o.OrderId == S(req, "orderNo")) || string.IsNullOrEmpty(S(req, "shoppingReceipts")))
            return Error("FAIL", NotFound);
        _receipts.Add((JsonObject)req.DeepClone());
        return new JsonObject { ["errCode"] = "00", ["errInfo"] = "成功" };
    }

    /// <summary>
    /// H5 links: OPEN-FORM-PARAM with a Base64 HMAC-SHA256 signature, keyed with the app key, over
    /// appId + timestamp + nonce + SHA-256 hex of content.
    /// </summary>
    private IResult H5Pay(HttpContext ctx)
    {
        var q = ctx.Request.Query;
        string appId = q["appId"], content = q["content"];
        var appKey = appId == null ? null : _config[$"ChinaUMS:Apps:{appId}"];
        if (q["authorization"] != "OPEN-FORM-PARAM" || appKey == null || content == null)
            return Results.Unauthorized();
        var contentHash = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(content))).ToLowerInvariant();
        var expected = Convert.ToBase64String(HMACSHA256.HashData(Encoding.UTF8.GetBytes(appKey), Encoding.UTF8.GetBytes(appId + q["timestamp"] + q["nonce"] + contentHash)));
        if (q["signature"] != expected)
            return Results.Unauthorized();
        var input = JsonNode.Parse(content).AsObject();
        lock (_lock)
        {
            var key = S(input, "mid") + "/" + S(input, "merOrderId");
            if (!_orders.ContainsKey(key))
                NewRemoteOrder(S(input, "mid"), S(input, "tid"), S(input, "merOrderId"), (int?)input["totalAmount"] ?? 0);
        }
        return Results.Content($"<html><body>收银台 {S(input, "merOrderId")}</body></html>", "text/html; charset=utf-8");
    }

    private Order NewRemoteOrder(string mid, string tid, string merOrderId, int amount)
    {
        var order = new Order { Mid = mid, Tid = tid, OrderId = merOrderId, Amount = amount, Status = "WAIT_BUYER_PAY" };
        _orders[mid + "/" + merOrderId] = order;
        return order;
    }

    private (Refund, string) AddRefund(Order order, string refundId, int amount)
    {
        if (string.IsNullOrEmpty(refundId) || order.Refunds.Any(r => r.RefundId == refundId))
            return (null, "退款单号为空或重复");
        if (amount <= 0 || amount > order.Left)
            return (null, "退款金额超过可退金额");
        var trans = Record(order.Mid, order.Tid, order.OrderId, amount, "01");
        var refund = new Refund { RefundId = refundId, PlatformId = trans.RefNo, Amount = amount, Time = trans.Time.ToString("yyyyMMddHHmmss") };
        order.Refunds.Add(refund);
        return (refund, null);
    }

    private Trans Record(string mid, string tid, string orderId, int amount, string dealType)
    {
        var trans = new Trans { Mid = mid, Tid = tid, OrderId = orderId, Amount = amount, DealType = dealType, Time = DateTime.Now, RefNo = (++_seq).ToString("D12") };
        _trans.Add(trans);
        return trans;
    }

    private static bool TryDate(string text, out DateTime value)
        => DateTime.TryParseExact(text, DateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out value);

    private static string S(JsonObject o, string name) => o[name]?.ToString();

    private static JsonObject Error(string code, string info) => new() { ["errCode"] = code, ["errInfo"] = info };

    private static JsonObject RemoteError(string code, string msg) => new() { ["errCode"] = code, ["errMsg"] = msg };

    private static string Hash(string s) => Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(s))).ToLowerInvariant();

    private static async Task Write(HttpContext ctx, JsonObject reply)
    {
        ctx.Response.ContentType = "application/json; charset=utf-8";
        await ctx.Response.WriteAsync(reply.ToJsonString(Json));
    }
}
