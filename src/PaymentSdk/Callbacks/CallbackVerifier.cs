/*
 * Checks signatures on incoming payment and profit-return notifications by handing their query
 * parameters, the caller's key and the received "sign" value to the injected signature service.
 */
using System;
using System.Collections.Generic;
using ELROLIN.Payment.PaymentSdk.Crypto;

namespace ELROLIN.Payment.PaymentSdk.Callbacks;

public sealed class CallbackVerifier : ICallbackVerifier
{
    private readonly ISignatureService _signature;

    // 支付通知仅对以下固定字段参与签名（其余回传参数不签）。
    private static readonly string[] PaySignKeys =
        ["money", "orderId", "result_code", "shopId"];

    public CallbackVerifier(ISignatureService signature)
    {
        _signature = signature;
    }

    public bool VerifyPayCallback(IReadOnlyDictionary<string, string> queryParams, string key)
    {
        var filtered = new Dictionary<string, string>(StringComparer.Ordinal);
        // Only these four keys are signed for pay callbacks; a missing key is skipped, not added
        // as empty, and "sign" itself never enters the set.
        foreach (var k in PaySignKeys)
        {
            if (queryParams.TryGetValue(k, out var v))
                filtered[k] = v;
        }
        return _signature.Verify(filtered, key, queryParams.GetValueOrDefault("sign"));
    }

    /// <summary>
    /// Unlike pay callbacks, every received parameter goes to the verifier unfiltered.
    /// </summary>
    public bool VerifyProfitBackCallback(IReadOnlyDictionary<string, string> queryParams, string key)
        => _signature.Verify(queryParams, key, queryParams.GetValueOrDefault("sign"));
}
