using System.Text.Json.Serialization;
using ELROLIN.Payment.PaymentSdk.Enums;
using ELROLIN.Payment.PaymentSdk.Serialization;

namespace ELROLIN.Payment.PaymentSdk.Models.Common;

/// <summary>
/// 订单退款详情。
/// </summary>
public sealed class RefundInfo
{
    /// <summary>平台退款订单号。</summary>
    public string PlatRefundOrderId { get; set; } = string.Empty;

    /// <summary>支付订单ID。</summary>
    public string OrderId { get; set; } = string.Empty;

    /// <summary>退款订单ID。</summary>
    public string? RefundOrderId { get; set; }

    /// <summary>退款金额（元）。</summary>
    [JsonConverter(typeof(NumericAsStringConverter<decimal>))]
    public decimal RefundMoney { get; set; }

    /// <summary>退款状态。</summary>
    public RefundStatus RefundStatus { get; set; }

    /// <summary>退还手续费（元）。</summary>
    [JsonConverter(typeof(NumericAsStringConverter<decimal>))]
    public decimal ReturnCommission { get; set; }

    /// <summary>退款开始时间（yyyyMMddHHmmss）。</summary>
    public string? RefundStartTime { get; set; }

    /// <summary>退款结束时间（yyyyMMddHHmmss）。</summary>
    public string? RefundEndTime { get; set; }
}
