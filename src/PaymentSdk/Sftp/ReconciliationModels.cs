using System.Text.Json.Serialization;

namespace ELROLIN.Payment.PaymentSdk.Sftp;

/// <summary>
/// 交易对账记录（15列）。
/// </summary>
public sealed class TransactionReconciliationRecord
{
    /// <summary>应用 ID（米刷 APP ID）</summary>
    [JsonPropertyName("application_id")]
    public string? ApplicationId { get; set; }

    /// <summary>子商户 ID</summary>
    [JsonPropertyName("merchant_id")]
    public string? MerchantId { get; set; }

    /// <summary>子商户账号或号牌</summary>
    [JsonPropertyName("merchant_code")]
    public string? MerchantCode { get; set; }

    /// <summary>子商户名称</summary>
    [JsonPropertyName("merchant_name")]
    public string? MerchantName { get; set; }

    /// <summary>米刷单号</summary>
    [JsonPropertyName("order_id")]
    public string? OrderId { get; set; }

    /// <summary>推送单号</summary>
    [JsonPropertyName("merchant_order_id")]
    public string? MerchantOrderId { get; set; }

    /// <summary>渠道收费模式</summary>
    [JsonPropertyName("rate")]
    public string? Rate { get; set; }

    /// <summary>订单类型</summary>
    [JsonPropertyName("order_type")]
    public string? OrderType { get; set; }

    /// <summary>渠道手续费</summary>
    [JsonPropertyName("fee")]
    public string? Fee { get; set; }

    /// <summary>交易金额</summary>
    [JsonPropertyName("amount")]
    public string? Amount { get; set; }

    /// <summary>上游单号</summary>
    [JsonPropertyName("upstream_order_id")]
    public string? UpstreamOrderId { get; set; }

    /// <summary>通道交易单号</summary>
    [JsonPropertyName("channel_order_id")]
    public string? ChannelOrderId { get; set; }

    /// <summary>银行卡类型</summary>
    [JsonPropertyName("bank_card_type")]
    public string? BankCardType { get; set; }

    /// <summary>付款人账号</summary>
    [JsonPropertyName("payer")]
    public string? Payer { get; set; }

    /// <summary>完成时间</summary>
    [JsonPropertyName("pay_time")]
    public string? PayTime { get; set; }
}

/// <summary>
/// 分账对账记录（16列）。
/// </summary>
public sealed class ProfitReconciliationRecord
{
    /// <summary>应用 ID</summary>
    [JsonPropertyName("application_id")]
    public string? ApplicationId { get; set; }

    /// <summary>二级商户号</summary>
    [JsonPropertyName("merchant_id")]
    public string? MerchantId { get; set; }

    /// <summary>二级商户账户或号牌</summary>
    [JsonPropertyName("merchant_code")]
    public string? MerchantCode { get; set; }

    /// <summary>二级商户名称</summary>
    [JsonPropertyName("merchant_name")]
    public string? MerchantName { get; set; }

    /// <summary>原交易小睿单号</summary>
    [JsonPropertyName("trade_order_id")]
    public string? TradeOrderId { get; set; }

    /// <summary>原交易推送单号</summary>
    [JsonPropertyName("merchant_order_id")]
    public string? MerchantOrderId { get; set; }

    /// <summary>渠道收费模式</summary>
    [JsonPropertyName("rate")]
    public string? Rate { get; set; }

    /// <summary>订单类型</summary>
    [JsonPropertyName("order_type")]
    public string? OrderType { get; set; }

    /// <summary>渠道手续费</summary>
    [JsonPropertyName("fee")]
    public string? Fee { get; set; }

    /// <summary>交易金额</summary>
    [JsonPropertyName("amount")]
    public string? Amount { get; set; }

    /// <summary>分账小睿单号</summary>
    [JsonPropertyName("profit_order_id")]
    public string? ProfitOrderId { get; set; }

    /// <summary>分账金额</summary>
    [JsonPropertyName("profit_amount")]
    public string? ProfitAmount { get; set; }

    /// <summary>分账类型</summary>
    [JsonPropertyName("profit_type")]
    public string? ProfitType { get; set; }

    /// <summary>分账生成时间</summary>
    [JsonPropertyName("profit_create_time")]
    public string? ProfitCreateTime { get; set; }

    /// <summary>分账完成时间</summary>
    [JsonPropertyName("profit_complete_time")]
    public string? ProfitCompleteTime { get; set; }

    /// <summary>分账类别</summary>
    [JsonPropertyName("profit_category")]
    public string? ProfitCategory { get; set; }
}
