using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace ELROLIN.Payment.PaymentSdk.Models.Requests;

/// <summary>
/// 查询退款订单的请求参数。
/// </summary>
public sealed class QueryRefundOrderRequest : PaymentRequest
{
    /// <summary>平台退款订单号。</summary>
    public string? RefundOrderId { get; set; }

    /// <summary>退款对账单号。</summary>
    public string? PlatRefundOrderId { get; set; }
}
