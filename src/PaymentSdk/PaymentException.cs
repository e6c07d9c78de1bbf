/*
 * Exception type for SDK failures, carrying a message and optionally the underlying cause.
 */
using System;

namespace ELROLIN.Payment.PaymentSdk;

public class PaymentException : Exception
{
    public PaymentException(string message) : base(message) { }

    public PaymentException(string message, Exception innerException) : base(message, innerException) { }
}
