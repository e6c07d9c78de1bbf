using System.Text.Json.Serialization;
using ELROLIN.Payment.PaymentSdk.Serialization;

namespace ELROLIN.Payment.PaymentSdk.Models.Common;

/// <summary>
/// 优惠商品详情。
/// </summary>
public sealed class GoodsDetail
{
    /// <summary>商品编码。</summary>
    public string GoodsId { get; set; } = string.Empty;

    /// <summary>商品名称。</summary>
    public string GoodsName { get; set; } = string.Empty;

    /// <summary>商品数量。</summary>
    [JsonConverter(typeof(NumericAsStringConverter<int>))]
    public int Quantity { get; set; }

    /// <summary>商品单价（分）。</summary>
    [JsonConverter(typeof(NumericAsStringConverter<long>))]
    public long Price { get; set; }
}
