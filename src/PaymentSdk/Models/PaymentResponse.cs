using System;
using System.Text.Json;
using System.Text.Json.Serialization;
using ELROLIN.Payment.Models;

namespace ELROLIN.Payment.PaymentSdk.Models;

/// <summary>
/// 响应统一基类。
/// 字段文档定义（公共）：ResultCode(响应码)、ErrorMsg(错误信息)、Sign(签名)。
/// </summary>
public abstract class PaymentResponse : IHttpRawText
{
    /// <summary>响应码，如 "success"</summary>
    public string ResultCode { get; set; }

    /// <summary>错误信息</summary>
    public string ErrorMsg { get; set; }

    /// <summary>签名</summary>
    public string Sign { get; set; }

    /// <summary>
    /// 平台业务层面的成功标记：ResultCode 以 "success" 开头时视为成功。
    /// </summary>
    public bool IsSuccess => ResultCode != null && ResultCode.StartsWith("success", StringComparison.OrdinalIgnoreCase);

    /// <summary>请求原始 JSON 文本，便于日志留存。</summary>
    [JsonIgnore]
    public string RequestJson { get; set; }

    /// <summary>响应原始 JSON 文本，便于日志留存。</summary>
    [JsonIgnore]
    public string ResponseJson { get; set; }
}
