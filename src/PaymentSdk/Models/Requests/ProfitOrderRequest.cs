using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;
using ELROLIN.Payment.PaymentSdk.Models.Common;
using ELROLIN.Payment.PaymentSdk.Serialization;

namespace ELROLIN.Payment.PaymentSdk.Models.Requests;

/// <summary>
/// 分账请求参数。
/// </summary>
public sealed class ProfitOrderRequest : PaymentRequest
{
    /// <summary>平台订单ID。</summary>
    public string OrderId { get; set; } = string.Empty;

    /// <summary>商户订单号。</summary>
    public string OutTradeNo { get; set; } = string.Empty;

    /// <summary>是否分账（1=分账，0=不分账）。</summary>
    [JsonConverter(typeof(NumericAsStringConverter<int>))]
    public int IsProfit { get; set; }

    /// <summary>分账详情列表。</summary>
    [JsonConverter(typeof(JsonStringConverter<List<ProfitRule>>))]
    public List<ProfitRule>? ProfitRuleList { get; set; }

    /// <summary>最高額度（元）。</summary>
    [JsonConverter(typeof(NumericAsStringConverter<decimal>))]
    public decimal? AuthMoney { get; set; }
}
