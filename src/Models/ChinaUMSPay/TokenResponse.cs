using System;

namespace ELROLIN.Payment.Models.ChinaUMSPay
{
    /// <summary>
    /// access token 申请应答
    /// </summary>
    public class TokenResponse
    {
        public string errCode { get; set; }

        public string errInfo { get; set; }

        public string accessToken { get; set; }

        /// <summary>
        /// 有效期（秒）
        /// </summary>
        public int expiresIn { get; set; }

        /// <summary>
        /// 获取 token 的本地时间
        /// </summary>
        public DateTime effectTime { get; set; }

        /// <summary>
        /// 有效期（秒）
        /// </summary>
        public int timeout { get; set; }

        /// <summary>
        /// 提前刷新的时间（秒）
        /// </summary>
        public int aheadInterval { get; set; }
    }
}
