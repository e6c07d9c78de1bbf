using System.Text.Json.Serialization;

namespace ELROLIN.Payment.PaymentSdk.Models.Requests;

/// <summary>
/// 用户取消订单（CRM 场景下）的响应参数。
/// </summary>
public sealed class UserCancelOrderResponse : PaymentResponse
{
}
