/*
 * Builds the body of an access-token request. The constructor fills in the timestamp, a random
 * nonce and the signature, so each request needs a new instance.
 */
using ELROLIN.Payment.Utils;
using System;

namespace ELROLIN.Payment.Models.ChinaUMSPay
{
    /// <summary>
    /// access token 申请报文
    /// </summary>
    public class TokenRequest
    {
        public TokenRequest(string appId, string appKey)
        {
            this.appId = appId;
            // Local time to the second, for example "20261201093015", with no zone.
            timestamp = DateTime.Now.ToString("yyyyMMddHHmmss");
            nonce = Guid.NewGuid().ToString("N");
            // The app key goes only into the signature and is never stored as a field that is
            // sent.
            signature = TokenUtils.generateSignature(appId, timestamp, nonce, appKey);
        }

        public string appId { get; set; }

        public string timestamp { get; set; }

        public string nonce { get; set; }

        public string signMethod { get; set; } = "SHA1";

        public string signature { get; set; }
    }
}
