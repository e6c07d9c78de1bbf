/*
 * Wraps a payment gateway's open API behind IPayChannel. Most public methods pick a fixed path,
 * and ExecutePostRequest joins it to Host, serializes the input DTO to JSON, builds a context with
 * a cached access token, posts it and deserializes the reply into the output DTO. Tokens live in a
 * static dictionary shared by every instance and keyed per app id and key, so InitApp must run
 * before any request. The H5 URL builders send nothing; they sign the serialized DTO into query
 * parameters and return the URL. Refund submit and refund query replies are rewritten afterwards
 * so callers see uniform codes.
 */
using ELROLIN.Payment.Models;
using ELROLIN.Payment.Models.ChinaUMSPay;
using ELROLIN.Payment.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Web;

namespace ELROLIN.Payment.PayChannel
{
    public class ChinaUMSPayChannel : IPayChannel
    {
        /// <summary>
        /// 请求域名信息
        /// </summary>
        private const string HOST = "https://api-mop.chinaums.com";

        /// <summary>
        /// Matched as a substring of errInfo in NormalizeRefundQueryOutput, so that a refund query
        /// for an unknown order becomes a query-level failure instead of a call error.
        /// </summary>
        private const string CHANNEL_ERRINFO_ORDER_NOT_FOUND = "订单不存在";

        /// <summary>
        /// 请求域名，默认为 HOST
        /// </summary>
        public string Host { get; set; } = HOST;

        /// <summary>
        /// tokenResponse缓存
        /// </summary>
        static ConcurrentDictionary<string, TokenResponse> _dicTokenResponse = new ConcurrentDictionary<string, TokenResponse>();

        /// <summary>
        /// 分配的appId
        /// </summary>
        private string _appId;

        /// <summary>
        /// 分配的appKey
        /// </summary>
        private string _appKey;

        /// <summary>
        /// Must be called before any request or URL builder, since the id and key feed the token
        /// cache key, the request context, the H5 signature and QueryRealTimeReportAsync.
        /// </summary>
        public void InitApp(string appId, string appKey)
        {
            _appId = appId;
            _appKey = appKey;
        }

        /// <summary>
        /// 构建请求上下文
        /// </summary>
        /// <param name="url"></param>
        /// <param name="isForceRefresh"></param>
        /// <returns></returns>
        private OpenApiContext GetOpenApiContext(string url , bool isForceRefresh)
        {
            // Builds a fresh context per call from the full URL plus the stored credentials, then
            // attaches a token from the cache or from TokenUtils; ExecutePostRequest calls it
            // twice when the first reply asks for a new token.
            ConfigBean cf = new ConfigBean();
            OpenApiContext context = new OpenApiContext();
            context.StartTime = DateTime.Now.ToFileTime();
            context.RequestId = System.Guid.NewGuid().ToString("N");
            // Splitting Host plus "/v6/poslink/transaction/pay" on '/' gives "https:", "", the
            // host, then "v6" at index 3. Splitting the URL on "v6" then gives OpenServUrl as Host
            // plus "/" and ServiceCode as "/poslink/transaction/pay".
            string version = url.Split('/')[3];
            context.OpenServUrl = Regex.Split(url, version, RegexOptions.IgnoreCase)[0];
            context.ApiServiceUrl = url;
            context.Version = version;
            context.AppId = _appId;
            context.AppKey = _appKey;
            context.ConfigBean = cf;
            context.ServiceCode = Regex.Split(url, version, RegexOptions.IgnoreCase)[1];

            // A cached token is reused only while it is unexpired and no forced refresh was asked
            // for. A forced refresh or an expired or missing entry fetches a new token and
            // overwrites the cache entry for the same key. Each app and key has its own entry.
            string cacheKey = cf.Version + "/" + _appId + "/" + _appKey;
            if (!isForceRefresh && _dicTokenResponse.TryGetValue(cacheKey, out TokenResponse response))
            {
                // A token is valid until effectTime plus timeout seconds; with a timeout of 3600
                // and an effectTime of 10:00:00, it is reused until just before 11:00:00.
                if (DateTime.Now < response.effectTime.AddSeconds(response.timeout))
                {
                    context.CurrentToken = response;
                }
                else
                {
                    response = TokenUtils.getToken(context);
                    _dicTokenResponse.AddOrUpdate(cacheKey, response, (ver, orign) => response);
                    context.CurrentToken = response;
                }
            }
            else
            {
                response = TokenUtils.getToken(context);
                _dicTokenResponse.AddOrUpdate(cacheKey, response, (ver, orign) => response);
                context.CurrentToken = response;
            }            

            return context;
        }

