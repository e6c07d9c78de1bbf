using System.Text.Json.Serialization;

namespace ELROLIN.Payment.PaymentSdk.Models.Requests;

/// <summary>
/// 微信小程序唤醒支付响应参数。
/// </summary>
public sealed class MiniAppPayResponse : PaymentResponse
{
    /// <summary>平台订单ID。</summary>
    public string? OrderId { get; set; }

    /// <summary>商户订单号。</summary>
    public string? OutTradeNo { get; set; }

    /// <summary>微信 AppID。</summary>
    public string? Appid { get; set; }

    /// <summary>随机字符串。</summary>
    public string? NonceStr { get; set; }

    /// <summary>订单详情扩展字符串。</summary>
    public string? Package { get; set; }

    /// <summary>签名。</summary>
    public string? PaySign { get; set; }

    /// <summary>微信支付完成时间。</summary>
    public string? TimeEnd { get; set; }

    /// <summary>签名算法。</summary>
    public string? SignType { get; set; }

    /// <summary>交易流水号。</summary>
    public string? TradeNumber { get; set; }

    /// <summary>打开的小程序的路径。</summary>
    public string? Path { get; set; }
}
