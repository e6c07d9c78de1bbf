using System.Text.Json.Serialization;

namespace ELROLIN.Payment.PaymentSdk.Models.Requests;

/// <summary>
/// 分账响应参数。
/// </summary>
public sealed class ProfitOrderResponse : PaymentResponse
{
    /// <summary>分账状态（0=成功，1=处理中）。</summary>
    public string? ProfitStatus { get; set; }

    /// <summary>分账内部订单号。</summary>
    public string? ProfitOrderId { get; set; }

    /// <summary>截止分账时间（yyyyMMddHHmmss）。</summary>
    public string? ProfitTime { get; set; }
}
