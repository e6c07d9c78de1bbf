using Microsoft.AspNetCore.Builder;
using PayGateway;
using Xunit;

namespace ELROLIN.Payment.Tests;

/// <summary>
/// Starts the gateway stand-in (stubs/PayGateway) once, on a free loopback port, for all tests.
/// </summary>
public sealed class GatewayFixture : IAsyncLifetime
{
    public const string ProgramId = "P100";
    public const string AppKey = "copote-test-key";

    public WebApplication App { get; private set; }

    public string BaseUrl { get; private set; }

    public HttpClient Http { get; } = new();

    public async Task InitializeAsync()
    {
        App = GatewayHost.Build(["--urls", "http://127.0.0.1:0"]);
        await App.StartAsync();
        BaseUrl = App.Urls.First();
    }

    /// <summary>
    /// Plays the buyer: follows a pay link of the stand-in.
    /// </summary>
    public async Task FollowAsync(string url)
    {
        var response = await Http.PostAsync(url, null);
        response.EnsureSuccessStatusCode();
    }

    public async Task DisposeAsync()
    {
        Http.Dispose();
        await App.DisposeAsync();
    }
}

[CollectionDefinition("gateway")]
public class GatewayCollection : ICollectionFixture<GatewayFixture>
{
}
