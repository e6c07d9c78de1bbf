using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace ELROLIN.Payment.PaymentSdk.Models.Requests;

/// <summary>
/// 异步撤销订单的请求参数。
/// </summary>
public sealed class CancelOrderRequest : PaymentRequest
{
    /// <summary>支付订单ID。</summary>
    public string? OrderId { get; set; }

    /// <summary>商户订单号。</summary>
    public string? OutTradeNo { get; set; }
}
