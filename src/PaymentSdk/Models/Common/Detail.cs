using System.Collections.Generic;
using System.Text.Json.Serialization;
using ELROLIN.Payment.PaymentSdk.Serialization;

namespace ELROLIN.Payment.PaymentSdk.Models.Common;

/// <summary>
/// 订单优惠详情。
/// </summary>
public sealed class Detail
{
    /// <summary>小票ID。</summary>
    public string ReceiptId { get; set; } = string.Empty;

    /// <summary>商品成本价（分）。</summary>
    [JsonConverter(typeof(NumericAsStringConverter<long>))]
    public long CostPrice { get; set; }

    /// <summary>单品列表信息。</summary>
    [JsonPropertyName("goods_detail")]
    public List<GoodsDetail> GoodsDetailList { get; set; } = new();
}
