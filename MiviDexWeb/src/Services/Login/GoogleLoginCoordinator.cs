using MiviDex.Common.Auth.Config;
using MiviDex.Common.Auth.Providers;

namespace MiviDex.Web.Services.Login;

/// <summary>
/// Owns the at-most-one active Google sign-in: starting a new attempt cancels the previous
/// one, and cancelling or disposing aborts the active attempt.
/// </summary>
public sealed class GoogleLoginCoordinator : IDisposable
{
    private readonly System.Func<System.Threading.CancellationToken, Task> _requestLogin;

    // All mutable state below is only changed while holding _gate; the sign-in itself runs
    // outside the critical section, so _gate is never held across an await.
    private readonly Lock _gate = new();
    private CancellationTokenSource? _activeAttempt;
    private bool _disposed;

    public GoogleLoginCoordinator(GoogleOAuth googleOAuth, CredentialsConfig credentialsConfig)
        : this(cancellationToken => googleOAuth.RequestLogin(credentialsConfig, cancellationToken))
    {
    }

    internal GoogleLoginCoordinator(System.Func<System.Threading.CancellationToken, Task> requestLogin)
    {
        _requestLogin = requestLogin;
    }

    /// <summary>
    /// Runs one sign-in attempt. Any previously active attempt is cancelled first.
    /// Disposes its own attempt source on every exit path.
    /// </summary>
    public async Task RequestLoginAsync(CancellationToken cancellationToken = default)
    {
        // The linked source is created before the gate is taken, so the gate only guards the swap
        // and never allocates.
        var attempt = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);

        CancellationTokenSource? previous;
        using (_gate.EnterScope())
        {
            ObjectDisposedException.ThrowIf(_disposed, this);
            previous = _activeAttempt;
            _activeAttempt = attempt;
        }

        // The previous attempt is cancelled outside the gate because Cancel runs token callbacks
        // synchronously and they might re-enter the coordinator.
        Cancel(previous);

        try
        {
            // Catches a caller token that was already cancelled, or a Cancel or Dispose that
            // landed between the swap and this point.
            attempt.Token.ThrowIfCancellationRequested();
            await _requestLogin(attempt.Token);
        }
        finally
        {
            using (_gate.EnterScope())
            {
                // The slot is cleared only if it still holds this attempt; a newer attempt that
                // replaced it must stay cancellable.
                if (ReferenceEquals(_activeAttempt, attempt))
                    _activeAttempt = null;
            }

            // Dispose runs after the slot is released, so Cancel cannot grab a disposed source
            // from the slot; a source grabbed earlier is handled by the ObjectDisposedException
            // catch.
            attempt.Dispose();
        }
    }

    /// <summary>Cancels the active attempt, if any, leaving it to dispose itself.</summary>
    public void Cancel()
    {
        CancellationTokenSource? attempt;
        using (_gate.EnterScope())
        {
            attempt = _activeAttempt;
        }

        Cancel(attempt);
    }

    public void Dispose()
    {
        CancellationTokenSource? attempt;
        using (_gate.EnterScope())
        {
            // Repeated Dispose calls are no-ops; the first call also blocks every later
            // RequestLoginAsync through the ThrowIf check.
            if (_disposed)
                return;

            _disposed = true;
            attempt = _activeAttempt;
            _activeAttempt = null;
        }

        Cancel(attempt);
    }

    private static void Cancel(CancellationTokenSource? attempt)
    {
        try
        {
            attempt?.Cancel();
        }
        catch (ObjectDisposedException)
        {
            // The attempt disposed itself between claiming the reference and cancelling —
            // it is already finished by that point.
        }
    }
}
