// Stand-in for the payment gateway that PaymentClient and CopotePayChannel call (POST /api/*.do):
// it checks each request's sign, keeps an in-memory book of orders, refunds, profit orders and
// merchant settings, and answers signed replies from that book.
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace PayGateway;

public sealed class CopoteGateway
{
    private const string Paid = "0", Paying = "1", Cancelled = "2";

    private static readonly JsonSerializerOptions Json = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    private readonly IConfiguration _config;
    private readonly object _lock = new();
    private readonly Dictionary<string, Order> _orders = new();
    private readonly List<Refund> _refunds = new();
    private readonly Dictionary<string, Profit> _profits = new();
    private readonly Dictionary<string, JsonObject> _settings = new();
    private int _seq;

    public CopoteGateway(IConfiguration config)
    {
        _config = config;
    }

    private sealed class Order
    {
        public string OrderId, OutTradeNo, ShopId, OrderType, Status, StartTime, TimeEnd, TransactionId, Openid;
        public decimal Money;
        public List<Refund> Refunds = new();
        public decimal Refunded => Refunds.Sum(r => r.Money);
    }

    private sealed class Refund
    {
        public string PlatRefundOrderId, RefundOrderId, Time;
        public bool Refunding;
        public Order Order;
        public decimal Money;
    }

    private sealed class Profit
    {
        public string ProfitOrderId;
        public Order Order;
        public decimal Money, Backed;
    }

    public void Map(WebApplication app)
    {
        app.MapPost("/api/v3/vprePay.do", ctx => Handle(ctx, "vprePay"));
        app.MapPost("/api/{name}.do", (HttpContext ctx, string name) => Handle(ctx, name));
        // Stand-in only: plays the buyer paying a waiting order.
        app.MapPost("/stand-in/pay/{orderId}", (string orderId) =>
        {
            lock (_lock)
            {
                if (!_orders.TryGetValue(orderId, out var order))
                    return Results.NotFound();
                if (order.Status != Paying)
                    return Results.Conflict();
                MarkPaid(order, "o" + Hash(orderId));
                return Results.Ok(new { order_id = orderId, status = "paid" });
            }
        });
    }

    private async Task Handle(HttpContext ctx, string name)
    {
        using var doc = await JsonDocument.ParseAsync(ctx.Request.Body);
        var req = SignFields(doc.RootElement);
        var programId = req.GetValueOrDefault("program_id");
        var key = programId == null ? null : _config[$"Copote:Keys:{programId}"];

        JsonObject reply;
        if (key == null || req.GetValueOrDefault("sign") != Sign(req, key))
            reply = Fail("签名错误");
        else
            lock (_lock)
                reply = Answer(name, req, $"{ctx.Request.Scheme}://{ctx.Request.Host}");

        if (key != null)
        {
            using var replyDoc = JsonDocument.Parse(reply.ToJsonString(Json));
            reply["sign"] = Sign(SignFields(replyDoc.RootElement), key);
        }
        ctx.Response.ContentType = "application/json";
        await ctx.Response.WriteAsync(reply.ToJsonString(Json));
    }

