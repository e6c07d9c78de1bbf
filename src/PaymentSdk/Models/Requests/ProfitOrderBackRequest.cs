using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;
using ELROLIN.Payment.PaymentSdk.Serialization;

namespace ELROLIN.Payment.PaymentSdk.Models.Requests;

/// <summary>
/// 分账回退请求参数。
/// </summary>
public sealed class ProfitOrderBackRequest : PaymentRequest
{
    /// <summary>平台订单ID。</summary>
    public string OrderId { get; set; } = string.Empty;

    /// <summary>分账内部订单ID。</summary>
    public string ProfitOrderId { get; set; } = string.Empty;

    /// <summary>分账商户号（平台商户号）。</summary>
    public string PsShopId { get; set; } = string.Empty;

    /// <summary>回退金额（元）。</summary>
    [JsonConverter(typeof(NumericAsStringConverter<decimal>))]
    public decimal PsOrderBackMoney { get; set; }

    /// <summary>异步回调地址。</summary>
    public string ProfitBackNotifyUrl { get; set; } = string.Empty;
}
