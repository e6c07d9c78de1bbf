/*
 * Obtains an open-platform access token for an OpenApiContext. getToken returns the context's
 * current token while it is well formed and not yet inside its refresh margin. Otherwise it
 * requests a new token over HTTP with bounded retries and returns it without storing it on the
 * context, so reuse depends on the caller assigning it to CurrentToken. Separate helpers build a
 * SHA-1 hex signature and parse hex text into bytes.
 */
using ELROLIN.Payment.Models.ChinaUMSPay;
using Newtonsoft.Json;
using System;
using System.Text;

namespace ELROLIN.Payment.Utils
{
    public class TokenUtils
    {
        public static string generateSignature(string appId, string timestamp, string nonce, string appKey)
        {
            string rawSignature = appId + timestamp + nonce + appKey;
            // Encoding.Default is UTF-8 on .NET Core and later but the system ANSI code page on
            // .NET Framework, so non-ASCII input can hash differently between runtimes.
            byte[] rawSignatureBytes = Encoding.Default.GetBytes(rawSignature);
            System.Security.Cryptography.SHA1CryptoServiceProvider sha1CryptoServiceProvider = new System.Security.Cryptography.SHA1CryptoServiceProvider();
            rawSignatureBytes = sha1CryptoServiceProvider.ComputeHash(rawSignatureBytes);
            StringBuilder result = new StringBuilder();
            foreach (byte b in rawSignatureBytes)
            {
                // Two lowercase hex digits per byte give 40 characters for the 20-byte SHA-1
                // digest.
                result.AppendFormat("{0:x2}", b);
            }
            return result.ToString();
        }

        public static TokenResponse getToken(OpenApiContext context)
        {
            int cnt = 0;
            var configBean = context.ConfigBean;

            TokenResponse tokenObj = null;

            // isTokenTimeout runs only after isTokenValid has passed, which guarantees a non-null
            // token.
            if (isTokenValid(context.CurrentToken) && !isTokenTimeout(context.CurrentToken))
                return context.CurrentToken;

            // At most TokenAcquireReties attempts with 200 ms between them and no pause after the
            // last; a reply without an access token is tried again, and a value of 0 or less makes
            // no attempt and returns null.
            while (cnt++ < configBean.TokenAcquireReties)
            {
                tokenObj = acquireAccessToken(context);
                if (!string.IsNullOrEmpty(tokenObj?.accessToken))
                    break;

                if (cnt >= configBean.TokenAcquireReties)
                    break;

                System.Threading.Thread.Sleep(200);
            }

            return tokenObj;
        }

        // 从开放平台获取accessToken
        private static TokenResponse acquireAccessToken(ELROLIN.Payment.Models.ChinaUMSPay.OpenApiContext context)
        {
            var appId = context.AppId;
            var appKey = context.AppKey; // 私钥

            var configBean = context.ConfigBean;

            // 生成 access Token申请报文
            String accessRequestJson = JsonConvert.SerializeObject(new TokenRequest(appId, appKey));

            // .Result blocks the calling thread until the POST finishes and surfaces failures
            // wrapped in AggregateException; the URL joins OpenServUrl, Version and
            // TokenServiceCode with no separator, so any slashes must be in the configured values.
            var applyToken = HttpUtil.PostAsync(
                    context.OpenServUrl + configBean.Version + configBean.TokenServiceCode,
                    Encoding.UTF8.GetBytes(accessRequestJson)).Result;

            var accessResponse = JsonConvert.DeserializeObject<TokenResponse>(applyToken);
            // 记录获取token的系统时间
            accessResponse.effectTime = DateTime.Now;
            // timeout copies expiresIn in seconds, and aheadInterval is how many seconds early the
            // token counts as expired.
            accessResponse.timeout = accessResponse.expiresIn;//单位：秒
            accessResponse.aheadInterval = configBean.TokenAcquireAheadInterval;

            return accessResponse;
        }

        private static bool isTokenValid(TokenResponse tokenBean)
        {
            if (tokenBean == null)
                return false;
            if (string.IsNullOrEmpty(tokenBean.accessToken))
                return false;

            if (tokenBean.effectTime == null ||
                tokenBean.timeout <= 0 ||
                tokenBean.aheadInterval <= 0)
            {
                return false;
            }
            // A lifetime no longer than the margin is rejected, so timeout 60 with aheadInterval
            // 60 is never reused.
            if (tokenBean.timeout <= tokenBean.aheadInterval)
                return false;
            return true;
        }

        // 判断本地保存的Token是否已经超时，超时返回true，未超时返回false
        private static bool isTokenTimeout(TokenResponse tokenBean)
        {
            int seconds = (int)(DateTime.Now - tokenBean.effectTime).TotalSeconds;
            // Elapsed whole seconds are compared with timeout minus the margin: with timeout 7200
            // and aheadInterval 300, a token fetched 6901 seconds ago is refreshed and one fetched
            // 6900 seconds ago is kept.
            return seconds > tokenBean.timeout - tokenBean.aheadInterval;
        }

        /// <summary>
        /// Parses two hex digits per byte, so "0aFF" gives {0x0A, 0xFF}; an odd length throws
        /// ArgumentException, and a non-hex pair makes byte.Parse throw FormatException.
        /// </summary>
        private static byte[] ConvertHexStringToByteArray(String hexString)
        {
            if (hexString.Length % 2 != 0)
            {
                throw new ArgumentException(String.Format(System.Globalization.CultureInfo.InvariantCulture, "The binary key cannot have an odd number of digits: {0}", hexString));
            }

            byte[] HexAsBytes = new byte[hexString.Length / 2];
            for (int index = 0; index < HexAsBytes.Length; index++)
            {
                string byteValue = hexString.Substring(index * 2, 2);
                HexAsBytes[index] = byte.Parse(byteValue, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture);
            }
            return HexAsBytes;
        }
    }
}
