using System.Text.Json.Serialization;

namespace ELROLIN.Payment.PaymentSdk.Models.Requests;

/// <summary>
/// 微信服务商预下单响应参数。
/// </summary>
public sealed class VprePayResponse : PaymentResponse
{
    /// <summary>扫码支付 code_url。</summary>
    public string? CodeUrl { get; set; }
}
