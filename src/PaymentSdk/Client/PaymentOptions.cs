/*
 * Settings read by PaymentClient: the base URL, the program id and app key used in signing, and an
 * opt-in switch for checking response signatures.
 */
using System;

namespace ELROLIN.Payment.PaymentSdk.Client;

public sealed class PaymentOptions
{
    public string BaseUrl { get; set; } = "https://域名";
    public string ProgramId { get; set; } = string.Empty;
    public string AppKey { get; set; } = string.Empty;
    public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(30);
    public bool VerifyResponseSign { get; set; }
}