        /// <summary>
        /// 执行POST请求
        /// </summary>
        /// <param name="context"></param>
        /// <param name="request"></param>
        /// <returns></returns>
        private async Task<string> InternalExecutePostRequest(OpenApiContext context , string request)
        {
            // An empty or null body is turned into an exception here, so callers can parse the
            // result without checking for it.
            string result = await HttpUtil.PostAsync(context, request);
            if (string.IsNullOrEmpty(result))
                throw new Exception("响应为空");

            return result;
        }

        /// <summary>
        /// 执行POST请求
        /// </summary>
        /// <typeparam name="OUT"></typeparam>
        /// <param name="path"></param>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        private async Task<OUT> ExecutePostRequest<OUT>(string path, object inputDto)
        {
            // Host is read on every call, so changing it affects later requests only.
            string url = Host + path;
            // Null properties are left out of the body. The same string is reused unchanged if the
            // request is retried.
            string request = JsonConvert.SerializeObject(inputDto, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });

            OpenApiContext context = GetOpenApiContext(url, false);
            string result = await InternalExecutePostRequest(context, request);
            // The reply must be a JSON object or JObject.Parse throws; a missing errCode gives
            // null and means no retry.
            var errCode = JObject.Parse(result).SelectToken("errCode")?.Value<string>();
            // Code "1000" forces a new token that overwrites the cache entry, and the request is
            // sent once more; the second reply is used whatever it contains.
            if (errCode == "1000")
            {
                context = GetOpenApiContext(url, true);
                result = await InternalExecutePostRequest(context, request);
            }
            OUT output = JsonConvert.DeserializeObject<OUT>(result);
            // Output types that implement IHttpRawText get the exact request body and the final
            // response text, which is the retried one when a retry happened.
            if (output is IHttpRawText raw)
            {
                raw.RequestJson = request;
                raw.ResponseJson = result;
            }
            return output;
        }

        /// <summary>
        /// 执行Get请求
        /// </summary>
        /// <param name="context"></param>
        /// <param name="requestParamDic"></param>
        /// <returns></returns>
        private async Task<string> InternalExecuteGetRequest(OpenApiContext context , Dictionary<string, string> requestParamDic)
        {           
            // Same empty-response rule as the POST path; no method in this class calls it.
            string result = await HttpUtil.GetAsync(context, requestParamDic);
            if (string.IsNullOrEmpty(result))
                throw new Exception("响应为空");

            return result;
        }

        /// <summary>
        /// Keys are appended as they are and only values are URL-encoded. Each pair ends with
        /// '&amp;', so two pairs give "?a=1&amp;b=2&amp;", and an empty dictionary leaves a bare
        /// "?".
        /// </summary>
        private string BuildGetUrl(string path, Dictionary<string, string> requestParamDic)
        {
            string url = Host + path;
            var sb = new StringBuilder();
            foreach (var item in requestParamDic)
            {
                sb.Append($"{item.Key}={HttpUtility.UrlEncode(item.Value)}&");
            }
            return url + "?" + sb.ToString();
        }

        /// <summary>
        /// 提交支付
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public async Task<SubmitPayOutputDto> SubmitPayAsync(SubmitPayInputDto inputDto)
        {
            string path = "/v6/poslink/transaction/pay";
            return await ExecutePostRequest<SubmitPayOutputDto>(path, inputDto);
        }

        /// <summary>
        /// 查询支付
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public async Task<QueryPayOutputDto> QueryPayAsync(QueryPayInputDto inputDto)
        {
            string path = "/v6/poslink/transaction/query";
            return await ExecutePostRequest<QueryPayOutputDto>(path, inputDto);
        }

        /// <summary>
        /// 提交退款
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public async Task<RefundPayOutputDto> RefundPayAsync(RefundPayInputDto inputDto)
        {
            string path = "/v2/poslink/transaction/refund";
            var output = await ExecutePostRequest<RefundPayOutputDto>(path, inputDto);
            // The submit reply is normalized in place before it is returned, so callers only see
            // the rewritten errCode.
            NormalizeRefundSubmitOutput(output);
            return output;
        }

        /// <summary>
        /// 提交退款异常场景下 ER 容易被误判，统一成 FAIL
        /// </summary>
        /// <param name="output"></param>
        internal static void NormalizeRefundSubmitOutput(RefundPayOutputDto output)
        {
            // A null output, or one whose IsResultSuccess is true, is left unchanged; only an
            // unsuccessful "ER" reply is relabelled "FAIL".
            if (output?.IsResultSuccess == false && "ER".Equals(output.errCode))
            {
                output.errCode = "FAIL";
            }
        }

