using System.Text.Json.Serialization;
using ELROLIN.Payment.PaymentSdk.Serialization;

namespace ELROLIN.Payment.PaymentSdk.Enums;

/// <summary>
/// 订单类型，按 snake_case 名称传输（weixin / alipay / unionpay）。
/// </summary>
[JsonConverter(typeof(SnakeCaseNameEnumConverter<OrderType>))]
public enum OrderType
{
    /// <summary>微信</summary>
    Weixin,

    /// <summary>支付宝</summary>
    Alipay,

    /// <summary>银联</summary>
    Unionpay,
}
