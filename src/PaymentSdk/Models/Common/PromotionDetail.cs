using System.Text.Json.Serialization;
using ELROLIN.Payment.PaymentSdk.Serialization;

namespace ELROLIN.Payment.PaymentSdk.Models.Common;

/// <summary>
/// 优惠金额详情描述。
/// </summary>
public sealed class PromotionDetail
{
    /// <summary>优惠ID。</summary>
    public string PromotionId { get; set; } = string.Empty;

    /// <summary>优惠名称。</summary>
    public string? PromotionName { get; set; }

    /// <summary>优惠金额（元）。</summary>
    [JsonConverter(typeof(NumericAsStringConverter<decimal>))]
    public decimal PromotionAmount { get; set; }
}
