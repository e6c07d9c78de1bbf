using System.ComponentModel.DataAnnotations;

namespace ELROLIN.Payment.PaymentSdk.Models.Requests;

/// <summary>
/// 扫码支付下单的响应参数。
/// </summary>
public sealed class BuyPayResponse : PaymentResponse
{
    /// <summary>扫码支付 code_url。</summary>
    public string? Url { get; set; }
}
