// Stand-in for the payment gateways: starts the in-memory gateway host.
// dotnet run --project stubs/PayGateway -- --urls http://127.0.0.1:5080
PayGateway.GatewayHost.Build(args).Run();
