/*
 * Fields for a refund call: optional order identifiers and device details. Money is nullable and
 * handled by NumericAsStringConverter, so an unset amount stays null.
 */
using ELROLIN.Payment.PaymentSdk.Serialization;
using System.Text.Json.Serialization;

namespace ELROLIN.Payment.PaymentSdk.Models.Requests;

public sealed class RefundRequest : PaymentRequest
{
    public string? RefundOrderId { get; set; }
    public string? OrderId { get; set; }
    public string? ShopOrderId { get; set; }

    [JsonConverter(typeof(NumericAsStringConverter<decimal>))]
    public decimal? Money { get; set; }

    public string? DeviceId { get; set; }
    public string? ShortKey { get; set; }
}