    private JsonObject Answer(string name, Dictionary<string, string> req, string baseUrl)
    {
        string F(string k) => string.IsNullOrEmpty(req.GetValueOrDefault(k)) ? null : req[k];

        switch (name)
        {
            case "buyPay":
            case "jsNativePay":
            case "vprePay":
            case "miniAppPay":
            {
                if (F("order_id") == null || _orders.ContainsKey(F("order_id")))
                    return Fail("订单号为空或重复");
                var order = NewOrder(req, F("order_type") ?? "weixin");
                order.Openid = F("openid");
                var url = $"{baseUrl}/stand-in/pay/{order.OrderId}";
                var reply = Success(("order_id", order.OrderId), ("out_trade_no", order.OutTradeNo));
                if (name == "buyPay")
                    reply["url"] = url;
                else if (name == "vprePay")
                    reply["code_url"] = url;
                else
                {
                    var nonce = Hash(order.OutTradeNo)[..16];
                    reply["appid"] = F("appid");
                    reply["nonce_str"] = nonce;
                    reply["package"] = "prepay_id=" + order.OutTradeNo;
                    reply["sign_type"] = "MD5";
                    reply["pay_sign"] = Hash(order.OutTradeNo + nonce).ToUpperInvariant();
                    reply["trade_number"] = order.OutTradeNo;
                    if (name == "jsNativePay")
                    {
                        reply["order_type"] = order.OrderType;
                        reply["time_stamp"] = DateTimeOffset.Now.ToUnixTimeSeconds().ToString();
                        reply["url"] = url;
                    }
                }
                return reply;
            }
            case "microPay":
            {
                if (F("order_id") == null || _orders.ContainsKey(F("order_id")))
                    return Fail("订单号为空或重复");
                if (F("auth_code") == null)
                    return Success(("pay_status", "fail"), ("error_msg", "付款码为空"));
                var code = F("auth_code");
                var order = NewOrder(req, F("order_type") ?? (code[0] == '1' ? "weixin" : code[0] == '6' ? "unionpay" : "alipay"));
                // Above this amount the buyer must confirm with a password: the order waits for the buyer.
                if (order.Money > _config.GetValue("Copote:PasswordAbove", 1000m))
                    return Success(("pay_status", "paying"), ("order_id", order.OrderId), ("out_trade_no", order.OutTradeNo), ("order_type", order.OrderType));
                MarkPaid(order, "o" + Hash(code));
                return Success(("pay_status", "success"), ("order_id", order.OrderId), ("out_trade_no", order.OutTradeNo),
                    ("order_type", order.OrderType), ("time_end", order.TimeEnd), ("transaction_id", order.TransactionId),
                    ("channel_trade_no", "CH" + order.TransactionId), ("pay_ble", Amount(order.Money)),
                    ("paid_out", Amount(order.Money)), ("sub_openid", order.Openid));
            }
            case "query":
            {
                var order = FindOrder(F("order_id"), F("out_trade_no"))
                    ?? _orders.Values.FirstOrDefault(o => F("transaction_id") != null && o.TransactionId == F("transaction_id"));
                if (order == null)
                    return Fail("订单不存在");
                var reply = Success(("shop_id", order.ShopId), ("pay_ble", Amount(order.Money)),
                    ("paid_out", Amount(order.Status == Paid ? order.Money : 0)), ("order_status", order.Status),
                    ("start_time", order.StartTime), ("time_end", order.TimeEnd), ("out_trade_no", order.OutTradeNo),
                    ("transaction_id", order.TransactionId), ("order_id", order.OrderId), ("openid", order.Openid),
                    ("order_type", order.OrderType), ("refund_status", order.Refunds.Count > 0 ? "1" : "0"),
                    ("refund_money", Amount(order.Refunded)));
                if (order.Refunds.Count > 0)
                {
                    reply["refund_time"] = order.Refunds[^1].Time;
                    reply["refund_info_list"] = new JsonArray(order.Refunds.Select(r => (JsonNode)RefundInfo(r)).ToArray()).ToJsonString(Json);
                }
                return reply;
            }
            case "refund":
            {
                var order = FindOrder(F("order_id") ?? F("shop_order_id"), null);
                if (order == null || order.Status != Paid)
                    return Fail("订单不存在或未支付");
                var left = order.Money - order.Refunded;
                var money = F("money") == null ? left : decimal.Parse(F("money"), CultureInfo.InvariantCulture);
                if (money <= 0 || money > left)
                    return Fail("退款金额超过可退金额");
                // Refunds to a UnionPay order go through the bank and stay in progress.
                var refund = new Refund
                {
                    PlatRefundOrderId = "RF" + Next(),
                    Order = order,
                    Money = money,
                    Time = Now(),
                    Refunding = order.OrderType == "unionpay",
                };
                refund.RefundOrderId = F("refund_order_id") ?? refund.PlatRefundOrderId;
                order.Refunds.Add(refund);
                _refunds.Add(refund);
                return Success(("plat_refund_order_id", refund.PlatRefundOrderId), ("refund_order_id", refund.RefundOrderId),
                    ("order_id", order.OrderId), ("refund_status", refund.Refunding ? "processing" : "success"), ("refund_money", Amount(money)),
                    ("order_type", order.OrderType), ("refund_transaction_id", "T" + refund.PlatRefundOrderId));
            }
            case "queryRefundOrder":
            {
                var refund = _refunds.FirstOrDefault(r =>
                    (F("plat_refund_order_id") != null && r.PlatRefundOrderId == F("plat_refund_order_id")) ||
                    (F("refund_order_id") != null && r.RefundOrderId == F("refund_order_id")));
                if (refund == null)
                    return Fail("退款单不存在");
                var reply = RefundInfo(refund);
                reply["result_code"] = "success";
                reply["out_refund_id"] = "T" + refund.PlatRefundOrderId;
                return reply;
            }
            case "cancelOrder":
            case "userCancelOrder":
            {
                var order = FindOrder(F("order_id"), F("out_trade_no"));
                if (order == null || order.Status != Paying)
                    return Fail("订单不存在或不可撤销");
                order.Status = Cancelled;
                return Success();
            }
            case "profitorder":
            {
                var order = FindOrder(F("order_id"), F("out_trade_no"));
                if (order == null || order.Status != Paid)
                    return Fail("订单不存在或未支付");
                var rules = F("profit_rule_list") == null ? new JsonArray() : JsonNode.Parse(F("profit_rule_list")).AsArray();
                var money = rules.Sum(r => decimal.Parse((string)r["money"], CultureInfo.InvariantCulture));
                if (money > order.Money - order.Refunded)
                    return Fail("分账金额超过订单金额");
                var profit = new Profit { ProfitOrderId = "PF" + Next(), Order = order, Money = money };
                _profits[profit.ProfitOrderId] = profit;
                return Success(("profit_status", "0"), ("profit_order_id", profit.ProfitOrderId), ("profit_time", Now()));
            }
            case "profitorderback":
            {
                var profit = F("profit_order_id") == null ? null : _profits.GetValueOrDefault(F("profit_order_id"));
                if (profit == null || (F("order_id") != null && profit.Order.OrderId != F("order_id")))
                    return Fail("分账单不存在");
                var back = decimal.Parse(F("ps_order_back_money") ?? "0", CultureInfo.InvariantCulture);
                if (back <= 0 || back > profit.Money - profit.Backed)
                    return Fail("回退金额超过分账金额");
                profit.Backed += back;
                return Success(("profit_order_back_id", "PB" + Next()));
            }
            case "setMerchantWxAppMsg":
                _settings[req["program_id"] + "/" + F("shop_id")] = Success(("config_type", F("config_type")), ("auth_list", F("auth_list")),
                    ("appid_list", new JsonArray(new JsonObject { ["sub_appid"] = F("appid") })));
                return Success();
            case "searchMerchantWxAppMsg":
                return _settings.TryGetValue(req["program_id"] + "/" + F("shop_id"), out var setting)
                    ? (JsonObject)setting.DeepClone()
                    : Fail("商户未设置");
            case "getOpenidByAuthCode":
                if (F("auth_code") == null)
                    return Fail("授权码为空");
                return Success(("openid", "o" + Hash(F("auth_code"))),
                    ("sub_openid", F("sub_appid") == null ? null : "o" + Hash(F("sub_appid") + F("auth_code"))));
            case "getUnionOpenid":
                if (F("code") == null)
                    return Fail("授权码为空");
                return Success(("openid", "u" + Hash(F("code"))));
            default:
                return Fail("未知接口");
        }
    }

