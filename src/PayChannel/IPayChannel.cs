/*
 * Declares what one payment channel offers: credentials through InitApp, then POS barcode pay,
 * query and refund, real-time and statement reports, WeChat mini-program ordering, H5 pay link
 * building, remote-pay refunds and queries, and receipt uploads. Each call takes one input DTO and
 * returns one output DTO, except the H5 builders, which return the link as a string.
 */
using ELROLIN.Payment.Models;
using System.Threading.Tasks;

namespace ELROLIN.Payment.PayChannel
{
    /// <summary>
    /// 支付渠道
    /// </summary>
    public interface IPayChannel
    {
        /// <summary>
        /// The example sets the channel's host and calls this before any pay call.
        /// </summary>
        void InitApp(string appId, string appKey);

        Task<SubmitPayOutputDto> SubmitPayAsync(SubmitPayInputDto inputDto);

        Task<QueryPayOutputDto> QueryPayAsync(QueryPayInputDto inputDto);

        Task<RefundPayOutputDto> RefundPayAsync(RefundPayInputDto inputDto);

        Task<QueryRefundPayOutputDto> QueryRefundPayAsync(QueryRefundPayInputDto inputDto);

        Task<QueryRealTimeReportOutputDto> QueryRealTimeReportAsync(QueryRealTimeReportInputDto inputDto);

        Task<QueryStatementsReportOutputDto> QueryStatementsReportAsync(QueryStatementsReportInputDto inputDto);

        Task<WxMiniProgramPayUnifiedOrderAsyncOutputDto> WxMiniProgramPayUnifiedOrderAsync(WxMiniProgramPayUnifiedOrderAsyncInputDto inputDto);

        Task<string> BuildWxMiniProgramPayH5UrlAsync(BuildH5PayUrlInputDto inputDto);

        Task<string> BuildAlipayPayH5UrlAsync(BuildH5PayUrlInputDto inputDto);

        Task<string> BuildUnionPayH5UrlAsync(BuildH5PayUrlInputDto inputDto);

        Task<SubmitWxPublicAccountPayOutputDto> SubmitWxPublicAccountPayAsync(SubmitWxPublicAccountPayInputDto inputDto);

        Task<RefundRemotePayOutputDto> RefundRemotePayAsync(RefundRemotePayInputDto inputDto);

        Task<QueryRemotePayStatusOutputDto> QueryRemotePayStatusAsync(QueryRemotePayStatusInputDto inputDto);

        Task<QueryRefundRemotePayOutputDto> QueryRefundRemotePayAsync(QueryRefundRemotePayInputDto inputDto);

        Task<UploadWxPayShoppingReceiptsOutputDto> UploadWxPayShoppingReceiptsAsync(UploadWxPayShoppingReceiptsInputDto inputDto);

        Task<UploadAliPayShoppingReceiptsOutputDto> UploadAlpayShoppingReceiptsAsync(UploadAlipayShoppingReceiptsInputDto inputDto);
    }
}
