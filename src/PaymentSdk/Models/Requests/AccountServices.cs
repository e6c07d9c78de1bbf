/*
 * Request and response shapes for openid lookups: one sends an auth code with an optional sub-app
 * id, another sends a code and payment app, and each response returns openid fields.
 */
using ELROLIN.Payment.PaymentSdk.Serialization;

namespace ELROLIN.Payment.PaymentSdk.Models.Requests;

public sealed class SetMerchantWxAppMsgResponse : PaymentResponse;

public sealed class GetOpenidByAuthCodeRequest : PaymentRequest
{
    /// <summary>
    /// Defaults to an empty string, so an unset value is never null.
    /// </summary>
    public string AuthCode { get; set; } = string.Empty;
    public string? SubAppid { get; set; }
}

public sealed class GetOpenidByAuthCodeResponse : PaymentResponse
{
    public string? Openid { get; set; }
    public string? SubOpenid { get; set; }
}

public sealed class GetUnionOpenidRequest : PaymentRequest
{
    public string Code { get; set; } = string.Empty;
    public string PaymentApp { get; set; } = string.Empty;
}

public sealed class GetUnionOpenidResponse : PaymentResponse
{
    public string? Openid { get; set; }
}
