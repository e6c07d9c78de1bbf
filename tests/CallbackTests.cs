/*
 * Checks the SDK's callback verifier and the callback readers against notifications built here
 * with an MD5 sign. Each test signs a query dictionary with Md5 over the signed fields as
 * "name=value" joined by "&" in name order, plus "&key=" and Key. It then asserts that the
 * verifier accepts the dictionary and refuses it once a signed field changes.
 */
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using ELROLIN.Payment.PaymentSdk;
using ELROLIN.Payment.PaymentSdk.Callbacks;
using ELROLIN.Payment.PaymentSdk.Client;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace ELROLIN.Payment.Tests;

public class CallbackTests
{
    private const string Key = "notify-key";

    /// <summary>
    /// Built once for the whole class from the SDK's service registration with default
    /// PaymentOptions. The key goes in with each verify call.
    /// </summary>
    private static readonly ICallbackVerifier Verifier = new ServiceCollection()
        .AddPaymentSdk(new PaymentOptions())
        .BuildServiceProvider()
        .GetRequiredService<ICallbackVerifier>();

    /// <summary>
    /// Upper-case hex of MD5 over the UTF-8 bytes, the form the expected signs take here.
    /// </summary>
    private static string Md5(string s) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(s)));

    /// <summary>
    /// Only money, orderId, result_code and shopId are signed. A new dictionary is returned on
    /// every call, so a test can change it freely.
    /// </summary>
    private static Dictionary<string, string> PayNotification() => new()
    {
        ["program_id"] = "P100",
        ["result_code"] = "success",
        ["shopId"] = "S1",
        ["orderId"] = "O1",
        ["money"] = "12.50",
        ["out_trade_no"] = "CP1",
        ["openid"] = "op1",
        ["sign"] = Md5("money=12.50&orderId=O1&result_code=success&shopId=S1&key=" + Key),
    };

    [Fact]
    public void PayCallback_VerifiedAndRead_TamperedRefused()
    {
        var q = PayNotification();

        Assert.True(Verifier.VerifyPayCallback(q, Key));
        var callback = PayCallback.FromDictionary(q);
        Assert.True(callback.IsSuccess);
        Assert.Equal("O1", callback.OrderId);
        Assert.Equal("CP1", callback.OutTradeNo);
        Assert.Equal(12.50m, callback.Money);

        q["money"] = "125.00";
        Assert.False(Verifier.VerifyPayCallback(q, Key));
    }

    [Fact]
    public void PayCallback_SignsOnlyTheFourFields()
    {
        var q = PayNotification();
        // openid is outside the sign, so changing it still verifies.
        q["openid"] = "someone-else";
        Assert.True(Verifier.VerifyPayCallback(q, Key));

        q = PayNotification();
        q.Remove("shopId");
        Assert.False(Verifier.VerifyPayCallback(q, Key));
        // Once shopId is gone, a sign over the three remaining fields verifies. An absent field is
        // left out of the signed text entirely.
        q["sign"] = Md5("money=12.50&orderId=O1&result_code=success&key=" + Key);
        Assert.True(Verifier.VerifyPayCallback(q, Key));
    }

    [Fact]
    public void PayCallback_MoneyInvariantCulture_CommissionAbsentIsNull()
    {
        var previous = CultureInfo.CurrentCulture;
        // de-DE uses a comma as its decimal separator, so reading "12.50" by the current culture
        // would not give 12.50. The culture is restored in finally.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            var q = PayNotification();
            Assert.Equal(12.50m, PayCallback.FromDictionary(q).Money);
            // With no commission key, Commission is null rather than zero.
            Assert.Null(PayCallback.FromDictionary(q).Commission);
            q["commission"] = "0.05";
            Assert.Equal(0.05m, PayCallback.FromDictionary(q).Commission);
        }
        finally
        {
            CultureInfo.CurrentCulture = previous;
        }
    }

    [Fact]
    public void ProfitBackCallback_VerifiedAndRead_TamperedRefused()
    {
        // The profit-back sign covers program_id as well, unlike the pay notification's.
        var q = new Dictionary<string, string>
        {
            ["program_id"] = "P100",
            ["shop_id"] = "S1",
            ["order_id"] = "O1",
            ["profit_order_id"] = "PF1",
            ["sign"] = Md5("order_id=O1&profit_order_id=PF1&program_id=P100&shop_id=S1&key=" + Key),
        };

        Assert.True(Verifier.VerifyProfitBackCallback(q, Key));
        var callback = ProfitBackCallback.FromDictionary(q);
        Assert.Equal("S1", callback.ShopId);
        Assert.Equal("PF1", callback.ProfitOrderId);

        q["shop_id"] = "S2";
        Assert.False(Verifier.VerifyProfitBackCallback(q, Key));
    }
}
