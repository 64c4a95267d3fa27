namespace MiviDex.Web.Services.Advisories;

using System;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using MiviDex.GameLib.Ingame;
using Microsoft.Extensions.Hosting;

/// <summary>
/// Turns the app's own state into advisory signals: while the in-game layer reports a failure, the signal
/// <c>ingame-failure.&lt;kind&gt;</c> is on, so the feed can carry help for exactly that failure.
/// </summary>
public sealed class AdvisorySignalBridge(IngameController ingameController, AdvisoryService advisories) : IHostedService
{
	public const string IngameFailurePrefix = "ingame-failure.";

	private IDisposable? _failureSubscription;
	private string? _activeFailureSignal;

	public Task StartAsync(CancellationToken cancellationToken)
	{
		_failureSubscription = ingameController.CurrentGameFailure.Subscribe(OnFailure);
		return Task.CompletedTask;
	}

	private void OnFailure(IngameFailure? failure)
	{
		var signal = failure is null ? null : IngameFailurePrefix + failure.Kind;
		if (signal == _activeFailureSignal) return;
		if (_activeFailureSignal is not null) advisories.SetSignal(_activeFailureSignal, false);
		_activeFailureSignal = signal;
		if (signal is not null) advisories.SetSignal(signal, true);
	}

	public Task StopAsync(CancellationToken cancellationToken)
	{
		_failureSubscription?.Dispose();
		return Task.CompletedTask;
	}
}
