/*
 * QueryRequest carries optional identifiers that select one order, and QueryResponse holds what
 * comes back. Amounts in the response go through NumericAsStringConverter, the refund list goes
 * through JsonStringConverter, and the promotion detail stays raw JSON.
 */
using System.Text.Json;
using ELROLIN.Payment.PaymentSdk.Enums;
using ELROLIN.Payment.PaymentSdk.Models.Common;
using ELROLIN.Payment.PaymentSdk.Serialization;
using System.Text.Json.Serialization;

namespace ELROLIN.Payment.PaymentSdk.Models.Requests;

public sealed class QueryRequest : PaymentRequest
{
    public string? OrderId { get; set; }
    public string? OutTradeNo { get; set; }
    public string? TransactionId { get; set; }
    public string? Ver { get; set; }
}

public sealed class QueryResponse : PaymentResponse
{
    public string? ShopId { get; set; }

    /// <summary>
    /// PayBle and PaidOut are non-nullable, so if the field is missing they stay 0, which looks the
    /// same as a real zero; nullable amounts such as Activity stay null instead.
    /// </summary>
    [JsonConverter(typeof(NumericAsStringConverter<decimal>))]
    public decimal PayBle { get; set; }

    [JsonConverter(typeof(NumericAsStringConverter<decimal>))]
    public decimal? Activity { get; set; }

    [JsonConverter(typeof(NumericAsStringConverter<decimal>))]
    public decimal PaidOut { get; set; }

    public OrderStatus OrderStatus { get; set; }
    public string? StartTime { get; set; }
    public string? TimeEnd { get; set; }
    public string? OutTradeNo { get; set; }
    public string? TransactionId { get; set; }
    public string? ChannelTradeNo { get; set; }
    public string? OrderId { get; set; }
    public string? Openid { get; set; }
    public string? Rate { get; set; }

    [JsonConverter(typeof(NumericAsStringConverter<decimal>))]
    public decimal? Commission { get; set; }

    public OrderType OrderType { get; set; }
    /// <summary>
    /// Only the refund status is nullable; a missing OrderStatus or OrderType falls back to the
    /// enum's zero value.
    /// </summary>
    public RefundStatus? RefundStatus { get; set; }

    [JsonConverter(typeof(NumericAsStringConverter<decimal>))]
    public decimal? RefundMoney { get; set; }
    public string? RefundTime { get; set; }

    [JsonConverter(typeof(JsonStringConverter<List<RefundInfo>>))]
    public List<RefundInfo>? RefundInfoList { get; set; }

    /// <summary>
    /// Kept as an unparsed JsonElement, so any shape is held without a matching class; null when
    /// absent.
    /// </summary>
    public JsonElement? PromotionDetail { get; set; }
}
