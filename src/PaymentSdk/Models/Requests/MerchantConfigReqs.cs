/*
 * Request and response models for reading and setting a merchant's WeChat app bindings. The query
 * request adds no fields beyond the base identifiers. The setting request adds a mode, an app ID
 * and an auth list sent as a plain string. The query response keeps its auth list as an unparsed
 * JsonElement next to a typed list of bound app IDs.
 */
using System.Collections.Generic;
using ELROLIN.Payment.PaymentSdk.Models.Common;
using System.Text.Json;

namespace ELROLIN.Payment.PaymentSdk.Models.Requests;

// ============================================================
// 7. 商户关注公众号
// ============================================================

public sealed class SearchMerchantWxAppMsgRequest : PaymentRequest { }

/// <summary>
/// AuthList is a nullable JsonElement, so it keeps whatever JSON the field carries without binding
/// it to a fixed type.
/// </summary>
public sealed class SearchMerchantWxAppMsgResponse : PaymentResponse
{
    /// <summary>商户绑定的微信小程序 AppID 列表(JSON 字符串形式)</summary>
    public JsonElement? AuthList { get; set; }

    /// <summary>商户绑定的微信公众号 AppID 列表</summary>
    public List<AppidListItem> AppidList { get; set; }
}

// ============================================================
// 10. 设置商户模式
// ============================================================

/// <summary>设置商户模式请求</summary>
public sealed class SetMerchantWxAppMsgRequest : PaymentRequest
{
    /// <summary>
    /// PROFIT - 需要分账时选择此参数<br/>
    /// MINAPP - 仅小程序扫用<br/>
    /// LUA - 非分账模式，扫码返回小程序支付参数
    /// </summary>
    public string ConfigType { get; set; } = string.Empty;

    /// <summary>微信 AppID</summary>
    public string Appid { get; set; }

    /// <summary>通过绑定微信小程序的方式跳转小程序支付时传此参数</summary>
    public string AuthList { get; set; }
}
