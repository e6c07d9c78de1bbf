/*
 * Holds the state of one open-platform call: the root and full API addresses, version and service
 * code, the app credentials, token settings and current token, and the raw request and response
 * text.
 */
namespace ELROLIN.Payment.Models.ChinaUMSPay
{
    /// <summary>
    /// 开放平台请求上下文
    /// </summary>
    public class OpenApiContext
    {
        public long StartTime { get; set; }

        public string RequestId { get; set; }

        /// <summary>
        /// 开放平台根地址，如 https://host/
        /// </summary>
        public string OpenServUrl { get; set; }

        /// <summary>
        /// 完整的接口地址
        /// </summary>
        public string ApiServiceUrl { get; set; }

        public string Version { get; set; }

        public string ServiceCode { get; set; }

        public string AppId { get; set; }

        public string AppKey { get; set; }

        public ConfigBean ConfigBean { get; set; }

        /// <summary>
        /// TokenResponse carries the local time the token was fetched and its lifetime in seconds,
        /// which is what is needed to tell whether this token is still usable.
        /// </summary>
        public TokenResponse CurrentToken { get; set; }

        /// <summary>
        /// 请求原文
        /// </summary>
        public string Request { get; set; }

        /// <summary>
        /// 响应原文
        /// </summary>
        public string Response { get; set; }
    }
}
