/*
 * Declares the payment gateway's calls: several ways to pay, order and refund queries, refunds and
 * cancellations, profit orders and their ProfitBack, merchant WeChat app settings, and openid
 * lookups. Each method takes one request object and an optional cancellation token and returns a
 * task of the matching response. The example calls MicroPayAsync, then QueryAsync and RefundAsync
 * with the same shop and order id, and reads ResultCode from each response.
 */
using System.Threading;
using System.Threading.Tasks;
using ELROLIN.Payment.PaymentSdk.Models.Requests;

namespace ELROLIN.Payment.PaymentSdk.Client;

/// <summary>
/// 支付网关客户端：每个方法对应一个签名的 JSON 接口。
/// </summary>
public interface IPaymentClient
{
    Task<BuyPayResponse> BuyPayAsync(BuyPayRequest request, CancellationToken cancellationToken = default);

    Task<JsNativePayResponse> JsNativePayAsync(JsNativePayRequest request, CancellationToken cancellationToken = default);

    Task<MicroPayResponse> MicroPayAsync(MicroPayRequest request, CancellationToken cancellationToken = default);

    Task<VprePayResponse> VprePayAsync(VprePayRequest request, CancellationToken cancellationToken = default);

    Task<MiniAppPayResponse> MiniAppPayAsync(MiniAppPayRequest request, CancellationToken cancellationToken = default);

    Task<QueryResponse> QueryAsync(QueryRequest request, CancellationToken cancellationToken = default);

    /// <summary>
    /// RefundRequest names the paid order by ShopOrderId and the refund by its own RefundOrderId,
    /// so several refunds of one order stay apart.
    /// </summary>
    Task<RefundResponse> RefundAsync(RefundRequest request, CancellationToken cancellationToken = default);

    Task<QueryRefundOrderResponse> QueryRefundOrderAsync(QueryRefundOrderRequest request, CancellationToken cancellationToken = default);

    Task<CancelOrderResponse> CancelOrderAsync(CancelOrderRequest request, CancellationToken cancellationToken = default);

    Task<UserCancelOrderResponse> UserCancelOrderAsync(UserCancelOrderRequest request, CancellationToken cancellationToken = default);

    Task<ProfitOrderResponse> ProfitOrderAsync(ProfitOrderRequest request, CancellationToken cancellationToken = default);

    Task<ProfitOrderBackResponse> ProfitOrderBackAsync(ProfitOrderBackRequest request, CancellationToken cancellationToken = default);

    Task<SearchMerchantWxAppMsgResponse> SearchMerchantWxAppMsgAsync(SearchMerchantWxAppMsgRequest request, CancellationToken cancellationToken = default);

    Task<SetMerchantWxAppMsgResponse> SetMerchantWxAppMsgAsync(SetMerchantWxAppMsgRequest request, CancellationToken cancellationToken = default);

    Task<GetOpenidByAuthCodeResponse> GetOpenidByAuthCodeAsync(GetOpenidByAuthCodeRequest request, CancellationToken cancellationToken = default);

    Task<GetUnionOpenidResponse> GetUnionOpenidAsync(GetUnionOpenidRequest request, CancellationToken cancellationToken = default);
}
