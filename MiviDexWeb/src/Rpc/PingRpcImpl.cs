/*
 * Answers a ping by returning the message prefixed with "echo: ".
 */
namespace MiviDex.Web.Rpc;

public class PingRpcImpl: IPingRpc {
    public Task<string> Echo(string message) => Task.FromResult($"echo: {message}");
}
