/*
 * Builds and checks MD5 request signatures. ComputeSign leaves out the "sign" entry and null
 * values, sorts the remaining keys by ordinal order, and joins them as key=value pairs with '&'.
 * It then appends "&key=" and the secret, and returns the MD5 of the UTF-8 text as uppercase hex.
 * Verify recomputes this value and compares it with the supplied sign.
 */
using System.Security.Cryptography;
using System.Text;

namespace ELROLIN.Payment.PaymentSdk.Crypto;

public sealed class SignatureService : ISignatureService
{
    public string ComputeSign(IReadOnlyDictionary<string, string> paramMap, string key)
    {
        var sb = new StringBuilder(256);
        var first = true;

        // Example: {b:"2", a:"1", sign:"x"} with key "k" hashes the text "a=1&b=2&key=k".
        foreach (var kv in paramMap
            .Where(kv => kv.Key != "sign" && kv.Value is not null)
            .OrderBy(kv => kv.Key, StringComparer.Ordinal))
        {
            if (!first) sb.Append('&');
            sb.Append(kv.Key).Append('=').Append(kv.Value);
            first = false;
        }

        sb.Append("&key=").Append(key);

        return ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(sb.ToString())));
    }

    private static string ToHexString(byte[] bytes)
    {
        var sb = new StringBuilder(bytes.Length * 2);
        foreach (var b in bytes)
            sb.Append(b.ToString("X2"));
        return sb.ToString();
    }

    // Constant-time comparison: prevents timing side-channel attacks on the signature.
    public bool Verify(IReadOnlyDictionary<string, string> paramMap, string key, string sign)
    {
        if (string.IsNullOrEmpty(sign)) return false;
        var expected = ComputeSign(paramMap, key);
        var expectedBytes = Encoding.UTF8.GetBytes(expected);
        var actualBytes = Encoding.UTF8.GetBytes(sign);
        // The bytes must match exactly, so a lowercase hex sign never equals the uppercase value
        // from ComputeSign.
        return CryptographicOperations.FixedTimeEquals(expectedBytes, actualBytes);
    }
}
