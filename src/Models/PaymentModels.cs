/*
 * Defines the request and response shapes that payment channels exchange with callers, plus the
 * string codes they use to report results. Input classes carry merchant, terminal and order ids,
 * with amounts, where present, as int fen. Several of them fix instMid through a read-only
 * property and stamp requestTimestamp with local time when constructed. Each output class derives
 * from BaseResultOutputDto, which judges success from errCode and keeps the raw request and
 * response text out of JSON. A channel fills an output by mapping its gateway's reply onto
 * errCode, status and refundStatus values taken from PaymentDefines, or by passing the gateway's
 * own code through.
 */
using ELROLIN.Payment.Models.ChinaUMSPay;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace ELROLIN.Payment.Models
{
    /// <summary>
    /// H5 支付链接请求入参（银联/支付宝）
    /// </summary>
    public class BuildH5PayUrlInputDto
    {
        public string msgId { get; set; }

        /// <summary>
        /// 商户订单编号
        /// </summary>
        public string merOrderId { get; set; }

        /// <summary>
        /// Sent to the gateway as the goods message of the buy_pay order that the H5 builders
        /// create.
        /// </summary>
        public string orderDesc { get; set; }

        /// <summary>
        /// mid and tid pass through unchanged: the channel sends mid as the shop id and tid as the
        /// device.
        /// </summary>
        public string mid { get; set; }

        public string tid { get; set; }

        /// <summary>
        /// 固定为 "H5DEFAULT"
        /// </summary>
        public string instMid => "H5DEFAULT";

        /// <summary>
        /// 交易总金额（单位：分）
        /// </summary>
        public int totalAmount { get; set; }

        /// <summary>
        /// 后台异步通知地址
        /// </summary>
        public string notifyUrl { get; set; }

        /// <summary>
        /// 前台跳转地址
        /// </summary>
        public string returnUrl { get; set; }

        /// <summary>
        /// 请求时间
        /// </summary>
        public string requestTimestamp { get; set; } = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
    }

    /// <summary>
    /// 支付常量定义
    /// </summary>
    public class PaymentDefines
    {
        //******************** 远程标准编码接口 instMid 字段取值 *********************//

        public const string REMOTE_PAY_INSTMID_MP = "YUEDANDEFAULT";
        /// <summary>
        /// Same text as the literal that BuildH5PayUrlInputDto.instMid returns; the remote pay
        /// input classes return REMOTE_PAY_INSTMID_MP instead.
        /// </summary>
        public const string REMOTE_PAY_INSTMID_H5 = "H5DEFAULT";

        // 业务处理中常量定义（跨接口）
        public const string STATUS_SUCCESS = "SUCCESS";

        // 订单交易状态
        public const string ORDER_STATUS_SUCCESS = "TRADE_SUCCESS";

        /// <summary>
        /// The one value BaseResultOutputDto.IsResultSuccess accepts; QUERY_RES_CODE_SUCCESS has
        /// the same text, so the two compare equal.
        /// </summary>
        public const string ERR_CODE_SUCCESS = "00";
        /// <summary>
        /// Set as errCode when a scan pay, a refund or a refund query finds the operation still
        /// pending, so the caller can query again instead of treating it as failed.
        /// </summary>
        public const string ERR_CODE_PROCESSING = "PG";
        /// <summary>
        /// Set as errCode by QueryPayAsync while an order is paying, and by the remote refund
        /// methods when the gateway call itself did not succeed.
        /// </summary>
        public const string ERR_CODE_QUERY_UNKNOWN = "ER";

        /// <summary>
        /// Values for queryResCode: the refund query sets 00 for refunding and refunded results,
        /// and the pay query sets 5 for every result outside its paid and paying branches.
        /// </summary>
        public const string QUERY_RES_CODE_SUCCESS = "00";
        public const string QUERY_RES_CODE_FAIL = "5";

        /// <summary>
        /// Values for status on remote pay outputs; STATUS_FAIL shares its text with
        /// ORDER_STATUS_FAIL, and the scan pay and refund results also write it into errCode for a
        /// declined operation.
        /// </summary>
        public const string STATUS_PAYING = "PAYING";
        public const string STATUS_REFUNDING = "REFUNDING";
        public const string STATUS_FAIL = "FAIL";
        /// <summary>
        /// Differs from ERR_CODE_PROCESSING: the remote refund methods report an in-flight refund
        /// with this text, while RefundPayAsync and QueryRefundPayAsync use PG.
        /// </summary>
        public const string ERR_CODE_REFUND_PROCESSING = "PROCESSING";

        /// <summary>
        /// Order status reported while the buyer has not finished paying, both when a query finds
        /// the order paying and when a mini program or public account order has just been created.
        /// </summary>
        public const string STATUS_WAIT_BUYER_PAY = "WAIT_BUYER_PAY";
        public const string ORDER_STATUS_UNKNOWN = "UNKNOWN";
        /// <summary>
        /// Order status that MapOrderStatus gives a cancelled order.
        /// </summary>
        public const string ORDER_STATUS_CLOSED = "TRADE_CLOSED";
        public const string ORDER_STATUS_FAIL = "FAIL";
        /// <summary>
        /// queryFlag value that QueryPayAsync sets together with ER when the order is still paying.
        /// </summary>
        public const string QUERY_FLAG_UNKNOWN = "Y";
    }

    /// <summary>
    /// 渠道出参基类
    /// </summary>
    public class BaseResultOutputDto : IHttpRawText
    {
        /// <summary>
        /// Holds either a PaymentDefines code or the gateway's own result code passed through on
        /// failure, so callers cannot assume it is one of the listed constants.
        /// </summary>
        public string errCode { get; set; }

        /// <summary>
        /// Scan pay, query and refund mappings put the gateway error text here; remote pay outputs
        /// use their own errMsg instead.
        /// </summary>
        public string errInfo { get; set; }

        /// <summary>
        /// errCode 为 "00" 时视为成功
        /// </summary>
        public bool IsResultSuccess => PaymentDefines.ERR_CODE_SUCCESS.Equals(errCode);

        /// <summary>
        /// Raw request text copied from the gateway response by the channel; JsonIgnore keeps it
        /// out when this output is itself serialized.
        /// </summary>
        [JsonIgnore]
        public string RequestJson { get; set; }

        /// <summary>
        /// Raw response text, filled the same way and likewise left out of JSON.
        /// </summary>
        [JsonIgnore]
        public string ResponseJson { get; set; }
    }

    #region 支付

    /// <summary>
    /// Input for a scan pay where the buyer presents a payment code; the channel converts
    /// transactionAmount from fen to yuan before sending.
    /// </summary>
    public class SubmitPayInputDto
    {
        /// <summary>
        /// Sent as the gateway shop id, while terminalCode is sent as the device.
        /// </summary>
        public string merchantCode { get; set; }

        public string terminalCode { get; set; }

        /// <summary>
        /// 交易金额（单位：分）
        /// </summary>
        public int transactionAmount { get; set; }

        /// <summary>
        /// Sent as the order id of the payment; QueryPayAsync and RefundPayAsync find the same
        /// order through their own merchantOrderId.
        /// </summary>
        public string merchantOrderId { get; set; }

        /// <summary>
        /// 付款码
        /// </summary>
        public string payCode { get; set; }

        public string orderDesc { get; set; }
    }

    /// <summary>
    /// Scan pay result: errCode is 00 on success, PG while pending, FAIL on a failed payment, or
    /// the gateway's code otherwise.
    /// </summary>
    public class SubmitPayOutputDto : BaseResultOutputDto
    {
        public string orderId { get; set; }

        public string thirdPartyName { get; set; }

        public string thirdPartyOrderId { get; set; }

        public string thirdPartyBuyerId { get; set; }

        /// <summary>
        /// transactionAmount echoes the requested fen, while actualTransactionAmount is the
        /// gateway's paid amount converted back to fen, so the two can differ.
        /// </summary>
        public int transactionAmount { get; set; }

        public int actualTransactionAmount { get; set; }

        public string transactionTime { get; set; }
    }

    #endregion 支付

    #region 交易查询

    /// <summary>
    /// CopotePayChannel.QueryPayAsync sends only merchantCode and merchantOrderId from this input.
    /// </summary>
    public class QueryPayInputDto
    {
        public string merchantCode { get; set; }
        public string terminalCode { get; set; }
        public string merchantOrderId { get; set; }
        public string originalOrderId { get; set; }
        public string oriTransDate { get; set; }
    }

    /// <summary>
    /// Query result: errCode 00 with TRADE_SUCCESS for a paid order, ER with queryFlag Y while
    /// paying, otherwise the gateway code with queryResCode 5.
    /// </summary>
    public class QueryPayOutputDto : BaseResultOutputDto
    {
        public string queryFlag { get; set; }
        public string originalTransactionTime { get; set; }
        public string originalPayCode { get; set; }
        public string orderStatus { get; set; }
        public int refundedAmount { get; set; }
        public int refundAmonunt { get; set; }
        /// <summary>
        /// Amounts are in fen; originalTransactionAmount comes from the gateway's payable amount
        /// and actualTransactionAmount from its paid amount.
        /// </summary>
        public int actualTransactionAmount { get; set; }
        public int amount { get; set; }
        public string queryResCode { get; set; }

        /// <summary>
        /// Falls back to the requested merchantOrderId when the gateway reply carries no order id.
        /// </summary>
        public string merchantOrderId { get; set; }

        public string orderId { get; set; }
        public int originalTransactionAmount { get; set; }
        public string thirdPartyDiscountInstruction { get; set; }
        public string thirdPartyDiscountInstrution { get; set; }
        public string thirdPartyName { get; set; }
        public string thirdPartyBuyerId { get; set; }
        public string thirdPartyOrderId { get; set; }
        public string thirdPartyPayInformation { get; set; }
    }

    #endregion 交易查询

    #region 远程支付

    /// <summary>
    /// 微信小程序统一下单入参
    /// </summary>
    public class WxMiniProgramPayUnifiedOrderAsyncInputDto
    {
        /// <summary>
        /// Echoed back into the output unchanged; the channel does not send it to the gateway.
        /// </summary>
        public string msgId { get; set; }

        public string merOrderId { get; set; }

        /// <summary>
        /// mid becomes the shop id and tid the device of the mini program order.
        /// </summary>
        public string mid { get; set; }

        public string tid { get; set; }

        /// <summary>
        /// 固定为 "YUEDANDEFAULT"
        /// </summary>
        public string instMid => PaymentDefines.REMOTE_PAY_INSTMID_MP;

        /// <summary>
        /// 交易总金额（单位：分）
        /// </summary>
        public int totalAmount { get; set; }

        public string orderDesc { get; set; }

        /// <summary>
        /// subAppId and subOpenId are sent as the app id and openid of the buyer's mini program
        /// session.
        /// </summary>
        public string subAppId { get; set; }

        public string subOpenId { get; set; }

        public string notifyUrl { get; set; }

        /// <summary>
        /// Default is evaluated per instance at construction from local DateTime.Now in yyyy-MM-dd
        /// HH:mm:ss form, so an object built well before sending carries its creation time;
        /// assigning the property overrides it.
        /// </summary>
        public string requestTimestamp { get; set; } = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
    }

    /// <summary>
    /// 微信小程序统一下单出参
    /// </summary>
    public class WxMiniProgramPayUnifiedOrderAsyncOutputDto : BaseResultOutputDto
    {
        public string errMsg { get; set; }

        public string msgId { get; set; }

        public string merOrderId { get; set; }

        /// <summary>
        /// WAIT_BUYER_PAY when the order was created, otherwise the gateway result code.
        /// </summary>
        public string status { get; set; }

        public string targetSys { get; set; }

        public int totalAmount { get; set; }

        /// <summary>
        /// Left null unless the order was created; it holds the values the mini program needs to
        /// start payment.
        /// </summary>
        public WxMiniPayRequestDto miniPayRequest { get; set; }
    }

    /// <summary>
    /// 小程序调起支付参数
    /// </summary>
    public class WxMiniPayRequestDto
    {
        public string appId { get; set; }

        public string timeStamp { get; set; }

        public string nonceStr { get; set; }

        public string package { get; set; }

        public string signType { get; set; }

        public string paySign { get; set; }
    }

    /// <summary>
    /// 微信公众号支付下单入参
    /// </summary>
    public class SubmitWxPublicAccountPayInputDto
    {
        public string msgId { get; set; }

        public string merOrderId { get; set; }

        public string mid { get; set; }

        public string tid { get; set; }

        /// <summary>
        /// 固定为 "YUEDANDEFAULT"
        /// </summary>
        public string instMid => PaymentDefines.REMOTE_PAY_INSTMID_MP;

        /// <summary>
        /// 交易总金额（单位：分）
        /// </summary>
        public int totalAmount { get; set; }

        public string orderDesc { get; set; }

        public string notifyUrl { get; set; }

        public string returnUrl { get; set; }

        public string requestTimestamp { get; set; } = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
    }

    /// <summary>
    /// 微信公众号支付下单出参
    /// </summary>
    public class SubmitWxPublicAccountPayOutputDto : BaseResultOutputDto
    {
        public string errMsg { get; set; }

        public string msgId { get; set; }

        public string merOrderId { get; set; }

        public string mid { get; set; }

        public string tid { get; set; }

        public string status { get; set; }

        public string targetSys { get; set; }

        public int totalAmount { get; set; }

        /// <summary>
        /// 支付跳转地址
        /// </summary>
        public string url { get; set; }
    }

    /// <summary>
    /// 远程支付-查询支付状态入参
    /// </summary>
    public class QueryRemotePayStatusInputDto
    {
        public string msgId { get; set; }

        public string merOrderId { get; set; }

        public string mid { get; set; }

        public string tid { get; set; }

        /// <summary>
        /// 固定为 "YUEDANDEFAULT"
        /// </summary>
        public string instMid => PaymentDefines.REMOTE_PAY_INSTMID_MP;

        public string requestTimestamp { get; set; } = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
    }

    /// <summary>
    /// 远程支付-查询支付状态出参
    /// </summary>
    public class QueryRemotePayStatusOutputDto : BaseResultOutputDto
    {
        public string errMsg { get; set; }

        public string msgId { get; set; }

        /// <summary>
        /// Set by QueryRemotePayStatusAsync to TRADE_SUCCESS for a paid order, PAYING while pending
        /// and FAIL otherwise.
        /// </summary>
        public string status { get; set; }

        /// <summary>
        /// 实付金额（单位：分）
        /// </summary>
        public int totalAmount { get; set; }

        /// <summary>
        /// Gateway trade number, filled whatever the status.
        /// </summary>
        public string targetOrderId { get; set; }

        /// <summary>
        /// buyerId and buyerUsername both carry the gateway openid and are filled only for a paid
        /// order.
        /// </summary>
        public string buyerId { get; set; }

        public string buyerUsername { get; set; }
    }

    /// <summary>
    /// 远程支付-退款入参
    /// </summary>
    public class RefundRemotePayInputDto
    {
        public string msgId { get; set; }

        public string merOrderId { get; set; }

        public string mid { get; set; }

        public string tid { get; set; }

        /// <summary>
        /// 固定为 "YUEDANDEFAULT"
        /// </summary>
        public string instMid => PaymentDefines.REMOTE_PAY_INSTMID_MP;

        /// <summary>
        /// The caller's refund id, sent together with merOrderId to identify the refund at the
        /// gateway.
        /// </summary>
        public string refundOrderId { get; set; }

        /// <summary>
        /// 退款金额（单位：分）
        /// </summary>
        public int refundAmount { get; set; }

        public string requestTimestamp { get; set; } = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
    }

    /// <summary>
    /// 远程支付-退款出参
    /// </summary>
    public class RefundRemotePayOutputDto : BaseResultOutputDto
    {
        public string errMsg { get; set; }

        public string msgId { get; set; }

        /// <summary>
        /// status and refundStatus stay null when the call failed without a refunding status;
        /// errCode ER marks that case.
        /// </summary>
        public string status { get; set; }

        public string refundStatus { get; set; }

        public string refundOrderId { get; set; }

        /// <summary>
        /// Gateway-side refund id; refundOrderId prefers this value and falls back to the refund id
        /// the gateway echoes.
        /// </summary>
        public string platformRefundOrderId { get; set; }

        public int refundAmount { get; set; }

        /// <summary>
        /// Set to the refund amount, not the original order total.
        /// </summary>
        public int totalAmount { get; set; }
    }

    /// <summary>
    /// 远程支付-查询退款入参
    /// </summary>
    public class QueryRefundRemotePayInputDto
    {
        public string msgId { get; set; }

        public string merOrderId { get; set; }

        public string mid { get; set; }

        public string tid { get; set; }

        /// <summary>
        /// 固定为 "YUEDANDEFAULT"
        /// </summary>
        public string instMid => PaymentDefines.REMOTE_PAY_INSTMID_MP;

        /// <summary>
        /// Used for the lookup only when platformRefundOrderId is empty; otherwise it is sent as
        /// null.
        /// </summary>
        public string refundOrderId { get; set; }

        /// <summary>
        /// Excluded from JSON; when set, the refund query looks up by this id instead of
        /// refundOrderId.
        /// </summary>
        [JsonIgnore]
        public string platformRefundOrderId { get; set; }

        public string requestTimestamp { get; set; } = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
    }

    /// <summary>
    /// 远程支付-查询退款出参
    /// </summary>
    public class QueryRefundRemotePayOutputDto : BaseResultOutputDto
    {
        public string errMsg { get; set; }

        public string msgId { get; set; }

        public string merOrderId { get; set; }

        public string status { get; set; }

        public string refundStatus { get; set; }

        public string refundOrderId { get; set; }

        public string platformRefundOrderId { get; set; }

        public string refundTargetOrderId { get; set; }

        /// <summary>
        /// sendBackAmount and totalAmount both hold the refunded money in fen.
        /// </summary>
        public int sendBackAmount { get; set; }

        public int totalAmount { get; set; }

        /// <summary>
        /// Refund end time, or the start time when the end is not yet known.
        /// </summary>
        public string payTime { get; set; }
    }

    #endregion 远程支付

    #region 银联对账对外接口

    /// <summary>
    /// All fields, pagination included, are strings; CopotePayChannel does not send this request
    /// and returns an empty result.
    /// </summary>
    public class QueryRealTimeReportInputDto
    {
        public string groupCode { get; set; }

        public string mchntNo { get; set; }

        public string queryType { get; set; }

        public string appId { get; set; }

        public string transBeginTime { get; set; }

        public string transEndTime { get; set; }

        public string termNo { get; set; }

        public string mchntOrderId { get; set; }

        public string refNo { get; set; }

        public string pageIdx { get; set; }

        public string pageSize { get; set; }
        public string belongBranch { get; set; }
    }

    public class QueryRealTimeReportOutputDto : BaseResultOutputDto
    {
        /// <summary>
        /// Hides the base property instead of overriding it, so through a BaseResultOutputDto
        /// reference success is still judged by errCode; here it is judged by respCode alone.
        /// </summary>
        public bool IsResultSuccess => respCode == "06000000";

        public string respCode { get; set; }

        public string respDesc { get; set; }

        /// <summary>
        /// total and finalPage are strings, so paging logic has to parse them.
        /// </summary>
        public string total { get; set; }

        public string finalPage { get; set; }

        public List<QueryRealTimeReportPageItemDto> queryResult { get; set; }
    }

    public class QueryRealTimeReportPageItemDto
    {
        public string dicAmt { get; set; }
        public string refNo { get; set; }
        public string transTm { get; set; }
        public string transType { get; set; }
        /// <summary>
        /// Amount as reported, always read as a magnitude; realTransAmt applies the sign.
        /// </summary>
        public decimal transAmt { get; set; }
        /// <summary>
        /// Signed amount: kept as is when dealType is 00 and negated for any other value, null
        /// included, so 50.00 with dealType 01 yields -50.00.
        /// </summary>
        public decimal realTransAmt { get => dealType == "00" ? transAmt : -transAmt; }
        public string termNo { get; set; }
        public string dealType { get; set; }
        public string transDt { get; set; }
        public string mappNo { get; set; }
        public string transStatus { get; set; }
        public string merOrderId { get; set; }
    }

    #endregion 银联对账对外接口

    #region 退款

    /// <summary>
    /// Refund of a scan-pay order; transactionAmount is the refund in fen, converted to yuan for
    /// the gateway.
    /// </summary>
    public class RefundPayInputDto
    {
        public string merchantCode { get; set; }

        public string terminalCode { get; set; }

        /// <summary>
        /// Becomes the gateway refund order id; QueryRefundPayAsync looks the refund up by the same
        /// id when no platform id is given.
        /// </summary>
        public string refundRequestId { get; set; }

        /// <summary>
        /// Kept out of the JSON body by JsonIgnore.
        /// </summary>
        [JsonIgnore]
        public string platformRefundOrderId { get; set; }

        public string merchantOrderId { get; set; }

        public string originalOrderId { get; set; }

        public string oriTransDate { get; set; }

        public string payTransDate { get; set; }

        /// <summary>
        /// 退款金额（单位：分）
        /// </summary>
        public int transactionAmount { get; set; }
    }

    /// <summary>
    /// orderId prefers the gateway's platform refund id over the refund id it echoes.
    /// </summary>
    public class RefundPayOutputDto : BaseResultOutputDto
    {
        public string orderId { get; set; }

        public string platformRefundOrderId { get; set; }

        public int transactionAmount { get; set; }

        public string thirdPartyName { get; set; }
    }

    public class QueryRefundPayInputDto
    {
        public string merchantCode { get; set; }

        public string terminalCode { get; set; }

        public string refundRequestId { get; set; }

        /// <summary>
        /// Excluded from JSON; when non-empty it replaces refundRequestId as the lookup key.
        /// </summary>
        [JsonIgnore]
        public string platformRefundOrderId { get; set; }

        public string merchantOrderId { get; set; }

        public string originalOrderId { get; set; }

        public string oriTransDate { get; set; }

        public string payTransDate { get; set; }
    }

    /// <summary>
    /// Refund query result: refundStatus is REFUNDING, SUCCESS or FAIL, and queryResCode is 00 for
    /// the first two and left null on failure.
    /// </summary>
    public class QueryRefundPayOutputDto : BaseResultOutputDto
    {
        public string queryResCode { get; set; }

        public string queryResInfo { get; set; }

        public string refundStatus { get; set; }

        public string status { get; set; }

        public string platformRefundOrderId { get; set; }

        public string thirdPartyOrderId { get; set; }

        /// <summary>
        /// Refunded money converted from yuan to fen.
        /// </summary>
        public int transactionAmount { get; set; }

        public string transactionTime { get; set; }

        public string transactionDate { get; set; }

        public string settlementDate { get; set; }

        public string retrievalRefNum { get; set; }

        public int totalRefundPromotionAmt { get; set; }

        public string orderPromotionStatus { get; set; }

        public string bankCardNo { get; set; }

        public string thirdPartyName { get; set; }

        public string payCode { get; set; }

        public string dealDate { get; set; }

        public string dealTime { get; set; }

        public string originalAmount { get; set; }

        public string dealType { get; set; }

        public string dealSystemTraceNum { get; set; }

        public string dealRetrievalRefNum { get; set; }

        public string batchNo { get; set; }

        public string originalTransactionDate { get; set; }

        public string origialRetrievalRefNum { get; set; }

        public string originalSettlementDate { get; set; }

        public string refundInvoiceAmount { get; set; }

        public string refundPromotionList { get; set; }

        public string convMchntNo { get; set; }

        public string convTermNo { get; set; }

        public string chnlType { get; set; }

        public string acqInstCode { get; set; }

        public string issInstCode { get; set; }
    }

    #endregion 退款

    #region 对账

    /// <summary>
    /// Statement query; CopotePayChannel returns an empty output without calling the gateway.
    /// </summary>
    public class QueryStatementsReportInputDto
    {
        public string merchantCode { get; set; }

        public string terminalCode { get; set; }

        public string statementsDate { get; set; }

        /// <summary>
        /// 参照银商平台 支付渠道编码
        /// </summary>
        public string payProductCode { get; set; }

        /// <summary>
        /// 参照银商平台 订单类型: （01、刷卡支付 02、外卡支付 03、支付宝支付 05、微信支付。）
        /// </summary>
        public string tradeType { get; set; }

        /// <summary>
        /// 参照银商平台 0000 全部  0001 消费  0002 / 消费冲正  0004 退款  0005 / 退款冲正  0006 撤销  0008 / 撤销冲正
        /// </summary>
        public string tranType { get; set; }

        public string nextPageNum { get; set; }
    }

    public class QueryStatementsReportOutputDto : BaseResultOutputDto
    {
        public string nextPageNum { get; set; }

        /// <summary>
        /// Statement rows arrive as one string and are not parsed here.
        /// </summary>
        public string statementList { get; set; }
    }

    #endregion 对账

    #region 微信直付通订单类
    /// <summary>
    /// 微信直付小程序入参
    /// </summary>
    public class UploadWxPayShoppingReceiptsInputDto
    {
        /// <summary>
        /// CopotePayChannel returns an empty output for this receipt upload without sending
        /// anything.
        /// </summary>
        public string shoppingReceipts { get; set; }
        public string directPayId { get; set; }
        public string msgId { get; set; }
        public string orderNo { get; set; }
    }


    /// <summary>
    /// 微信直付小程序出参
    /// </summary>
    public class UploadWxPayShoppingReceiptsOutputDto : BaseResultOutputDto
    {

    }

    #endregion

    #region 支付宝直付通订单类
    /// <summary>
    /// 支付宝直付小程序入参
    /// </summary>
    public class UploadAlipayShoppingReceiptsInputDto
    {
        /// <summary>
        /// Same shape as the WeChat receipt input and handled the same way by CopotePayChannel.
        /// </summary>
        public string shoppingReceipts { get; set; }
        public string directPayId { get; set; }
        public string msgId { get; set; }
        public string orderNo { get; set; }
    }

    /// <summary>
    /// 支付宝直付小程序出参
    /// </summary>
    public class UploadAliPayShoppingReceiptsOutputDto : BaseResultOutputDto
    {

    }
    #endregion
}