        /// <summary>
        /// 查询退款
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public async Task<QueryRefundPayOutputDto> QueryRefundPayAsync(QueryRefundPayInputDto inputDto)
        {
            string path = "/v6/poslink/transaction/query-refund";
            var output = await ExecutePostRequest<QueryRefundPayOutputDto>(path, inputDto);
            NormalizeRefundQueryOutput(output);
            return output;
        }

        /// <summary>
        /// 统一退款查询业务语义，避免未退过款被误判为支付渠道异常
        /// </summary>
        /// <param name="output"></param>
        internal static void NormalizeRefundQueryOutput(QueryRefundPayOutputDto output)
        {
            if (output == null)
            {
                return;
            }

            // The checks run in order and each returns early. A reply that carries any non-success
            // queryResCode is treated as a completed call with a query-level result: errCode
            // becomes success, and errInfo fills an empty queryResInfo. Because this runs first,
            // an "ER" reply with such a queryResCode never reaches the not-found check.
            if (!string.IsNullOrEmpty(output.queryResCode) && !PaymentDefines.QUERY_RES_CODE_SUCCESS.Equals(output.queryResCode))
            {
                output.errCode = PaymentDefines.ERR_CODE_SUCCESS;
                if (string.IsNullOrEmpty(output.queryResInfo))
                {
                    output.queryResInfo = output.errInfo;
                }
                return;
            }

            // An "ER" reply whose errInfo mentions the not-found text is reported as a successful
            // call whose query failed, with errInfo copied into queryResInfo.
            if (
                "ER".Equals(output.errCode) &&
                !string.IsNullOrEmpty(output.errInfo) &&
                output.errInfo.Contains(CHANNEL_ERRINFO_ORDER_NOT_FOUND))
            {
                output.errCode = PaymentDefines.ERR_CODE_SUCCESS;
                output.queryResCode = PaymentDefines.QUERY_RES_CODE_FAIL;
                output.queryResInfo = output.errInfo;
                return;
            }

            // Only when both the call and the query succeed are the refund and trade statuses
            // forced to success values; every other reply keeps the statuses it was sent.
            if (PaymentDefines.ERR_CODE_SUCCESS.Equals(output.errCode) && PaymentDefines.QUERY_RES_CODE_SUCCESS.Equals(output.queryResCode))
            {
                output.refundStatus = "SUCCESS";
                output.status = "TRADE_SUCCESS";
            }
        }

        /// <summary>
        /// 查询实时对账文件
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public async Task<QueryRealTimeReportOutputDto> QueryRealTimeReportAsync(QueryRealTimeReportInputDto inputDto)
        {
            // Writes the stored app id into the caller's DTO, so the object passed in is changed
            // after the call.
            inputDto.appId = _appId;
            string path = "/v1/uis/wf/query-trans";
            return await ExecutePostRequest<QueryRealTimeReportOutputDto>(path, inputDto);
        }

        /// <summary>
        /// 查询结算对账文件
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public async Task<QueryStatementsReportOutputDto> QueryStatementsReportAsync(QueryStatementsReportInputDto inputDto)
        {
            string path = "/v1/uis/wf/query-settle-detail";
            return await ExecutePostRequest<QueryStatementsReportOutputDto>(path, inputDto);
        }

        /// <summary>
        /// 微信小程序统一下单
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public async Task<WxMiniProgramPayUnifiedOrderAsyncOutputDto> WxMiniProgramPayUnifiedOrderAsync(WxMiniProgramPayUnifiedOrderAsyncInputDto inputDto)
        {
            // Posts to the same path as SubmitWxPublicAccountPayAsync; the two differ only in
            // their DTO types.
            string path = "/v1/netpay/wx/unified-order";
            return await ExecutePostRequest<WxMiniProgramPayUnifiedOrderAsyncOutputDto>(path, inputDto);
        }

