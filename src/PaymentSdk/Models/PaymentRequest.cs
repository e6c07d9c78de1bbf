/*
 * Base for every request model, carrying the shared signature, project number and store number;
 * the constructor starts both identifiers as empty strings while Sign stays null.
 */
using ELROLIN.Payment.Models;

namespace ELROLIN.Payment.PaymentSdk.Models;

/// <summary>
/// 所有支付请求的基类。
/// 顶层公共入参：ProgramID（项目编号、扫呗分配的商户号）、ShopID（商户门店号）。
/// </summary>
public abstract class PaymentRequest
{
    public string Sign { get; set; }

    /// <summary>项目编号(扫呗分配的商户号)</summary>
    public string ProgramId { get; set; }

    /// <summary>商户门店号(扫呗分配的门店号，由接口方维护审核后可用)</summary>
    public string ShopId { get; set; }

    protected PaymentRequest()
    {
        ProgramId = string.Empty;
        ShopId = string.Empty;
    }
}
