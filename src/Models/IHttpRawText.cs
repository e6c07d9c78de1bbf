/*
 * Lets a response type carry its raw request and response JSON.
 */
namespace ELROLIN.Payment.Models
{
    /// <summary>
    /// 保留请求与响应原文，便于日志留存
    /// </summary>
    public interface IHttpRawText
    {
        string RequestJson { get; set; }

        string ResponseJson { get; set; }
    }
}
