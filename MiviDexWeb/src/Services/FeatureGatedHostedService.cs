using MiviDex.Common.Auth.Config;
using NordeTecIPC.LeagueBroadcast.Commands;
using Farsight.Auth;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace MiviDex.Web.Services;

/// <summary>
/// Base class for hosted services whose work depends on a feature entitlement.
/// The subclass advertises the feature it needs; this service evaluates it against the
/// user's loaded access and starts/stops the subclass's work as that changes,
/// including on every credential change.
///
/// Gate changes are serialized so at most one arm/disarm is in flight at a time.
/// </summary>
public abstract class FeatureGatedHostedService : IHostedService, IDisposable
{
    private readonly CredentialsConfig _credentials;
    private readonly IFeatureProvider _featureProvider;
    private readonly Feature _requiredFeature;
    private readonly SemaphoreSlim _gate = new(1, 1);

    private bool _armed;
    private bool _loggedUnavailable;

    protected FeatureGatedHostedService(
        ILogger logger,
        CredentialsConfig credentials,
        Feature requiredFeature)
    {
        Logger = logger;
        _credentials = credentials;
        _featureProvider = credentials;
        _requiredFeature = requiredFeature;
    }

    protected ILogger Logger { get; }

    public async Task StartAsync(CancellationToken cancellationToken)
    {
        // The handler is subscribed before the first evaluation, so a credential change that lands
        // during startup is not missed.
        _credentials.OnCredentialsChanged += OnCredentialsChanged;
        await EvaluateAsync(cancellationToken);
    }

    public async Task StopAsync(CancellationToken cancellationToken)
    {
        _credentials.OnCredentialsChanged -= OnCredentialsChanged;
        await DisarmAsync(cancellationToken);
    }

    /// <summary>
    /// async void is required to match the event handler signature. Its exceptions are caught here
    /// because nothing awaits this method to observe them.
    /// </summary>
    private async void OnCredentialsChanged(object? sender, EventArgs e)
    {
        try
        {
            await EvaluateAsync(CancellationToken.None);
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, "{Service}: Error re-evaluating the {Feature} gate",
                GetType().Name, _requiredFeature);
        }
    }

    private async Task EvaluateAsync(CancellationToken cancellationToken)
    {
        // Until access is loaded, the entitlement cannot be judged. Nothing is armed or disarmed,
        // and a later credential change triggers the evaluation.
        if (!_credentials.AccessLoaded)
        {
            return;
        }

        if (_featureProvider.HasFeature(_requiredFeature))
        {
            await ArmAsync(cancellationToken);
        }
        else
        {
            await DisarmAsync(cancellationToken);
        }
    }

    private async Task ArmAsync(CancellationToken cancellationToken)
    {
        await _gate.WaitAsync(cancellationToken);
        try
        {
            // A repeat arm while armed is a no-op, so OnFeatureAvailableAsync runs once per
            // revoke/available cycle.
            if (_armed)
            {
                return;
            }

            // _armed is set before the subclass callback runs. If OnFeatureAvailableAsync throws,
            // the service stays marked armed, so later arm calls return early and a later disarm
            // still calls OnFeatureRevokedAsync.
            _armed = true;
            _loggedUnavailable = false;
            Logger.LogInformation("{Service}: {Feature} available, starting",
                GetType().Name, _requiredFeature);
            await OnFeatureAvailableAsync(cancellationToken);
        }
        finally
        {
            _gate.Release();
        }
    }

    private async Task DisarmAsync(CancellationToken cancellationToken)
    {
        // Disarm waits with CancellationToken.None instead of the caller's token, so a cancelled
        // shutdown still takes the gate and revokes the feature rather than failing before it
        // stops the work.
        await _gate.WaitAsync(CancellationToken.None);
        try
        {
            if (!_armed)
            {
                // The idle message is logged once per idle stretch. Each credential change while
                // idle would otherwise repeat it, and arming clears the flag.
                if (!_loggedUnavailable)
                {
                    _loggedUnavailable = true;
                    Logger.LogDebug("{Service}: {Feature} not available, staying idle",
                        GetType().Name, _requiredFeature);
                }
                return;
            }

            _armed = false;
            await OnFeatureRevokedAsync(cancellationToken);
        }
        finally
        {
            _gate.Release();
        }
    }

    /// <summary>
    /// Called (under the gate) when entitlement becomes available, either at startup or
    /// after a credential change.
    /// </summary>
    protected abstract Task OnFeatureAvailableAsync(CancellationToken cancellationToken);

    /// <summary>
    /// Called (under the gate) when entitlement is no longer available.
    /// </summary>
    protected abstract Task OnFeatureRevokedAsync(CancellationToken cancellationToken);

    public virtual void Dispose()
    {
        _credentials.OnCredentialsChanged -= OnCredentialsChanged;
        _gate.Dispose();
        GC.SuppressFinalize(this);
    }
}
