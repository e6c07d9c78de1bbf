/*
 * Sends signed JSON requests to the payment gateway and returns typed responses. Each public
 * method pairs one endpoint path with its request and response types and hands off to PostAsync.
 * PostAsync stamps the program id, signs the serialized fields with the app key, posts the body
 * and deserializes the reply. When the options ask for it, it also checks the reply's signature.
 * ExtractSignParams flattens one JSON object into the string map that both signing and
 * verification use, so requests and responses are signed the same way.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using ELROLIN.Payment.PaymentSdk.Crypto;
using ELROLIN.Payment.PaymentSdk.Models;
using ELROLIN.Payment.PaymentSdk.Models.Requests;
using ELROLIN.Payment.PaymentSdk.Serialization;

namespace ELROLIN.Payment.PaymentSdk.Client;

public sealed class PaymentClient : IPaymentClient
{
    private readonly System.Net.Http.HttpClient _httpClient;
    private readonly PaymentOptions _options;
    private readonly ISignatureService _signature;

    public PaymentClient(System.Net.Http.HttpClient httpClient, PaymentOptions options, ISignatureService signature)
    {
        _httpClient = httpClient;
        _options = options;
        _signature = signature;
    }

    /// <summary>
    /// Each wrapper only selects the endpoint path; all signing, sending and checking happens in
    /// PostAsync.
    /// </summary>
    public Task<BuyPayResponse> BuyPayAsync(BuyPayRequest request, CancellationToken cancellationToken = default)
        => PostAsync<BuyPayRequest, BuyPayResponse>("/api/buyPay.do", request, cancellationToken);

    public Task<JsNativePayResponse> JsNativePayAsync(JsNativePayRequest request, CancellationToken cancellationToken = default)
        => PostAsync<JsNativePayRequest, JsNativePayResponse>("/api/jsNativePay.do", request, cancellationToken);

    public Task<MicroPayResponse> MicroPayAsync(MicroPayRequest request, CancellationToken cancellationToken = default)
        => PostAsync<MicroPayRequest, MicroPayResponse>("/api/microPay.do", request, cancellationToken);

    public Task<VprePayResponse> VprePayAsync(VprePayRequest request, CancellationToken cancellationToken = default)
        => PostAsync<VprePayRequest, VprePayResponse>("/api/v3/vprePay.do", request, cancellationToken);

    public Task<MiniAppPayResponse> MiniAppPayAsync(MiniAppPayRequest request, CancellationToken cancellationToken = default)
        => PostAsync<MiniAppPayRequest, MiniAppPayResponse>("/api/miniAppPay.do", request, cancellationToken);

    public Task<QueryResponse> QueryAsync(QueryRequest request, CancellationToken cancellationToken = default)
        => PostAsync<QueryRequest, QueryResponse>("/api/query.do", request, cancellationToken);

    public Task<RefundResponse> RefundAsync(RefundRequest request, CancellationToken cancellationToken = default)
        => PostAsync<RefundRequest, RefundResponse>("/api/refund.do", request, cancellationToken);

    public Task<QueryRefundOrderResponse> QueryRefundOrderAsync(QueryRefundOrderRequest request, CancellationToken cancellationToken = default)
        => PostAsync<QueryRefundOrderRequest, QueryRefundOrderResponse>("/api/queryRefundOrder.do", request, cancellationToken);

    public Task<CancelOrderResponse> CancelOrderAsync(CancelOrderRequest request, CancellationToken cancellationToken = default)
        => PostAsync<CancelOrderRequest, CancelOrderResponse>("/api/cancelOrder.do", request, cancellationToken);

    public Task<UserCancelOrderResponse> UserCancelOrderAsync(UserCancelOrderRequest request, CancellationToken cancellationToken = default)
        => PostAsync<UserCancelOrderRequest, UserCancelOrderResponse>("/api/userCancelOrder.do", request, cancellationToken);

    public Task<ProfitOrderResponse> ProfitOrderAsync(ProfitOrderRequest request, CancellationToken cancellationToken = default)
        => PostAsync<ProfitOrderRequest, ProfitOrderResponse>("/api/profitorder.do", request, cancellationToken);

    public Task<ProfitOrderBackResponse> ProfitOrderBackAsync(ProfitOrderBackRequest request, CancellationToken cancellationToken = default)
        => PostAsync<ProfitOrderBackRequest, ProfitOrderBackResponse>("/api/profitorderback.do", request, cancellationToken);

    public Task<SearchMerchantWxAppMsgResponse> SearchMerchantWxAppMsgAsync(SearchMerchantWxAppMsgRequest request, CancellationToken cancellationToken = default)
        => PostAsync<SearchMerchantWxAppMsgRequest, SearchMerchantWxAppMsgResponse>("/api/searchMerchantWxAppMsg.do", request, cancellationToken);

    public Task<SetMerchantWxAppMsgResponse> SetMerchantWxAppMsgAsync(SetMerchantWxAppMsgRequest request, CancellationToken cancellationToken = default)
        => PostAsync<SetMerchantWxAppMsgRequest, SetMerchantWxAppMsgResponse>("/api/setMerchantWxAppMsg.do", request, cancellationToken);

    public Task<GetOpenidByAuthCodeResponse> GetOpenidByAuthCodeAsync(GetOpenidByAuthCodeRequest request, CancellationToken cancellationToken = default)
        => PostAsync<GetOpenidByAuthCodeRequest, GetOpenidByAuthCodeResponse>("/api/getOpenidByAuthCode.do", request, cancellationToken);

    public Task<GetUnionOpenidResponse> GetUnionOpenidAsync(GetUnionOpenidRequest request, CancellationToken cancellationToken = default)
        => PostAsync<GetUnionOpenidRequest, GetUnionOpenidResponse>("/api/getUnionOpenid.do", request, cancellationToken);

    /// <summary>
    /// The caller's request object is changed in place, because ProgramId and Sign are overwritten
    /// on it.
    /// </summary>
    private async Task<TResponse> PostAsync<TRequest, TResponse>(
        string endpoint,
        TRequest request,
        CancellationToken cancellationToken)
        where TRequest : PaymentRequest
        where TResponse : PaymentResponse
    {
        // Set before the first serialization so the program id is part of the signed fields.
        request.ProgramId = _options.ProgramId;

        // The request is serialized and parsed back so the signature covers the exact JSON names
        // and values that will be sent, not the C# property names.
        var requestJson = System.Text.Json.JsonSerializer.Serialize(request, PaymentJsonOptions.Default);
        using var reqDoc = System.Text.Json.JsonDocument.Parse(requestJson);
        var signParams = ExtractSignParams(reqDoc.RootElement);
        request.Sign = _signature.ComputeSign(signParams, _options.AppKey);

        // Serialize again now with sign included
        var body = System.Text.Json.JsonSerializer.SerializeToUtf8Bytes(request, PaymentJsonOptions.Default);

        using var httpReq = new System.Net.Http.HttpRequestMessage(
            System.Net.Http.HttpMethod.Post, BuildUri(endpoint))
        {
            Content = new System.Net.Http.ByteArrayContent(body)
        };
        httpReq.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/json");

        using var httpResp = await _httpClient.SendAsync(httpReq, cancellationToken).ConfigureAwait(false);
        // The body is read whatever the HTTP status, so a non-JSON reply surfaces below as a
        // PaymentException that carries the raw text.
        var bytes = await httpResp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
        var responseJson = System.Text.Encoding.UTF8.GetString(bytes);

        TResponse result;
        try
        {
            // Both a null result (for example a literal "null" body) and malformed JSON become
            // PaymentException with the raw response attached.
            result = System.Text.Json.JsonSerializer.Deserialize<TResponse>(responseJson, PaymentJsonOptions.Default)
                ?? throw new PaymentException("响应反序列化失败，原始响应：" + responseJson);
        }
        catch (System.Text.Json.JsonException ex)
        {
            throw new PaymentException("响应反序列化失败，原始响应：" + responseJson, ex);
        }

        // Decoded from the exact bytes that were posted, so it includes the computed sign.
        result.RequestJson = System.Text.Encoding.UTF8.GetString(body);
        result.ResponseJson = responseJson;

        if (_options.VerifyResponseSign)
        {
            // With verification on, a reply that has no sign fails instead of being accepted
            // unchecked.
            if (string.IsNullOrEmpty(result.Sign))
                throw new PaymentException("响应签名缺失");

            // The raw response is parsed again so verification covers every field the server sent,
            // including fields that TResponse does not model.
            using var respDoc = System.Text.Json.JsonDocument.Parse(responseJson);
            if (!_signature.Verify(ExtractSignParams(respDoc.RootElement), _options.AppKey, result.Sign))
                throw new PaymentException("响应签名校验失败");
        }

        return result;
    }

    /// <summary>
    /// Turns the top-level properties of a JSON object into strings, leaving out "sign". Anything
    /// that is not an object gives an empty map.
    /// </summary>
    private static Dictionary<string, string?> ExtractSignParams(System.Text.Json.JsonElement element)
    {
        var dict = new Dictionary<string, string?>();
        if (element.ValueKind != System.Text.Json.JsonValueKind.Object)
            return dict;

        foreach (var prop in element.EnumerateObject())
        {
            if (prop.Name == "sign")
                continue;
            // Strings keep their unquoted value, while other kinds keep their raw JSON:
            // {"money":100,"ok":true,"x":null} gives "100", "true" and "null", and nested objects
            // stay as JSON text.
            dict[prop.Name] = prop.Value.ValueKind == System.Text.Json.JsonValueKind.String
                ? prop.Value.GetString()
                : prop.Value.GetRawText();
        }

        return dict;
    }

    /// <summary>
    /// The trim stops a double slash: a BaseUrl ending in "/" plus "/api/query.do" still gives a
    /// single "/" before "api".
    /// </summary>
    private string BuildUri(string endpoint)
        => _options.BaseUrl.TrimEnd('/') + endpoint;
}
