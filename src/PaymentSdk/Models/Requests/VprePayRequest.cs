using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;
using ELROLIN.Payment.PaymentSdk.Enums;
using ELROLIN.Payment.PaymentSdk.Models.Common;
using ELROLIN.Payment.PaymentSdk.Serialization;

namespace ELROLIN.Payment.PaymentSdk.Models.Requests;

/// <summary>
/// 微信服务商预下单请求参数。
/// </summary>
public sealed class VprePayRequest : PaymentRequest
{
    /// <summary>平台订单ID。</summary>
    public string OrderId { get; set; } = string.Empty;

    /// <summary>订单金额（元）。</summary>
    [JsonConverter(typeof(NumericAsStringConverter<decimal>))]
    public decimal Money { get; set; }

    /// <summary>接口版本号。</summary>
    public string Version { get; set; } = "3.0";

    /// <summary>终端设备号。</summary>
    public string? Device { get; set; }

    /// <summary>异步回调地址。</summary>
    public string NotifyUrl { get; set; } = string.Empty;

    /// <summary>分账类型。</summary>
    public ProfitShareType? ProfitShareType { get; set; }

    /// <summary>分账信息列表。</summary>
    [JsonConverter(typeof(JsonStringConverter<List<ProfitShareInfo>>))]
    public List<ProfitShareInfo>? ProfitShareInfoList { get; set; }

    /// <summary>商品信息描述。</summary>
    public string? GoodsMsg { get; set; }
}
