namespace ELROLIN.Payment.Models.ChinaUMSPay
{
    /// <summary>
    /// 开放平台 token 接口配置
    /// </summary>
    public class ConfigBean
    {
        /// <summary>
        /// token 接口版本
        /// </summary>
        public string Version { get; set; } = "v1";

        /// <summary>
        /// token 接口服务地址
        /// </summary>
        public string TokenServiceCode { get; set; } = "/token/access";

        /// <summary>
        /// 获取 token 的最多尝试次数
        /// </summary>
        public int TokenAcquireReties { get; set; } = 3;

        /// <summary>
        /// 提前刷新 token 的时间（秒）
        /// </summary>
        public int TokenAcquireAheadInterval { get; set; } = 300;
    }
}