        /// <summary>
        /// 获取支付查询的param字典
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        private Dictionary<string, string> GetPayQueryPramDic<T>(T inputDto)
        {
            // Signs the whole serialized DTO for use as GET parameters. Unlike the POST body,
            // nulls are kept in content here.
            DateTime timeNow = DateTime.Now;
            // Local time as 14 digits, for example year, month, day, hour, minute and second run
            // together with no separators.
            string timestamp = timeNow.ToString("yyyyMMddHHmmss");
            string nonce = Guid.NewGuid().ToString("N");
            string content = JsonConvert.SerializeObject(inputDto);
            Dictionary<string, string> paramDic = new Dictionary<string, string>()
            {
                { "authorization" , "OPEN-FORM-PARAM" },
                { "appId" , this._appId },
                { "timestamp" , timestamp },
                { "nonce" , nonce },
                { "content" , content }
            };
            // The HMAC-SHA256 key is the app key, and the signed text is appId, timestamp, nonce
            // and the hex SHA-256 of content joined in that order. The signature is added after
            // this, so it is not part of what it signs.
            string signature = CryptoUtils.HmacSHA256(this._appKey, this._appId + timestamp + nonce + CryptoUtils.Sha256Hex(paramDic["content"]), Encoding.UTF8);
            paramDic["signature"] = signature;

            return paramDic;
        }

        /// <summary>
        /// 组成小程序H5支付跳转url
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public Task<string> BuildWxMiniProgramPayH5UrlAsync(BuildH5PayUrlInputDto inputDto)
        {
            string path = "/v1/netpay/wxpay/h5-to-minipay";
            // Synchronous work wrapped in a completed task: the URL is built and signed locally
            // and nothing is sent.
            return Task.FromResult(BuildGetUrl(path, GetPayQueryPramDic(inputDto)));
        }

        /// <summary>
        /// 组成支付宝H5支付跳转url
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public Task<string> BuildAlipayPayH5UrlAsync(BuildH5PayUrlInputDto inputDto)
        {
            string path = "/v1/netpay/trade/h5-pay";
            return Task.FromResult(BuildGetUrl(path, GetPayQueryPramDic(inputDto)));
        }

        /// <summary>
        /// 组成云闪付H5支付跳转url
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public Task<string> BuildUnionPayH5UrlAsync(BuildH5PayUrlInputDto inputDto)
        {
            string path = "/v1/netpay/uac/order";
            return Task.FromResult(BuildGetUrl(path, GetPayQueryPramDic(inputDto)));
        }

        /// <summary>
        /// 微信公众号支付下单
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public async Task<SubmitWxPublicAccountPayOutputDto> SubmitWxPublicAccountPayAsync(SubmitWxPublicAccountPayInputDto inputDto)
        {
            string path = "/v1/netpay/wx/unified-order";
            return await ExecutePostRequest<SubmitWxPublicAccountPayOutputDto>(path, inputDto);
        }

       

        /// <summary>
        /// 远程支付-远程退款
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public async Task<RefundRemotePayOutputDto> RefundRemotePayAsync(RefundRemotePayInputDto inputDto)
        {
            // Like the other remote-payment calls, this goes through the shared POST path with
            // token caching and the single token retry.
            var path = "/v1/netpay/refund";
            return await ExecutePostRequest<RefundRemotePayOutputDto>(path, inputDto);
        }

        /// <summary>
        /// 远程支付-查询支付状态
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public async Task<QueryRemotePayStatusOutputDto> QueryRemotePayStatusAsync(QueryRemotePayStatusInputDto inputDto)
        {
            var path = "/v1/netpay/query";
            return await ExecutePostRequest<QueryRemotePayStatusOutputDto>(path, inputDto);
        }

        /// <summary>
        /// 远程支付-查询退款状态
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public async Task<QueryRefundRemotePayOutputDto>  QueryRefundRemotePayAsync(QueryRefundRemotePayInputDto inputDto)
        {
            var path = "/v1/netpay/refund-query";
            return await ExecutePostRequest<QueryRefundRemotePayOutputDto>(path, inputDto);
        }

        /// <summary>
        /// 微信上传支付小票
        /// </summary>
        /// <returns></returns>
        public async Task<UploadWxPayShoppingReceiptsOutputDto> UploadWxPayShoppingReceiptsAsync(UploadWxPayShoppingReceiptsInputDto inputDto)
        {
            var path = "/v1/ccsp/shopping-receipts/jumpinfos";
            return await ExecutePostRequest<UploadWxPayShoppingReceiptsOutputDto>(path, inputDto);
        }

        /// <summary>
        /// 支付宝上传支付小票
        /// </summary>
        /// <returns></returns>
        public async Task<UploadAliPayShoppingReceiptsOutputDto> UploadAlpayShoppingReceiptsAsync(UploadAlipayShoppingReceiptsInputDto inputDto)
        {
            var path = "/v1/ccsp/commerce-receipts/sync";
            return await ExecutePostRequest<UploadAliPayShoppingReceiptsOutputDto>(path, inputDto);
        }
    }
}
