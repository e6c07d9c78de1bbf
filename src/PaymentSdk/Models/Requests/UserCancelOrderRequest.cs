using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace ELROLIN.Payment.PaymentSdk.Models.Requests;

/// <summary>
/// 用户取消订单（CRM 场景下）的请求参数。
/// </summary>
public sealed class UserCancelOrderRequest : PaymentRequest
{
    /// <summary>支付订单ID。</summary>
    public string? OrderId { get; set; }

    /// <summary>商户订单号。</summary>
    public string? OutTradeNo { get; set; }

    /// <summary>取消原因。</summary>
    public string? ErrorMsg { get; set; }
}
