/*
 * HTTP helpers built on a WebClient subclass with a configurable timeout. The raw POST sends JSON
 * bytes and returns the body as text. The two context-based methods take the URL from the context,
 * add the access-token header from context.CurrentToken (which must be non-null) and record the
 * request and response text on it. The generic POST deserializes the body with Newtonsoft.Json.
 * Each catch block returns an HTTP error's body as an ordinary string when the error carries a
 * response.
 */
using ELROLIN.Payment.Utils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.IO;
using System.Linq;
using ELROLIN.Payment.Models.ChinaUMSPay;
using System.Web;

namespace ELROLIN.Payment.Utils
{
    /// <summary>
    /// 内部专属 WebClient，可设置超时
    /// </summary>
    class WebClientEx : WebClient
    {
        /// <summary>
        /// 默认10分钟
        /// </summary>
        public int TimeOut { get; set; } = 10 * 60 * 1000;

        /// <summary>
        /// TimeOut, in milliseconds, covers both the wait for a response and each stream read or
        /// write; the cast needs an HTTP or HTTPS address, for which WebClient creates an
        /// HttpWebRequest.
        /// </summary>
        protected override WebRequest GetWebRequest(Uri address)
        {
            HttpWebRequest webRequest = (HttpWebRequest)base.GetWebRequest(address);
            webRequest.Timeout = TimeOut;
            webRequest.ReadWriteTimeout = TimeOut;
            return webRequest;
        }
    }

    public static class HttpUtil
    {
        public static async Task<string> PostAsync(string url, byte[] data, Action<WebClient> actionSetWebClient = null)
        {
            try
            {
                using (var clt = new WebClientEx())
                {
                    // The callback runs before Content-Type is set, so it can add headers, but any
                    // content type it sets is overwritten.
                    actionSetWebClient?.Invoke(clt);
                    clt.Headers[HttpRequestHeader.ContentType] = "application/json";
                    var result = await clt.UploadDataTaskAsync(url ?? "", data);
                    return Encoding.UTF8.GetString(result);
                }
            }
            catch (WebException err) when (err.Response != null)
            {
                // Error statuses return the server's body as a normal result instead of throwing,
                // so callers must tell errors apart by content. A failure without a response
                // (timeout, refused connection) is thrown as it is.
                using (StreamReader sr = new StreamReader(err.Response.GetResponseStream()))
                    return await sr.ReadToEndAsync();
            }
        }

        /// <summary>
        /// Get的时候，连同request请求原文一起返回
        /// </summary>
        /// <param name="context"></param>
        /// <param name="requestParamDic"></param>
        /// <returns></returns>
        public static async Task<string> GetAsync(OpenApiContext context, Dictionary<string, string> requestParamDic)
        {
            string url = context.ApiServiceUrl;

            StringBuilder builder = new StringBuilder();
            foreach (var kvp in requestParamDic)
            {
                // Values are URL-encoded but keys are not, and every pair gets a trailing "&", so
                // {a: "x y"} gives "a=x+y&".
                builder.Append(kvp.Key + "=" + HttpUtility.UrlEncode(kvp.Value) + "&");
            }
            // The query string, trailing "&" included, is stored on the context as the request
            // text before anything is sent.
            context.Request = builder.ToString();

            using (var webClient = new WebClientEx())
            {
                //1.将authorization header，header中accessToken填写
                var token = context.CurrentToken;
                webClient.Headers.Add("Authorization", "OPEN-ACCESS-TOKEN AccessToken=" + token.accessToken);

                try
                {
                    // A "?" is always appended, so an empty dictionary requests the service URL
                    // followed by a bare "?".
                    var ret = await webClient.DownloadStringTaskAsync(url + "?" + builder.ToString());
                    context.Response = ret;
                    return ret;
                }
                catch (WebException err) when (err.Response != null)
                {
                    // Unlike the success path, the error body is returned without being stored in
                    // context.Response, which keeps whatever it held before.
                    using (StreamReader sr = new StreamReader(err.Response.GetResponseStream()))
                        return await sr.ReadToEndAsync();
                }
            }
        }

        /// <summary>
        /// Post的时候，连同request请求原文一起返回
        /// </summary>
        /// <param name="context"></param>
        /// <param name="request"></param>
        /// <returns></returns>
        public static async Task<string> PostAsync(OpenApiContext context, string request)
        {
            string url = context.ApiServiceUrl;
            // The request text is stored before sending, so it is on the context even when the
            // call fails.
            context.Request = request;

            using (var webClient = new WebClientEx())
            {
                var _encoding = Encoding.UTF8;

                webClient.Headers.Add("Content-Type", "application/json");
                var token = context.CurrentToken;
                webClient.Headers.Add("Authorization", "OPEN-ACCESS-TOKEN AccessToken=" + token.accessToken);

                byte[] dataBuffer = _encoding.GetBytes(request);

                try
                {
                    // The reply bytes are decoded as UTF-8 whatever charset the server declares.
                    byte[] responseArray = await webClient.UploadDataTaskAsync(url, "POST", dataBuffer);
                    var ret = _encoding.GetString(responseArray);
                    context.Response = ret;
                    return ret;
                }
                catch (WebException err) when (err.Response != null)
                {
                    using (StreamReader sr = new StreamReader(err.Response.GetResponseStream()))
                        return await sr.ReadToEndAsync();
                }
            }
        }

        /// <summary>
        /// Throws when the body is null or empty. Error bodies come back as text, so an error reply
        /// that is valid JSON is deserialized into T like a success, and a non-JSON body makes
        /// JsonConvert throw. A failure with no response still propagates as WebException.
        /// </summary>
        public static async Task<T> PostAsync<T>(string url, byte[] data, Action<WebClient> actionSetWebClient = null)
        {
            string resultStr = await PostAsync(url, data, actionSetWebClient);
            if (string.IsNullOrEmpty(resultStr))
                throw new Exception("响应为空");
            return JsonConvert.DeserializeObject<T>(resultStr);
        }
    }
}
