using System.Text.Json.Serialization;
using ELROLIN.Payment.PaymentSdk.Enums;
using ELROLIN.Payment.PaymentSdk.Serialization;

namespace ELROLIN.Payment.PaymentSdk.Models.Requests;

/// <summary>
/// 微信条码支付响应参数。
/// </summary>
public sealed class MicroPayResponse : PaymentResponse
{
    /// <summary>付钱码支付状态。</summary>
    public string? PayStatus { get; set; }

    /// <summary>平台订单ID。</summary>
    public string? OrderId { get; set; }

    /// <summary>商户订单号。</summary>
    public string? OutTradeNo { get; set; }

    /// <summary>订单类型。</summary>
    public OrderType? OrderType { get; set; }

    /// <summary>支付完成时间。</summary>
    public string? TimeEnd { get; set; }

    /// <summary>微信支付、支付宝订单号。</summary>
    public string? TransactionId { get; set; }

    /// <summary>支付通道流水号。</summary>
    public string? ChannelTradeNo { get; set; }

    /// <summary>应付金额。</summary>
    [JsonConverter(typeof(NumericAsStringConverter<decimal>))]
    public decimal PayBle { get; set; }

    /// <summary>营销优惠金额。</summary>
    [JsonConverter(typeof(NumericAsStringConverter<decimal>))]
    public decimal? Activity { get; set; }

    /// <summary>实付金额。</summary>
    [JsonConverter(typeof(NumericAsStringConverter<decimal>))]
    public decimal PaidOut { get; set; }

    /// <summary>手续费。</summary>
    [JsonConverter(typeof(NumericAsStringConverter<decimal>))]
    public decimal? Commission { get; set; }

    /// <summary>子用户 openid（仅微信服务商渠道）。</summary>
    public string? SubOpenid { get; set; }
}
