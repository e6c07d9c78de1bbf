using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;
using ELROLIN.Payment.PaymentSdk.Enums;
using ELROLIN.Payment.PaymentSdk.Models.Common;
using ELROLIN.Payment.PaymentSdk.Serialization;

namespace ELROLIN.Payment.PaymentSdk.Models.Requests;

/// <summary>
/// 微信小程序唤醒支付请求参数。
/// </summary>
public sealed class MiniAppPayRequest : PaymentRequest
{
    /// <summary>平台订单ID。</summary>
    public string OrderId { get; set; } = string.Empty;

    /// <summary>订单金额（元）。</summary>
    [JsonConverter(typeof(NumericAsStringConverter<decimal>))]
    public decimal Money { get; set; }

    /// <summary>终端设备号。</summary>
    public string Device { get; set; } = string.Empty;

    /// <summary>应用 APPID。</summary>
    public string Appid { get; set; } = string.Empty;

    /// <summary>用户在商户 appid 下的唯一标识。</summary>
    public string Openid { get; set; } = string.Empty;

    /// <summary>订单类型。</summary>
    public OrderType OrderType { get; set; }

    /// <summary>异步回调地址。</summary>
    public string NotifyUrl { get; set; } = string.Empty;

    /// <summary>接口版本号。</summary>
    public string Ver { get; set; } = "3.0";

    /// <summary>商品信息描述。</summary>
    public string? GoodsMsg { get; set; }

    /// <summary>分账类型。</summary>
    public ProfitShareType? ProfitShareType { get; set; }

    /// <summary>分账信息列表。</summary>
    [JsonConverter(typeof(JsonStringConverter<List<ProfitShareInfo>>))]
    public List<ProfitShareInfo>? ProfitShareInfoList { get; set; }

    /// <summary>商户备注信息。</summary>
    public string? GoodsTag { get; set; }

    /// <summary>订单优惠详情对象。</summary>
    [JsonConverter(typeof(JsonStringConverter<Detail>))]
    public Detail? Detail { get; set; }
}
