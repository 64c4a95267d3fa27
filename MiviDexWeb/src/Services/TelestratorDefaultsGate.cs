/*
 * An asynchronous gate that starts open. A completed TaskCompletionSource means released: Arm
 * swaps in a fresh incomplete one, and Release completes the current one. WaitReleasedAsync
 * returns once the gate is released or the timeout passes, whichever happens first.
 */
namespace MiviDex.Web.Services;

/// <summary>
/// Gates drawing/telestrator reconciliation while the on-connect defaults are being applied.
/// </summary>
public sealed class TelestratorDefaultsGate
{
    /// <summary>
    /// The field is volatile so that a waiter on another thread sees the latest source swapped in
    /// by Arm.
    /// </summary>
    private volatile System.Threading.Tasks.TaskCompletionSource _tcs = CreateReleased();

    private static System.Threading.Tasks.TaskCompletionSource CreateReleased()
    {
        var tcs = new System.Threading.Tasks.TaskCompletionSource(
            System.Threading.Tasks.TaskCreationOptions.RunContinuationsAsynchronously);
        tcs.SetResult();
        return tcs;
    }

    /// <summary>Blocks reconciliation until <see cref="Release"/> is called.</summary>
    public void Arm()
    {
        _tcs = new System.Threading.Tasks.TaskCompletionSource(
            System.Threading.Tasks.TaskCreationOptions.RunContinuationsAsynchronously);
    }

    /// <summary>
    /// TrySetResult makes a second Release, or a Release with no prior Arm, a no-op instead of an
    /// exception.
    /// </summary>
    public void Release() => _tcs.TrySetResult();

    public async System.Threading.Tasks.Task WaitReleasedAsync(System.TimeSpan timeout)
    {
        var waitTask = _tcs.Task;
        if (waitTask.IsCompleted)
            return;

        using var cts = new System.Threading.CancellationTokenSource();
        var delayTask = System.Threading.Tasks.Task.Delay(timeout, cts.Token);
        // A timeout also ends the wait normally, so callers cannot tell the two outcomes apart.
        await System.Threading.Tasks.Task.WhenAny(waitTask, delayTask);
        // Cancelling stops the pending delay timer when release wins the race.
        cts.Cancel();
    }
}
