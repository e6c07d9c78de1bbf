/*
 * ComputeSign turns a parameter map and a key into a sign string, and Verify checks a supplied
 * sign against those same inputs.
 */
namespace ELROLIN.Payment.PaymentSdk.Crypto;

/// <summary>
/// 请求、响应与回调的 MD5 签名。
/// </summary>
public interface ISignatureService
{
    string ComputeSign(IReadOnlyDictionary<string, string> paramMap, string key);

    bool Verify(IReadOnlyDictionary<string, string> paramMap, string key, string sign);
}
