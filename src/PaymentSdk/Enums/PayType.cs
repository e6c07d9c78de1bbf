using System.Text.Json.Serialization;
using ELROLIN.Payment.PaymentSdk.Serialization;

namespace ELROLIN.Payment.PaymentSdk.Enums;

/// <summary>
/// 条码类型，按数值字符串传输。
/// </summary>
[JsonConverter(typeof(StringIntEnumConverter<PayType>))]
public enum PayType
{
    /// <summary>POS 终端扫码</summary>
    Pos = 0,
}
