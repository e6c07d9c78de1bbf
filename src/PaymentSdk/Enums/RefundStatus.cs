using System.Text.Json.Serialization;
using ELROLIN.Payment.PaymentSdk.Serialization;

namespace ELROLIN.Payment.PaymentSdk.Enums;

/// <summary>
/// 退款状态，按数值字符串传输；空值读为 None。
/// </summary>
[JsonConverter(typeof(StringIntEnumConverter<RefundStatus>))]
public enum RefundStatus
{
    /// <summary>未退款</summary>
    None = 0,

    /// <summary>退款成功</summary>
    Success = 1,

    /// <summary>退款失败</summary>
    Fail = 2,

    /// <summary>退款中</summary>
    Refunding = 3,
}
