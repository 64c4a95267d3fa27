using Makaretu.Dns;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace MiviDex.Web.Services;

/// <summary>
/// Announces this back end on the local network over mDNS (service <see cref="ServiceType"/>, the
/// machine's name, the web server's port) while the host runs, so companion devices can find it,
/// and withdraws the announcement when the host stops.
/// </summary>
public sealed class MdnsHostManager : IHostedService, IDisposable
{
    public const string ServiceType = "_mividex._tcp";

    /// <summary>
    /// How many instance names are tried (the machine name, then "-2", "-3") when another host
    /// already answers for one.
    /// </summary>
    private const int NameAttempts = 3;

    private readonly ILogger<MdnsHostManager> _logger;
    private readonly Func<IMdnsServiceRegistration> _registrationFactory;
    private readonly object _gate = new();
    private IMdnsServiceRegistration? _registration;
    private Task _advertising = Task.CompletedTask;

    public MdnsHostManager(ILogger<MdnsHostManager> logger)
        : this(logger, static () => new MdnsServiceRegistration())
    {
    }

    internal MdnsHostManager(ILogger<MdnsHostManager> logger, Func<IMdnsServiceRegistration> registrationFactory)
    {
        _logger = logger;
        _registrationFactory = registrationFactory;
    }

    /// <summary>The announced service, or null while not announcing.</summary>
    public ServiceProfile? Profile { get; private set; }

    public Task StartAsync(CancellationToken cancellationToken)
    {
        // Probing waits for answers from the network, so it runs off the host's start path.
        _advertising = Task.Run(Advertise, CancellationToken.None);
        return Task.CompletedTask;
    }

    private void Advertise()
    {
        try
        {
            var registration = _registrationFactory();
            var port = (ushort)WebAppGlobals.Port;
            for (var attempt = 1; attempt <= NameAttempts; attempt++)
            {
                var instance = attempt == 1 ? Environment.MachineName : $"{Environment.MachineName}-{attempt}";
                var profile = new ServiceProfile(instance, ServiceType, port);
                if (!registration.Probe(profile))
                {
                    _logger.LogInformation("[mDNS] Name {Name} is taken on the network", profile.FullyQualifiedName);
                    continue;
                }

                registration.Advertise(profile);
                registration.Announce(profile);
                lock (_gate)
                {
                    _registration = registration;
                    Profile = profile;
                }
                _logger.LogInformation("[mDNS] Announcing {Name} on port {Port}", profile.FullyQualifiedName, port);
                return;
            }

            _logger.LogWarning("[mDNS] No free instance name; the host is not announced");
            registration.Dispose();
        }
        catch (Exception ex)
        {
            // A machine without multicast networking still runs; it is only not discoverable.
            _logger.LogWarning(ex, "[mDNS] Announcing the host failed");
        }
    }

    public async Task StopAsync(CancellationToken cancellationToken)
    {
        // An announcement still being probed finishes first, so it is withdrawn rather than left behind.
        await _advertising.ConfigureAwait(false);
        Withdraw();
    }

    private void Withdraw()
    {
        IMdnsServiceRegistration? registration;
        ServiceProfile? profile;
        lock (_gate)
        {
            registration = _registration;
            profile = Profile;
            _registration = null;
            Profile = null;
        }

        if (registration is null || profile is null)
        {
            return;
        }

        try
        {
            registration.Unadvertise(profile);
            _logger.LogInformation("[mDNS] Withdrew {Name}", profile.FullyQualifiedName);
        }
        catch (Exception ex)
        {
            _logger.LogDebug(ex, "[mDNS] Withdrawing the announcement failed");
        }
        finally
        {
            registration.Dispose();
        }
    }

    public void Dispose() => Withdraw();
}
