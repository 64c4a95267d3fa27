/*
 * Captures the address a started ASP.NET Core server actually bound, so other code can build
 * absolute links to the local UI. Publish picks the first usable server address, stores it and
 * completes WhenReady; GetUri resolves paths against it and throws until Publish has succeeded.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;

namespace MiviDex.Web.Services;

public sealed class LocalWebEndpoint
{
    public Uri BaseUri { get; private set; } = null!;

    public Task<Uri> WhenReady => _ready.Task;
    
    public int Publish(IServer server, int excludedPort = 0)
    {
        var addresses = server.Features.Get<IServerAddressesFeature>();
        // Skips entries that are not absolute URIs or whose port equals excludedPort.
        var address = addresses?.Addresses.FirstOrDefault(value =>
            Uri.TryCreate(value, UriKind.Absolute, out var candidate) &&
            candidate.Port != excludedPort);
        if (address == null ||
            !Uri.TryCreate(address, UriKind.Absolute, out var baseUri) ||
            baseUri.Port <= 0)
        {
            var exception = new InvalidOperationException("Kestrel started without publishing its local UI endpoint.");
            // Reading Exception marks the fault as observed, so an unawaited WhenReady raises no
            // unobserved-task exception.
            if (_ready.TrySetException(exception))
                _ = _ready.Task.Exception;
            throw exception;
        }

        BaseUri = baseUri;
        _ready.TrySetResult(baseUri);
        return baseUri.Port;
    }

    public Uri GetUri(string relativePath)
    {
        if (BaseUri == null)
            throw new InvalidOperationException("The local UI endpoint is not available before the web host starts.");

        return new Uri(BaseUri, relativePath.TrimStart('/'));
    }

    /// <summary>
    /// Continuations run asynchronously, so awaiters of WhenReady never run inline inside Publish.
    /// </summary>
    private readonly TaskCompletionSource<Uri> _ready = new(TaskCreationOptions.RunContinuationsAsynchronously);
}
