using System.Text.Json.Serialization;

namespace ELROLIN.Payment.PaymentSdk.Models.Requests;

/// <summary>
/// 异步撤销订单的响应参数。
/// </summary>
public sealed class CancelOrderResponse : PaymentResponse
{
}
