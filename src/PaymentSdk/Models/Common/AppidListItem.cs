namespace ELROLIN.Payment.PaymentSdk.Models.Common;

/// <summary>
/// 服务商子 AppID 信息。
/// </summary>
public sealed class AppidListItem
{
    /// <summary>
    /// 子用户 appid。
    /// </summary>
    public string SubAppid { get; set; } = string.Empty;
}
