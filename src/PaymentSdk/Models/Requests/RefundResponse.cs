using System.Text.Json.Serialization;
using ELROLIN.Payment.PaymentSdk.Enums;
using ELROLIN.Payment.PaymentSdk.Serialization;

namespace ELROLIN.Payment.PaymentSdk.Models.Requests;

/// <summary>
/// 申请单笔退款的响应参数。
/// </summary>
public sealed class RefundResponse : PaymentResponse
{
    /// <summary>平台退款订单ID。</summary>
    public string? PlatRefundOrderId { get; set; }

    /// <summary>退款订单ID。</summary>
    public string? RefundOrderId { get; set; }

    /// <summary>支付订单ID。</summary>
    public string? OrderId { get; set; }

    /// <summary>退款状态。</summary>
    [JsonConverter(typeof(RefundStatusConverter))]
    public RefundStatus RefundStatus { get; set; }

    /// <summary>退款金额（元）。</summary>
    [JsonConverter(typeof(NumericAsStringConverter<decimal>))]
    public decimal RefundMoney { get; set; }

    /// <summary>已退手续费（元）。</summary>
    [JsonConverter(typeof(NumericAsStringConverter<decimal>))]
    public decimal? Commission { get; set; }

    /// <summary>订单类型。</summary>
    public OrderType OrderType { get; set; }

    /// <summary>退款交易流水号。</summary>
    public string? RefundTransactionId { get; set; }
}
