using System.Net;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Text.Json;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using MiviDex.Host.Services;
using MiviDex.Rpc.Client;
using MiviDex.Web.Rpc;
using MiviDex.Web.Websocket;

namespace MiviDex.Tests.Start;

/// <summary>
/// The headless program built as README's command builds it (Program.BuildHost with a command line),
/// on a free port and the test data folder: REST, /ws/ui and /ws/rpc answer on that port.
/// </summary>
public sealed class ServerStartTests : IAsyncLifetime
{
    private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(10);
    private IHost _host = null!;
    private int _port;
    private string? _announcedUrl;

    public async Task InitializeAsync()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        _port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();

        _host = MiviDex.Server.Program.BuildHost(["--port", _port.ToString()]);
        _host.Services.GetRequiredService<AppWebManager>().Started += (_, e) => _announcedUrl = e.Url;
        await _host.StartAsync();
    }

    public async Task DisposeAsync()
    {
        await _host.StopAsync();
        _host.Dispose();
    }

    [Fact]
    public async Task The_started_program_answers_rest_the_ui_socket_and_rpc_on_its_port()
    {
        Assert.Equal($"http://localhost:{_port}", _announcedUrl);

        using var http = new HttpClient { BaseAddress = new Uri($"http://127.0.0.1:{_port}") };
        var teams = await http.GetAsync("/api/teams");
        Assert.Equal(HttpStatusCode.OK, teams.StatusCode);
        Assert.Equal(JsonValueKind.Array, JsonDocument.Parse(await teams.Content.ReadAsStringAsync()).RootElement.ValueKind);

        var connected = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
        _host.Services.GetRequiredService<WebUISocketServer>().ClientConnected += (_, _) => connected.TrySetResult();
        using var ui = new ClientWebSocket();
        await ui.ConnectAsync(new Uri($"ws://127.0.0.1:{_port}/ws/ui"), CancellationToken.None);
        await connected.Task.WaitAsync(Timeout);

        var rpcUrl = $"ws://127.0.0.1:{_port}/ws/rpc";
        await using var rpc = new RpcClient(new RpcClientOptions { Url = rpcUrl }, new HybridRpcSerializerProvider());
        await rpc.ConnectAsync(rpcUrl);
        Assert.Equal("echo: hello", await rpc.CallAsync<string>("ping.echo", "hello").WaitAsync(Timeout));
    }
}
