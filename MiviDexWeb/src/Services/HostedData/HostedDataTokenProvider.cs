using MiviDex.Common.Auth.Config;
using MiviDex.Common.Auth.Services;
using Microsoft.Extensions.Logging;

namespace MiviDex.Web.Services.HostedData;

/// <summary>
/// Hands the signed-in user's identity token to the hosted workspace elevation
/// (workspace.authenticate). An empty token means there is no signed-in user (guest).
/// </summary>
public sealed class HostedDataTokenProvider : IHostedDataTokenProvider
{
    private readonly CredentialsConfig _credentials;
    private readonly ICredentialsValidationService _validationService;
    private readonly ILogger<HostedDataTokenProvider> _logger;
    private readonly SemaphoreSlim _gate = new(1, 1);
    private string? _token;
    private volatile bool _rejected;

    public HostedDataTokenProvider(
        CredentialsConfig credentials,
        ICredentialsValidationService validationService,
        ILogger<HostedDataTokenProvider> logger)
    {
        _credentials = credentials;
        _validationService = validationService;
        _logger = logger;
    }

    public async Task<string> GetTokenAsync(CancellationToken ct = default)
    {
        // The cached token is reused while the session still holds it and needs no refresh.
        if (_token is not null && !_rejected && _token == _credentials.IdToken && !_credentials.NeedsRefresh())
            return _token;

        await _gate.WaitAsync(ct).ConfigureAwait(false);
        try
        {
            if (!_credentials.IsValid())
            {
                _token = null;
                return "";
            }

            // A token that is about to expire, or was rejected (Invalidate), is renewed first.
            if (_rejected || _credentials.NeedsRefresh())
            {
                if (!await _validationService.ValidateAndRefreshAsync(ct).ConfigureAwait(false))
                {
                    _token = null;
                    return "";
                }
                _rejected = false;
            }

            _token = _credentials.IdToken;
            return _token ?? "";
        }
        catch (Exception ex) when (ex is not OperationCanceledException)
        {
            _logger.LogDebug(ex, "[HostedData] Token refresh failed; continuing as guest");
            _token = null;
            return "";
        }
        finally
        {
            _gate.Release();
        }
    }

    public void Invalidate()
    {
        _token = null;
        _rejected = true;
    }
}
