/*
 * Maps a profit-return notification's query parameters onto properties, using snake_case keys such
 * as shop_id and order_id; any missing key leaves its property null.
 */
using System.Collections.Generic;

namespace ELROLIN.Payment.PaymentSdk.Callbacks;

public sealed class ProfitBackCallback
{
    public string? ProgramId { get; set; }

    public string? ShopId { get; set; }

    public string? OrderId { get; set; }

    public string? ProfitOrderId { get; set; }

    public string? Sign { get; set; }

    public static ProfitBackCallback FromDictionary(IReadOnlyDictionary<string, string> q)
    {
        return new ProfitBackCallback
        {
            ProgramId = q.GetValueOrDefault("program_id"),
            ShopId = q.GetValueOrDefault("shop_id"),
            OrderId = q.GetValueOrDefault("order_id"),
            ProfitOrderId = q.GetValueOrDefault("profit_order_id"),
            Sign = q.GetValueOrDefault("sign"),
        };
    }
}
