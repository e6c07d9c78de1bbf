using System.Text.Json.Serialization;
using ELROLIN.Payment.PaymentSdk.Serialization;

namespace ELROLIN.Payment.PaymentSdk.Enums;

/// <summary>
/// 分账类型，按数值字符串传输。
/// </summary>
[JsonConverter(typeof(StringIntEnumConverter<ProfitShareType>))]
public enum ProfitShareType
{
}
