/*
 * Registers the SDK's services in a dependency injection container. One method wires the options,
 * the signature service, a callback verifier built on that service, and a typed HTTP payment
 * client. The other wires the SFTP reconciliation downloader.
 */
using System;
using ELROLIN.Payment.PaymentSdk.Callbacks;
using ELROLIN.Payment.PaymentSdk.Client;
using ELROLIN.Payment.PaymentSdk.Crypto;
using ELROLIN.Payment.PaymentSdk.Sftp;
using Microsoft.Extensions.DependencyInjection;

namespace ELROLIN.Payment.PaymentSdk;

public static class ServiceCollectionExtensions
{
    public static IServiceCollection AddPaymentSdk(this IServiceCollection services, PaymentOptions options)
    {
        services.AddSingleton(options);
        services.AddSingleton<ISignatureService, SignatureService>();
        services.AddSingleton<ICallbackVerifier>(sp => new CallbackVerifier(sp.GetRequiredService<ISignatureService>()));
        // Typed client: PaymentClient gets its HttpClient from the factory, with the configured
        // timeout.
        services.AddHttpClient<IPaymentClient, PaymentClient>(client => client.Timeout = options.Timeout);
        return services;
    }

    public static IServiceCollection AddReconciliationDownloader(this IServiceCollection services, SftpOptions sftpOptions)
    {
        services.AddSingleton(sftpOptions);
        // The downloader is a singleton that holds only a client factory, never a live connection.
        services.AddSingleton<IReconciliationDownloader>(sp =>
        {
            // Reads SftpOptions back from the container, which gives the instance registered just
            // above unless a later registration replaced it.
            var sftp = sp.GetRequiredService<SftpOptions>();
            // Each call builds a new, unconnected adapter, so every download opens and disposes
            // its own SFTP session.
            Func<ISftpClient> factory = () => new SftpClientAdapter(sftp);
            return new SftpReconciliationDownloader(sftp, factory);
        });
        return services;
    }
}
