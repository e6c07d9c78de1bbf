/*
 * Unit tests for request signing and the SDK's JSON conventions; they run without the gateway.
 * Signing joins the non-null fields other than sign as key=value pairs in ordinal key order and
 * appends key=, then takes uppercase MD5 hex. Verify accepts only that exact string. The
 * serialization tests use a sample type to pin snake_case names, two-decimal money strings, JSON
 * embedded as a string, and enums read from names or numbers and written as wire codes.
 */
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using ELROLIN.Payment.PaymentSdk.Crypto;
using ELROLIN.Payment.PaymentSdk.Enums;
using ELROLIN.Payment.PaymentSdk.Serialization;
using Xunit;

namespace ELROLIN.Payment.Tests;

public class SignatureServiceTests
{
    /// <summary>
    /// Convert.ToHexString returns uppercase hex, the same case the signature must use.
    /// </summary>
    private static string Md5(string s) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(s)));

    private readonly SignatureService _signature = new();

    [Fact]
    public void ComputeSign_SortsOrdinally_LeavesOutNullAndSign_UppercaseHex()
    {
        // Ordinal order puts "B" before "a" and "b" because capitals sort first. "n" is null and
        // "sign" is the sign itself, so both are left out, giving B=3&a=1&b=2&key=K.
        var map = new Dictionary<string, string> { ["b"] = "2", ["B"] = "3", ["a"] = "1", ["n"] = null, ["sign"] = "X" };

        var sign = _signature.ComputeSign(map, "K");

        Assert.Equal(Md5("B=3&a=1&b=2&key=K"), sign);
        Assert.Equal(sign.ToUpperInvariant(), sign);
    }

    [Fact]
    public void Verify_RefusesLowerCaseOrAlteredSign()
    {
        var map = new Dictionary<string, string> { ["a"] = "1" };
        var sign = _signature.ComputeSign(map, "K");

        Assert.True(_signature.Verify(map, "K", sign));
        // The comparison is case-sensitive, so the lowercase form of a correct sign fails. A null
        // sign returns false without throwing.
        Assert.False(_signature.Verify(map, "K", sign.ToLowerInvariant()));
        Assert.False(_signature.Verify(new Dictionary<string, string> { ["a"] = "2" }, "K", sign));
        Assert.False(_signature.Verify(map, "K", null));
    }
}

public class SerializationTests
{
    private sealed class Sample
    {
        [System.Text.Json.Serialization.JsonConverter(typeof(NumericAsStringConverter<decimal>))]
        public decimal Money { get; set; }

        [System.Text.Json.Serialization.JsonConverter(typeof(JsonStringConverter<Dictionary<string, int>>))]
        public Dictionary<string, int> Detail { get; set; }

        public OrderType OrderType { get; set; }

        public OrderStatus OrderStatus { get; set; }

        [System.Text.Json.Serialization.JsonConverter(typeof(RefundStatusConverter))]
        public RefundStatus RefundStatus { get; set; }
    }

    private static Sample Read(string json) => JsonSerializer.Deserialize<Sample>(json, PaymentJsonOptions.Default);

    [Fact]
    public void SnakeCaseNamingPolicy_SplitsEveryCapital()
    {
        Assert.Equal("refund_amt", SnakeCaseNamingPolicy.Instance.ConvertName("RefundAmt"));
        // Every capital gets its own underscore, so "ID" becomes "i_d". An existing underscore
        // before a capital is not doubled.
        Assert.Equal("program_i_d", SnakeCaseNamingPolicy.Instance.ConvertName("ProgramID"));
        Assert.Equal("a_b", SnakeCaseNamingPolicy.Instance.ConvertName("a_B"));
    }

    [Fact]
    public void Write_DecimalTwoPlaces_EmbeddedJson_EnumsAsWireValues()
    {
        var json = JsonSerializer.Serialize(new Sample
        {
            Money = 1.5m,
            Detail = new() { ["a"] = 1 },
            OrderType = OrderType.Unionpay,
            OrderStatus = OrderStatus.Paying,
            RefundStatus = RefundStatus.Refunding,
        }, PaymentJsonOptions.Default);

        // 1.5 is written "1.50", the dictionary as an escaped JSON string, order type by name, and
        // both statuses as numeric strings.
        Assert.Equal("{\"money\":\"1.50\",\"detail\":\"{\\\"a\\\":1}\",\"order_type\":\"unionpay\",\"order_status\":\"1\",\"refund_status\":\"3\"}", json);
    }

    [Fact]
    public void Read_BlankToDefault_EmbeddedJson_NumberOrNameToEnum()
    {
        // A blank money string reads as 0, and order type names match case-insensitively. Order
        // status may be a name or a number; for example "3" reads as PayFailed below.
        var s = Read("{\"money\":\" \",\"detail\":\"{\\\"a\\\":2}\",\"order_type\":\"ALIPAY\",\"order_status\":\"cancelled\"}");
        Assert.Equal(0m, s.Money);
        Assert.Equal(2, s.Detail["a"]);
        Assert.Equal(OrderType.Alipay, s.OrderType);
        Assert.Equal(OrderStatus.Cancelled, s.OrderStatus);
        Assert.Equal(OrderStatus.PayFailed, Read("{\"order_status\":\"3\"}").OrderStatus);
    }

    /// <summary>
    /// Unknown names throw JsonException, and so does a number for order type, instead of falling
    /// back to a default.
    /// </summary>
    [Theory]
    [InlineData("{\"order_status\":\"done\"}")]
    [InlineData("{\"order_type\":\"1\"}")]
    [InlineData("{\"refund_status\":\"refunded\"}")]
    public void Read_UnknownValue_ThrowsJsonException(string json)
    {
        Assert.Throws<JsonException>(() => Read(json));
    }

    /// <summary>
    /// The refund converter also takes "processing" as Refunding, any letter case, numbers, and
    /// blank as None.
    /// </summary>
    [Theory]
    [InlineData("processing", RefundStatus.Refunding)]
    [InlineData("success", RefundStatus.Success)]
    [InlineData("fail", RefundStatus.Fail)]
    [InlineData("Success", RefundStatus.Success)]
    [InlineData("2", RefundStatus.Fail)]
    [InlineData("", RefundStatus.None)]
    public void RefundStatusConverter_ReadsLiteralsNumbersAndBlank(string raw, RefundStatus expected)
    {
        Assert.Equal(expected, Read("{\"refund_status\":\"" + raw + "\"}").RefundStatus);
    }
}