    private Order NewOrder(Dictionary<string, string> req, string orderType)
    {
        var order = new Order
        {
            OrderId = req["order_id"],
            OutTradeNo = "CP" + Next(),
            ShopId = req.GetValueOrDefault("shop_id"),
            OrderType = orderType,
            Status = Paying,
            StartTime = Now(),
            Money = decimal.Parse(req.GetValueOrDefault("money") ?? "0", CultureInfo.InvariantCulture),
        };
        _orders[order.OrderId] = order;
        return order;
    }

    private void MarkPaid(Order order, string openid)
    {
        order.Status = Paid;
        order.TimeEnd = Now();
        order.TransactionId = "42" + Next();
        order.Openid ??= openid;
    }

    private Order FindOrder(string orderId, string outTradeNo)
        => orderId != null ? _orders.GetValueOrDefault(orderId) : _orders.Values.FirstOrDefault(o => outTradeNo != null && o.OutTradeNo == outTradeNo);

    private static JsonObject RefundInfo(Refund r) => Success(("plat_refund_order_id", r.PlatRefundOrderId),
        ("order_id", r.Order.OrderId), ("refund_order_id", r.RefundOrderId), ("refund_money", Amount(r.Money)),
        ("refund_status", r.Refunding ? "3" : "1"), ("return_commission", "0.00"), ("refund_start_time", r.Time),
        ("refund_end_time", r.Refunding ? null : r.Time));

    private string Next() => DateTime.Now.ToString("yyyyMMdd") + Interlocked.Increment(ref _seq).ToString("D6");

    private static string Now() => DateTime.Now.ToString("yyyyMMddHHmmss");

    private static string Amount(decimal money) => money.ToString("F2", CultureInfo.InvariantCulture);

    private static string Hash(string s) => Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(s))).ToLowerInvariant()[..28];

    private static JsonObject Fail(string message) => new() { ["result_code"] = "fail", ["error_msg"] = message };

    private static JsonObject Success(params (string Name, JsonNode Value)[] fields)
    {
        var reply = new JsonObject { ["result_code"] = "success" };
        foreach (var (name, value) in fields)
            if (value != null)
                reply[name] = value;
        return reply;
    }

    /// <summary>
    /// Top-level fields as signed: strings unescaped, everything else as its raw JSON.
    /// </summary>
    private static Dictionary<string, string> SignFields(JsonElement root)
    {
        var fields = new Dictionary<string, string>();
        if (root.ValueKind == JsonValueKind.Object)
            foreach (var p in root.EnumerateObject())
                fields[p.Name] = p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString() : p.Value.GetRawText();
        return fields;
    }

    /// <summary>
    /// MD5 over "k=v" pairs sorted by ordinal name (sign and nulls left out), then "&amp;key=", as
    /// upper-case hex.
    /// </summary>
    private static string Sign(Dictionary<string, string> fields, string key)
    {
        var text = string.Join("&", fields.Where(f => f.Key != "sign" && f.Value != null)
            .OrderBy(f => f.Key, StringComparer.Ordinal).Select(f => f.Key + "=" + f.Value)) + "&key=" + key;
        return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text)));
    }
}
