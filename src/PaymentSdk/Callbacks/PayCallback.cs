/*
 * Holds one payment notification and builds it from query parameters. FromDictionary maps each
 * wire name, which may be camelCase or snake_case, onto a property and parses the two amounts as
 * decimals. IsSuccess derives the outcome from ResultCode. Signature checking is separate and
 * works on the raw dictionary, not on this object.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using ELROLIN.Payment.PaymentSdk.Serialization;

namespace ELROLIN.Payment.PaymentSdk.Callbacks;

public sealed class PayCallback
{
    public string? ProgramId { get; set; }

    public string? ResultCode { get; set; }

    public string? ShopId { get; set; }

    public string? TrueId { get; set; }

    /// <summary>
    /// The converter is used only when this type goes through System.Text.Json; FromDictionary
    /// parses money itself.
    /// </summary>
    [JsonConverter(typeof(NumericAsStringConverter<decimal>))]
    public decimal Money { get; set; }

    public string? Type { get; set; }

    public string? OutTradeNo { get; set; }

    public string? OrderId { get; set; }

    public string? TimeEnd { get; set; }

    public string? TransactionId { get; set; }

    public string? ChannelTradeNo { get; set; }

    public string? ShortKey { get; set; }

    public string? Device { get; set; }

    public string? Openid { get; set; }

    public string? Rate { get; set; }

    public decimal? Commission { get; set; }

    public string? Sign { get; set; }

    /// <summary>
    /// Case-insensitive prefix match: "SUCCESS" or "success_x" give true, while "FAIL" or a null
    /// ResultCode give false.
    /// </summary>
    public bool IsSuccess => ResultCode?.StartsWith("SUCCESS", StringComparison.OrdinalIgnoreCase) == true;

    public static PayCallback FromDictionary(IReadOnlyDictionary<string, string> q)
    {
        var result = new PayCallback
        {
            ProgramId = q.GetValueOrDefault("program_id"),
            ResultCode = q.GetValueOrDefault("result_code"),
            ShopId = q.GetValueOrDefault("shopId"),
            TrueId = q.GetValueOrDefault("trueId"),
            Type = q.GetValueOrDefault("type"),
            OutTradeNo = q.GetValueOrDefault("out_trade_no"),
            OrderId = q.GetValueOrDefault("orderId"),
            TimeEnd = q.GetValueOrDefault("timeEnd"),
            TransactionId = q.GetValueOrDefault("transaction_id"),
            ChannelTradeNo = q.GetValueOrDefault("channel_trade_no"),
            ShortKey = q.GetValueOrDefault("shortKey"),
            Device = q.GetValueOrDefault("device"),
            Openid = q.GetValueOrDefault("openid"),
            Rate = q.GetValueOrDefault("rate"),
            Sign = q.GetValueOrDefault("sign"),
        };

        // If money is absent, Money stays 0. Invariant culture means "12.50" is always read with a
        // dot decimal point, and a non-numeric value makes decimal.Parse throw.
        if (q.TryGetValue("money", out var moneyStr) && moneyStr is not null)
            result.Money = decimal.Parse(moneyStr, System.Globalization.CultureInfo.InvariantCulture);

        // Commission is nullable, so a missing value stays null and can be told apart from an
        // explicit "0".
        if (q.TryGetValue("commission", out var commStr) && commStr is not null)
            result.Commission = decimal.Parse(commStr, System.Globalization.CultureInfo.InvariantCulture);

        return result;
    }
}
