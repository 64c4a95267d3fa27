using Makaretu.Dns;

namespace MiviDex.Web.Services;

/// <summary>
/// <see cref="IMdnsServiceRegistration"/> over Makaretu's multicast DNS service discovery.
/// </summary>
internal sealed class MdnsServiceRegistration : IMdnsServiceRegistration
{
    /// <summary>
    /// How long a probe waits for another host to answer for the name (three 250 ms probes in RFC 6762).
    /// </summary>
    private static readonly TimeSpan ProbeWindow = TimeSpan.FromMilliseconds(750);

    private readonly ServiceDiscovery _discovery = new();

    public bool Probe(ServiceProfile serviceProfile)
    {
        var query = new Message();
        query.Questions.Add(new Question { Name = serviceProfile.FullyQualifiedName, Type = DnsType.ANY });
        using var cts = new CancellationTokenSource(ProbeWindow);
        try
        {
            // Any answer for the name means another host already holds it.
            _discovery.Mdns.ResolveAsync(query, cts.Token).GetAwaiter().GetResult();
            return false;
        }
        catch (OperationCanceledException)
        {
            return true;
        }
    }

    public void Advertise(ServiceProfile serviceProfile) => _discovery.Advertise(serviceProfile);

    public void Announce(ServiceProfile serviceProfile) => _discovery.Announce(serviceProfile);

    public void Unadvertise(ServiceProfile serviceProfile) => _discovery.Unadvertise(serviceProfile);

    public void Dispose() => _discovery.Dispose();
}
