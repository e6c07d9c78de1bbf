using System.Text.Json.Serialization;
using ELROLIN.Payment.PaymentSdk.Serialization;

namespace ELROLIN.Payment.PaymentSdk.Models.Common;

/// <summary>
/// 分账详情项。
/// </summary>
public sealed class ProfitRule
{
    /// <summary>分账商户号（二级商户号）。</summary>
    public string ShopId { get; set; } = string.Empty;

    /// <summary>分账金额（元）。</summary>
    [JsonConverter(typeof(NumericAsStringConverter<decimal>))]
    public decimal Money { get; set; }
}
