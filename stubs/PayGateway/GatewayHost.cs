// Stand-in for the payment gateways: the host that serves every gateway's handlers.
namespace PayGateway;

public static class GatewayHost
{
    /// <summary>
    /// Builds the stand-in from command-line args (for example --urls); appsettings.json beside the
    /// assembly holds the merchants' keys, and the command line can override them.
    /// </summary>
    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions
        {
            Args = args,
            ContentRootPath = AppContext.BaseDirectory,
        });
        builder.Services.AddSingleton<CopoteGateway>();
        builder.Services.AddSingleton<ChinaUmsGateway>();

        var app = builder.Build();
        app.Services.GetRequiredService<CopoteGateway>().Map(app);
        app.Services.GetRequiredService<ChinaUmsGateway>().Map(app);
        return app;
    }
}
