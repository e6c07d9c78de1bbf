using System.Text.Json.Serialization;
using ELROLIN.Payment.PaymentSdk.Enums;
using ELROLIN.Payment.PaymentSdk.Serialization;

namespace ELROLIN.Payment.PaymentSdk.Models.Requests;

/// <summary>
/// JSAPI 下单响应参数。
/// </summary>
public sealed class JsNativePayResponse : PaymentResponse
{
    /// <summary>平台订单ID。</summary>
    public string? OrderId { get; set; }

    /// <summary>商户订单号。</summary>
    public string? OutTradeNo { get; set; }

    /// <summary>订单类型。</summary>
    public OrderType? OrderType { get; set; }

    /// <summary>公众账号 ID。</summary>
    public string? Appid { get; set; }

    /// <summary>扩展字段。</summary>
    public string? Package { get; set; }

    /// <summary>时间戳，标准北京时间，时区为东八区。</summary>
    public string? TimeStamp { get; set; }

    /// <summary>随机字符串。</summary>
    public string? NonceStr { get; set; }

    /// <summary>签名方式。</summary>
    public string? SignType { get; set; }

    /// <summary>签名。</summary>
    public string? PaySign { get; set; }

    /// <summary>交易流水号。</summary>
    public string? TradeNumber { get; set; }

    /// <summary>H5 跳转落地页。</summary>
    public string? Url { get; set; }
}
