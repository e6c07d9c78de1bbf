/*
 * Adapts the platform payment interface to one gateway through a PaymentClient, converting amounts
 * from fen to yuan on the way out and from yuan back to fen on the way in. InitApp must run first:
 * it builds the client from Host and the app credentials, and each gateway call goes through that
 * client. Each gateway-backed method sends one request, picks errCode and status strings from the
 * reply's IsSuccess flag and its order or refund status, copies ids and amounts, then attaches the
 * raw request and response text. The public account order and the H5 cashier links share one
 * buy_pay helper, while the report and receipt operations return empty outputs without a call.
 */
using ELROLIN.Payment.Models;
using ELROLIN.Payment.PaymentSdk.Client;
using ELROLIN.Payment.PaymentSdk.Crypto;
using ELROLIN.Payment.PaymentSdk.Enums;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace ELROLIN.Payment.PayChannel
{
    /// <summary>
    /// Copote 支付渠道实现
    /// </summary>
    public class CopotePayChannel : IPayChannel
    {
        // 支付网关地址
        private const string HOST = "https://api.gdwxyf.com";

        // 支付状态常量
        private const string COPOTE_PAY_STATUS_PAYING = "paying";
        /// <summary>
        /// Pay status strings from the scan pay reply, compared without regard to case.
        /// </summary>
        private const string COPOTE_PAY_STATUS_FAIL = "fail";
        private const string COPOTE_PAY_STATUS_SUCCESS = "success";

        // 微信内部系统标识
        private const string TARGET_SYS_WXPAY = "WXPay";

        // 静态 HttpClient 实例
        private static readonly HttpClient _httpClient = new HttpClient
        {
            Timeout = TimeSpan.FromSeconds(30)
        };

        // 动态创建的支付客户端
        private PaymentClient _client;

        /// <summary>
        /// 支付网关地址，默认为 HOST；须在 InitApp 之前设置
        /// </summary>
        public string Host { get; set; } = HOST;

        /// <summary>
        /// 初始化支付应用
        /// </summary>
        public void InitApp(string appId, string appKey)
        {
            // Every instance reuses the one static HttpClient and its 30 second timeout; only
            // these options and the signer belong to the client built here.
            var options = new PaymentOptions
            {
                BaseUrl = Host,
                ProgramId = appId,
                AppKey = appKey
            };
            // Replaces any earlier client, so calling InitApp again switches credentials for later
            // calls on this instance; until the first call _client is null and every gateway
            // method throws.
            _client = new PaymentClient(_httpClient, options, new SignatureService());
        }

        #region 辅助方法

        /// <summary>
        /// Exact decimal division for any int: 1234 fen gives 12.34 yuan.
        /// </summary>
        private static decimal FenToYuan(int fen) => fen / 100m;

        /// <summary>
        /// Rounds half away from zero before the cast: 12.345 yuan gives 1234.5, rounded to 1235
        /// fen; a value outside int range makes the cast throw OverflowException.
        /// </summary>
        private static int YuanToFen(decimal yuan) => (int)Math.Round(yuan * 100m, MidpointRounding.AwayFromZero);

        /// <summary>
        /// Display name of the wallet that paid; any other order type, or null, gives null.
        /// </summary>
        private static string ThirdPartyName(PaymentSdk.Enums.OrderType? orderType)
        {
            return orderType switch
            {
                PaymentSdk.Enums.OrderType.Weixin => "微信钱包",
                PaymentSdk.Enums.OrderType.Alipay => "支付宝钱包",
                PaymentSdk.Enums.OrderType.Unionpay => "银联二维码",
                _ => null
            };
        }

        /// <summary>
        /// Any status beyond the four named ones maps to FAIL, the same as PayFailed.
        /// </summary>
        private static string MapOrderStatus(PaymentSdk.Enums.OrderStatus status)
        {
            return status switch
            {
                PaymentSdk.Enums.OrderStatus.Success => PaymentDefines.ORDER_STATUS_SUCCESS,
                PaymentSdk.Enums.OrderStatus.Paying => PaymentDefines.STATUS_WAIT_BUYER_PAY,
                PaymentSdk.Enums.OrderStatus.Cancelled => PaymentDefines.ORDER_STATUS_CLOSED,
                PaymentSdk.Enums.OrderStatus.PayFailed => PaymentDefines.ORDER_STATUS_FAIL,
                _ => PaymentDefines.ORDER_STATUS_FAIL
            };
        }

        /// <summary>
        /// Works through the IHttpRawText interface, so any output deriving from
        /// BaseResultOutputDto can take the raw texts.
        /// </summary>
        private static void ApplyRawText(IHttpRawText output, PaymentSdk.Models.PaymentResponse resp)
        {
            output.RequestJson = resp.RequestJson;
            output.ResponseJson = resp.ResponseJson;
        }

        #endregion

        #region 扫码付

        public async Task<Models.SubmitPayOutputDto> SubmitPayAsync(Models.SubmitPayInputDto inputDto)
        {
            // The payment code goes out as the auth code with pay type Pos; exceptions from the
            // client are not caught and reach the caller.
            var resp = await _client.MicroPayAsync(new PaymentSdk.Models.Requests.MicroPayRequest
            {
                ShopId = inputDto.merchantCode,
                Money = FenToYuan(inputDto.transactionAmount),
                OrderId = inputDto.merchantOrderId,
                AuthCode = inputDto.payCode,
                GoodsMsg = inputDto.orderDesc,
                Device = inputDto.terminalCode,
                PayType = PaymentSdk.Enums.PayType.Pos
            });

            var outputDto = new Models.SubmitPayOutputDto();

            // Checks run in order; a null or unrecognised PayStatus, or success without IsSuccess,
            // falls through to the gateway result code.
            if (COPOTE_PAY_STATUS_PAYING.Equals(resp.PayStatus, StringComparison.OrdinalIgnoreCase))
            {
                outputDto.errCode = PaymentDefines.ERR_CODE_PROCESSING;
            }
            else if (COPOTE_PAY_STATUS_FAIL.Equals(resp.PayStatus, StringComparison.OrdinalIgnoreCase))
            {
                // The text FAIL goes into errCode, so the caller sees a declined payment instead
                // of a gateway code.
                outputDto.errCode = PaymentDefines.STATUS_FAIL;
                outputDto.errInfo = resp.ErrorMsg;
            }
            else if (COPOTE_PAY_STATUS_SUCCESS.Equals(resp.PayStatus, StringComparison.OrdinalIgnoreCase) && resp.IsSuccess)
            {
                outputDto.errCode = PaymentDefines.ERR_CODE_SUCCESS;
            }
            else
            {
                outputDto.errCode = resp.ResultCode;
                outputDto.errInfo = resp.ErrorMsg;
            }

            outputDto.orderId = resp.OutTradeNo;
            outputDto.thirdPartyName = ThirdPartyName(resp.OrderType);
            // The channel trade number is preferred, with the transaction id as fallback.
            outputDto.thirdPartyOrderId = resp.ChannelTradeNo ?? resp.TransactionId;
            outputDto.thirdPartyBuyerId = resp.SubOpenid;
            // Echoes the requested fen, while the actual amount comes from the gateway's paid
            // figure, so 12.30 yuan paid gives 1230.
            outputDto.transactionAmount = inputDto.transactionAmount;
            outputDto.actualTransactionAmount = YuanToFen(resp.PaidOut);
            outputDto.transactionTime = resp.TimeEnd;

            ApplyRawText(outputDto, resp);

            return outputDto;
        }

        #endregion

        #region 交易查询

        public async Task<Models.QueryPayOutputDto> QueryPayAsync(Models.QueryPayInputDto inputDto)
        {
            // Only the shop id and merchant order id are sent; the other query inputs are not
            // used.
            var resp = await _client.QueryAsync(new PaymentSdk.Models.Requests.QueryRequest
            {
                ShopId = inputDto.merchantCode,
                OrderId = inputDto.merchantOrderId
            });

            var outputDto = new Models.QueryPayOutputDto();

            // The paying case is checked regardless of IsSuccess, so a pending order reports ER
            // with queryFlag Y instead of a gateway error code.
            if (resp.IsSuccess && resp.OrderStatus == PaymentSdk.Enums.OrderStatus.Success)
            {
                outputDto.errCode = PaymentDefines.ERR_CODE_SUCCESS;
                outputDto.orderStatus = PaymentDefines.ORDER_STATUS_SUCCESS;
            }
            else if (resp.OrderStatus == PaymentSdk.Enums.OrderStatus.Paying)
            {
                outputDto.errCode = PaymentDefines.ERR_CODE_QUERY_UNKNOWN;
                outputDto.queryFlag = PaymentDefines.QUERY_FLAG_UNKNOWN;
                outputDto.orderStatus = PaymentDefines.STATUS_WAIT_BUYER_PAY;
            }
            else
            {
                outputDto.errCode = resp.ResultCode;
                outputDto.errInfo = resp.ErrorMsg;
                outputDto.queryResCode = PaymentDefines.QUERY_RES_CODE_FAIL;
                // After a failed call orderStatus stays null; after a successful one
                // MapOrderStatus only sees statuses other than Success and Paying, so cancelled
                // becomes TRADE_CLOSED and the rest FAIL.
                if (resp.IsSuccess)
                {
                    outputDto.orderStatus = MapOrderStatus(resp.OrderStatus);
                }
            }

            // Falls back to the requested id when the reply has none.
            outputDto.merchantOrderId = resp.OrderId ?? inputDto.merchantOrderId;
            outputDto.orderId = resp.OutTradeNo;
            outputDto.thirdPartyName = ThirdPartyName(resp.OrderType);
            outputDto.thirdPartyOrderId = resp.ChannelTradeNo ?? resp.TransactionId;
            outputDto.thirdPartyBuyerId = resp.Openid;
            // Payable and paid amounts are copied on every path, converted from yuan to fen.
            outputDto.originalTransactionAmount = YuanToFen(resp.PayBle);
            outputDto.actualTransactionAmount = YuanToFen(resp.PaidOut);

            ApplyRawText(outputDto, resp);

            return outputDto;
        }

        #endregion

        #region 退款

        public async Task<Models.RefundPayOutputDto> RefundPayAsync(Models.RefundPayInputDto inputDto)
        {
            // refundRequestId is the refund id and merchantOrderId the original order; the amount
            // is converted from fen to yuan.
            var resp = await _client.RefundAsync(new PaymentSdk.Models.Requests.RefundRequest
            {
                ShopId = inputDto.merchantCode,
                RefundOrderId = inputDto.refundRequestId,
                ShopOrderId = inputDto.merchantOrderId,
                Money = FenToYuan(inputDto.transactionAmount)
            });

            var outputDto = new Models.RefundPayOutputDto();

            // Refunding is tested before IsSuccess, so a pending refund reports PG even when the
            // call flag is false.
            if (resp.RefundStatus == PaymentSdk.Enums.RefundStatus.Refunding)
            {
                outputDto.errCode = PaymentDefines.ERR_CODE_PROCESSING;
            }
            else if (resp.IsSuccess && resp.RefundStatus == PaymentSdk.Enums.RefundStatus.Success)
            {
                outputDto.errCode = PaymentDefines.ERR_CODE_SUCCESS;
            }
            else
            {
                // A call that went through but whose refund did not succeed is reported as FAIL.
                outputDto.errCode = resp.IsSuccess ? PaymentDefines.STATUS_FAIL : resp.ResultCode;
                outputDto.errInfo = resp.ErrorMsg;
            }

            // Prefers the gateway's own refund id and falls back to the refund id the reply
            // echoes.
            outputDto.orderId = resp.PlatRefundOrderId ?? resp.RefundOrderId;
            outputDto.platformRefundOrderId = resp.PlatRefundOrderId;
            // Echoes the requested amount, not a figure from the gateway.
            outputDto.transactionAmount = inputDto.transactionAmount;
            outputDto.thirdPartyName = ThirdPartyName(resp.OrderType);

            ApplyRawText(outputDto, resp);

            return outputDto;
        }

        #endregion

        #region 退款状态查询

        public async Task<Models.QueryRefundPayOutputDto> QueryRefundPayAsync(Models.QueryRefundPayInputDto inputDto)
        {
            // Exactly one id is sent: a non-empty platform refund id wins and refundRequestId is
            // sent as null; otherwise only refundRequestId is sent.
            bool hasPlatformId = !string.IsNullOrEmpty(inputDto.platformRefundOrderId);
            var resp = await _client.QueryRefundOrderAsync(new PaymentSdk.Models.Requests.QueryRefundOrderRequest
            {
                ShopId = inputDto.merchantCode,
                RefundOrderId = hasPlatformId ? null : inputDto.refundRequestId,
                PlatRefundOrderId = hasPlatformId ? inputDto.platformRefundOrderId : null
            });

            var outputDto = new Models.QueryRefundPayOutputDto();

            // Refunding is tested first here as well, so a pending refund reports PG with
            // queryResCode 00 whatever IsSuccess says.
            if (resp.RefundStatus == PaymentSdk.Enums.RefundStatus.Refunding)
            {
                outputDto.errCode = PaymentDefines.ERR_CODE_PROCESSING;
                outputDto.refundStatus = PaymentDefines.STATUS_REFUNDING;
                outputDto.queryResCode = PaymentDefines.QUERY_RES_CODE_SUCCESS;
            }
            else if (resp.IsSuccess && resp.RefundStatus == PaymentSdk.Enums.RefundStatus.Success)
            {
                outputDto.errCode = PaymentDefines.ERR_CODE_SUCCESS;
                outputDto.refundStatus = PaymentDefines.STATUS_SUCCESS;
                outputDto.status = PaymentDefines.ORDER_STATUS_SUCCESS;
                outputDto.queryResCode = PaymentDefines.QUERY_RES_CODE_SUCCESS;
            }
            else
            {
                // Unlike RefundPayAsync, a successful call with a non-success status still passes
                // the gateway code through, and queryResCode stays null.
                outputDto.errCode = resp.ResultCode;
                outputDto.errInfo = resp.ErrorMsg;
                outputDto.refundStatus = PaymentDefines.STATUS_FAIL;
                outputDto.status = PaymentDefines.STATUS_FAIL;
            }

            outputDto.platformRefundOrderId = resp.PlatRefundOrderId;
            outputDto.thirdPartyOrderId = resp.OutRefundId;
            outputDto.transactionAmount = YuanToFen(resp.RefundMoney);
            // Uses the refund end time when present, otherwise the start time.
            outputDto.transactionTime = resp.RefundEndTime ?? resp.RefundStartTime;

            ApplyRawText(outputDto, resp);

            return outputDto;
        }

        #endregion

        #region 小程序支付

        public async Task<WxMiniProgramPayUnifiedOrderAsyncOutputDto> WxMiniProgramPayUnifiedOrderAsync(WxMiniProgramPayUnifiedOrderAsyncInputDto inputDto)
        {
            // This order type is fixed to WeChat; subAppId and subOpenId become the app id and
            // openid, and the amount is converted to yuan.
            var resp = await _client.MiniAppPayAsync(new PaymentSdk.Models.Requests.MiniAppPayRequest
            {
                ShopId = inputDto.mid,
                Money = FenToYuan(inputDto.totalAmount),
                OrderId = inputDto.merOrderId,
                OrderType = PaymentSdk.Enums.OrderType.Weixin,
                Device = inputDto.tid,
                Appid = inputDto.subAppId,
                Openid = inputDto.subOpenId,
                GoodsMsg = inputDto.orderDesc,
                NotifyUrl = inputDto.notifyUrl
            });

            // On success errCode is SUCCESS and status WAIT_BUYER_PAY; on failure both carry the
            // gateway result code.
            var outputDto = new Models.WxMiniProgramPayUnifiedOrderAsyncOutputDto
            {
                errCode = resp.IsSuccess ? PaymentDefines.STATUS_SUCCESS : resp.ResultCode,
                errMsg = resp.ErrorMsg,
                merOrderId = inputDto.merOrderId,
                msgId = inputDto.msgId,
                status = resp.IsSuccess ? PaymentDefines.STATUS_WAIT_BUYER_PAY : resp.ResultCode,
                targetSys = TARGET_SYS_WXPAY,
                totalAmount = inputDto.totalAmount
            };

            // Payment parameters are copied only for a created order, so miniPayRequest stays null
            // on failure.
            if (resp.IsSuccess)
            {
                outputDto.miniPayRequest = new WxMiniPayRequestDto
                {
                    appId = resp.Appid,
                    timeStamp = null,
                    nonceStr = resp.NonceStr,
                    package = resp.Package,
                    signType = resp.SignType,
                    paySign = resp.PaySign
                };
            }

            ApplyRawText(outputDto, resp);

            return outputDto;
        }

        #endregion

        #region 公众号支付（JSAPI）

        /// <summary>
        /// 公众号支付下单（通过 BuyPayAsync 实现）
        /// </summary>
        public async Task<Models.SubmitWxPublicAccountPayOutputDto> SubmitWxPublicAccountPayAsync(Models.SubmitWxPublicAccountPayInputDto inputDto)
        {
            // 公众号走 buy_pay 接口
            var resp = await InternalBuyPayOrderAsync(
                inputDto.mid,
                PaymentSdk.Enums.OrderType.Weixin,
                inputDto.merOrderId,
                inputDto.totalAmount,
                inputDto.tid,
                inputDto.orderDesc,
                inputDto.notifyUrl,
                inputDto.returnUrl);

            // Mirrors the mini program result and adds mid, tid and the pay url, which is null
            // unless the order was created.
            var outputDto = new Models.SubmitWxPublicAccountPayOutputDto
            {
                errCode = resp.IsSuccess ? PaymentDefines.STATUS_SUCCESS : resp.ResultCode,
                errMsg = resp.ErrorMsg,
                merOrderId = inputDto.merOrderId,
                msgId = inputDto.msgId,
                status = resp.IsSuccess ? PaymentDefines.STATUS_WAIT_BUYER_PAY : resp.ResultCode,
                targetSys = TARGET_SYS_WXPAY,
                totalAmount = inputDto.totalAmount,
                mid = inputDto.mid,
                tid = inputDto.tid,
                url = resp.IsSuccess ? resp.Url : null
            };

            ApplyRawText(outputDto, resp);

            return outputDto;
        }
        #endregion

        #region 标准编码查询

        public async Task<Models.QueryRemotePayStatusOutputDto> QueryRemotePayStatusAsync(Models.QueryRemotePayStatusInputDto inputDto)
        {
            // Same query call as QueryPayAsync, but the result is mapped to the remote pay codes.
            var resp = await _client.QueryAsync(new PaymentSdk.Models.Requests.QueryRequest
            {
                ShopId = inputDto.mid,
                OrderId = inputDto.merOrderId
            });

            // Paid amount and trade number are filled before the status is known, so they appear
            // on failure too.
            var outputDto = new Models.QueryRemotePayStatusOutputDto
            {
                msgId = inputDto.msgId,
                totalAmount = YuanToFen(resp.PaidOut),
                targetOrderId = resp.OutTradeNo
            };

            if (resp.IsSuccess && resp.OrderStatus == PaymentSdk.Enums.OrderStatus.Success)
            {
                outputDto.errCode = PaymentDefines.STATUS_SUCCESS;
                outputDto.status = PaymentDefines.ORDER_STATUS_SUCCESS;
                outputDto.buyerId = resp.Openid;
                outputDto.buyerUsername = resp.Openid;
            }
            else if (resp.OrderStatus == PaymentSdk.Enums.OrderStatus.Paying)
            {
                // A paying order counts as a successful query with status PAYING, where
                // QueryPayAsync would report ER.
                outputDto.errCode = PaymentDefines.STATUS_SUCCESS;
                outputDto.status = PaymentDefines.STATUS_PAYING;
            }
            else
            {
                // A failed call and any other order status both end here with status FAIL.
                outputDto.errCode = resp.ResultCode;
                outputDto.errMsg = resp.ErrorMsg;
                outputDto.status = PaymentDefines.STATUS_FAIL;
            }

            ApplyRawText(outputDto, resp);

            return outputDto;
        }

        #endregion

        #region 标准编码退款

        public async Task<Models.RefundRemotePayOutputDto> RefundRemotePayAsync(Models.RefundRemotePayInputDto inputDto)
        {
            var resp = await _client.RefundAsync(new PaymentSdk.Models.Requests.RefundRequest
            {
                ShopId = inputDto.mid,
                RefundOrderId = inputDto.refundOrderId,
                ShopOrderId = inputDto.merOrderId,
                Money = FenToYuan(inputDto.refundAmount)
            });

            // totalAmount is set to the refund amount, and the refund id prefers the gateway's own
            // id.
            var outputDto = new Models.RefundRemotePayOutputDto
            {
                msgId = inputDto.msgId,
                refundAmount = inputDto.refundAmount,
                totalAmount = inputDto.refundAmount,
                refundOrderId = resp.PlatRefundOrderId ?? resp.RefundOrderId,
                platformRefundOrderId = resp.PlatRefundOrderId
            };

            // Success needs both the call flag and the Success status; a Refunding status reports
            // PROCESSING whatever IsSuccess says.
            if (resp.IsSuccess && resp.RefundStatus == PaymentSdk.Enums.RefundStatus.Success)
            {
                outputDto.errCode = PaymentDefines.STATUS_SUCCESS;
                outputDto.status = PaymentDefines.ORDER_STATUS_SUCCESS;
                outputDto.refundStatus = PaymentDefines.STATUS_SUCCESS;
            }
            else if (resp.RefundStatus == PaymentSdk.Enums.RefundStatus.Refunding)
            {
                outputDto.errCode = PaymentDefines.ERR_CODE_REFUND_PROCESSING;
                outputDto.status = PaymentDefines.STATUS_REFUNDING;
                outputDto.refundStatus = PaymentDefines.STATUS_REFUNDING;
            }
            else if (resp.IsSuccess)
            {
                // A call that went through with the refund in neither state keeps errCode SUCCESS
                // and shows the failure only in status and refundStatus.
                outputDto.errCode = PaymentDefines.STATUS_SUCCESS;
                outputDto.errMsg = resp.ErrorMsg;
                outputDto.status = PaymentDefines.STATUS_FAIL;
                outputDto.refundStatus = PaymentDefines.STATUS_FAIL;
            }
            else
            {
                // A failed call leaves status and refundStatus null and marks errCode ER.
                outputDto.errCode = PaymentDefines.ERR_CODE_QUERY_UNKNOWN;
                outputDto.errMsg = resp.ErrorMsg;
            }

            ApplyRawText(outputDto, resp);

            return outputDto;
        }

        #endregion

        #region 标准编码退款查询

        public async Task<Models.QueryRefundRemotePayOutputDto> QueryRefundRemotePayAsync(Models.QueryRefundRemotePayInputDto inputDto)
        {
            bool hasPlatformId = !string.IsNullOrEmpty(inputDto.platformRefundOrderId);
            // Same one-id rule as QueryRefundPayAsync: the platform refund id, when non-empty,
            // replaces the caller's refund id.
            var resp = await _client.QueryRefundOrderAsync(new PaymentSdk.Models.Requests.QueryRefundOrderRequest
            {
                ShopId = inputDto.mid,
                RefundOrderId = hasPlatformId ? null : inputDto.refundOrderId,
                PlatRefundOrderId = hasPlatformId ? inputDto.platformRefundOrderId : null
            });

            // Ids, refunded amount and time are filled from the reply before the status check, so
            // they appear on every path.
            var outputDto = new Models.QueryRefundRemotePayOutputDto
            {
                msgId = inputDto.msgId,
                merOrderId = inputDto.merOrderId,
                refundOrderId = resp.RefundOrderId,
                platformRefundOrderId = resp.PlatRefundOrderId,
                refundTargetOrderId = resp.OutRefundId,
                sendBackAmount = YuanToFen(resp.RefundMoney),
                totalAmount = YuanToFen(resp.RefundMoney),
                payTime = resp.RefundEndTime ?? resp.RefundStartTime
            };

            // Refunding is tested first, as in QueryRefundPayAsync, but reported with PROCESSING
            // instead of PG.
            if (resp.RefundStatus == PaymentSdk.Enums.RefundStatus.Refunding)
            {
                outputDto.errCode = PaymentDefines.ERR_CODE_REFUND_PROCESSING;
                outputDto.status = PaymentDefines.STATUS_REFUNDING;
                outputDto.refundStatus = PaymentDefines.STATUS_REFUNDING;
            }
            else if (resp.IsSuccess && resp.RefundStatus == PaymentSdk.Enums.RefundStatus.Success)
            {
                outputDto.errCode = PaymentDefines.STATUS_SUCCESS;
                outputDto.status = PaymentDefines.ORDER_STATUS_SUCCESS;
                outputDto.refundStatus = PaymentDefines.STATUS_SUCCESS;
            }
            else if (resp.IsSuccess)
            {
                // The call went through but the refund neither succeeded nor is pending: errCode
                // stays SUCCESS and the failure shows in the statuses.
                outputDto.errCode = PaymentDefines.STATUS_SUCCESS;
                outputDto.errMsg = resp.ErrorMsg;
                outputDto.status = PaymentDefines.STATUS_FAIL;
                outputDto.refundStatus = PaymentDefines.STATUS_FAIL;
            }
            else
            {
                // A failed call gives ER and leaves both statuses null.
                outputDto.errCode = PaymentDefines.ERR_CODE_QUERY_UNKNOWN;
                outputDto.errMsg = resp.ErrorMsg;
            }

            ApplyRawText(outputDto, resp);

            return outputDto;
        }

        #endregion

        #region 构建外部支付H5地址

        /// <summary>
        /// 构建微信小程序/H5 收银台连接地址（暂不支持，返回空）
        /// </summary>
        public async Task<string> BuildWxMiniProgramPayH5UrlAsync(BuildH5PayUrlInputDto inputDto)
        {
            // Returns an empty string without a gateway call, the same value the other builders
            // return on failure.
            return string.Empty;
        }

        /// <summary>
        /// 构建支付宝H5收银台连接地址
        /// </summary>
        public async Task<string> BuildAlipayPayH5UrlAsync(BuildH5PayUrlInputDto inputDto)
        {
            // Alipay cashier link through buy_pay; mid, tid and the amount map as in the public
            // account order.
            var resp = await InternalBuyPayOrderAsync(
                inputDto.mid,
                PaymentSdk.Enums.OrderType.Alipay,
                inputDto.merOrderId,
                inputDto.totalAmount,
                inputDto.tid,
                inputDto.orderDesc,
                inputDto.notifyUrl,
                inputDto.returnUrl);

            // Empty on a failed call or a missing url, so the return value alone does not tell the
            // two apart.
            return resp.IsSuccess ? resp.Url ?? string.Empty : string.Empty;
        }

        /// <summary>
        /// 构建银联H5收银台连接地址
        /// </summary>
        public async Task<string> BuildUnionPayH5UrlAsync(BuildH5PayUrlInputDto inputDto)
        {
            // Same as the Alipay builder but with the UnionPay order type.
            var resp = await InternalBuyPayOrderAsync(
                inputDto.mid,
                PaymentSdk.Enums.OrderType.Unionpay,
                inputDto.merOrderId,
                inputDto.totalAmount,
                inputDto.tid,
                inputDto.orderDesc,
                inputDto.notifyUrl,
                inputDto.returnUrl);

            return resp.IsSuccess ? resp.Url ?? string.Empty : string.Empty;
        }

        /// <summary>
        /// 通用内部下单方法（buy_pay）
        /// </summary>
        private async Task<PaymentSdk.Models.Requests.BuyPayResponse> InternalBuyPayOrderAsync(
            string shopId,
            PaymentSdk.Enums.OrderType orderType,
            string orderId,
            int totalAmount,
            string device,
            string goodsMsg,
            string notifyUrl,
            string returnUrl)
        {
            // Single buy_pay path for the public account order and both H5 builders; only the
            // amount is converted, from fen to yuan.
            return await _client.BuyPayAsync(new PaymentSdk.Models.Requests.BuyPayRequest
            {
                ShopId = shopId,
                OrderType = orderType,
                OrderId = orderId,
                Money = FenToYuan(totalAmount),
                Device = device,
                GoodsMsg = goodsMsg,
                NotifyUrl = notifyUrl,
                ReturnUrl = returnUrl
            });
        }

        #endregion

        #region 不支持的方法（返回空结果）

        /// <summary>
        /// Returns a new empty output without a gateway call, so respCode is null and
        /// IsResultSuccess is false.
        /// </summary>
        public Task<Models.QueryRealTimeReportOutputDto> QueryRealTimeReportAsync(Models.QueryRealTimeReportInputDto inputDto)
        {
            return Task.FromResult(new Models.QueryRealTimeReportOutputDto());
        }

        /// <summary>
        /// Empty output with errCode null, so IsResultSuccess is false.
        /// </summary>
        public Task<Models.QueryStatementsReportOutputDto> QueryStatementsReportAsync(Models.QueryStatementsReportInputDto inputDto)
        {
            return Task.FromResult(new Models.QueryStatementsReportOutputDto());
        }

        /// <summary>
        /// Receipt uploads likewise return an empty output and send nothing.
        /// </summary>
        public Task<Models.UploadWxPayShoppingReceiptsOutputDto> UploadWxPayShoppingReceiptsAsync(Models.UploadWxPayShoppingReceiptsInputDto inputDto)
        {
            return Task.FromResult(new Models.UploadWxPayShoppingReceiptsOutputDto());
        }

        public Task<Models.UploadAliPayShoppingReceiptsOutputDto> UploadAlpayShoppingReceiptsAsync(Models.UploadAlipayShoppingReceiptsInputDto inputDto)
        {
            return Task.FromResult(new Models.UploadAliPayShoppingReceiptsOutputDto());
        }

        #endregion
    }
}
