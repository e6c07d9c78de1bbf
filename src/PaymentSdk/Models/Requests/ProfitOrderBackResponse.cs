using System.Text.Json.Serialization;

namespace ELROLIN.Payment.PaymentSdk.Models.Requests;

/// <summary>
/// 分账回退响应参数。
/// </summary>
public sealed class ProfitOrderBackResponse : PaymentResponse
{
    /// <summary>分账回退ID。</summary>
    public string? ProfitOrderBackId { get; set; }
}
