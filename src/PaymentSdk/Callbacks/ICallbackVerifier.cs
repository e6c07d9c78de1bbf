/*
 * Checks the signatures of asynchronous notifications, for payments and for ProfitBack, from their
 * query parameters and a key.
 */
using System.Collections.Generic;

namespace ELROLIN.Payment.PaymentSdk.Callbacks;

/// <summary>
/// 异步通知验签。
/// </summary>
public interface ICallbackVerifier
{
    bool VerifyPayCallback(IReadOnlyDictionary<string, string> queryParams, string key);

    bool VerifyProfitBackCallback(IReadOnlyDictionary<string, string> queryParams, string key);
}
