using System.Text.Json.Serialization;
using ELROLIN.Payment.PaymentSdk.Serialization;

namespace ELROLIN.Payment.PaymentSdk.Enums;

/// <summary>
/// 订单状态，按数值字符串传输。
/// </summary>
[JsonConverter(typeof(StringIntEnumConverter<OrderStatus>))]
public enum OrderStatus
{
    /// <summary>支付成功</summary>
    Success = 0,

    /// <summary>支付中</summary>
    Paying = 1,

    /// <summary>已撤销</summary>
    Cancelled = 2,

    /// <summary>支付失败</summary>
    PayFailed = 3,
}
