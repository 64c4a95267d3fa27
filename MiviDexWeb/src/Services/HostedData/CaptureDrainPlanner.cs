using System.Collections.Concurrent;
using Microsoft.Extensions.Logging;

namespace MiviDex.Web.Services.HostedData;

/// <summary>
/// Decision logic and the per-scope drain loop for captured commands: how a send result is disposed,
/// which scopes are parked when their lease is unavailable or lost, and which stale destructive writes are dropped.
/// </summary>
public static class CaptureDrainPlanner
{
    // ── Conflict codes carried in a send result's conflict value ──
    /// <summary>The caller holds no live capture lease on this scope.</summary>
    public const string ConflictCaptureLeaseRequired = "capture_lease_required";

    /// <summary>The supplied lease epoch is below the server's tracked value — a stale holder.</summary>
    public const string ConflictStaleLeaseEpoch = "stale_lease_epoch";

    /// <summary>Server rejected the payload (validation) — terminal, with bounded retry.</summary>
    public const string ConflictValidationFailed = "validation_failed";

    /// <summary>The referenced game/entity was deleted.</summary>
    public const string ConflictEntityDeleted = "entity_deleted";

    /// <summary>The entity is already completed — already satisfied.</summary>
    public const string ConflictEntityCompleted = "entity_completed";

    /// <summary>Prefix of inconclusive transport failures; classification is by prefix, not exact equality,
    /// and such results are treated as Transient.</summary>
    public const string TransientPrefix = "transient:";

    /// <summary>How a captured command's send result is disposed.</summary>
    public enum Verdict
    {
        /// <summary>Server applied it — ack now.</summary>
        Applied,

        /// <summary>Already completed/absent — benign skip, ack now.</summary>
        Satisfied,

        /// <summary>Lease lost mid-drain — park the scope.</summary>
        LostLease,

        /// <summary>Server rejected it (validation/unknown) — retried until the attempt limit, then dropped.</summary>
        Terminal,

        /// <summary>Transport failure — retain on disk, stop the drain, retry later.</summary>
        Transient
    }

    /// <summary>
    /// Maps a command's send outcome to what the queue should do with it.
    /// </summary>
    public static Verdict Classify(bool success, string? conflict)
    {
        // Success wins regardless of any conflict value carried with it.
        if (success) return Verdict.Applied;

        // Checked before the exact-code switch below, so prefixed transient codes are never treated as Terminal.
        if (!string.IsNullOrEmpty(conflict) && conflict.StartsWith(TransientPrefix, StringComparison.Ordinal))
            return Verdict.Transient;

        // A null, empty or unrecognised code falls to Terminal, so it is retried up to the attempt
        // limit. entity_deleted is not listed here, so it also lands on Terminal.
        return conflict switch
        {
            ConflictCaptureLeaseRequired or ConflictStaleLeaseEpoch => Verdict.LostLease,
            // Already completed → benign skip, ack.
            ConflictEntityCompleted => Verdict.Satisfied,
            _ => Verdict.Terminal
        };
    }

    /// <summary>The result of draining one cycle's records.</summary>
    public sealed record Outcome(List<string> AckedIds, HashSet<string> LostScopes);

    /// <summary>
    /// Drains <paramref name="records"/> match-by-match: acquires each scope's capture lease once per drain,
    /// skips a scope that can't get one, drops any destructive write whose <c>EnqueuedEpoch</c> no longer
    /// matches the scope's epoch, then routes each record through <paramref name="dispatch"/> and disposes
    /// of it per <see cref="Classify"/>.
    /// </summary>
    /// <param name="getGameId">Reads the game id a scopeless record references, or null when the record has none.</param>
    /// <param name="resolveScope">Resolves that game id into a scope.</param>
    /// <param name="ensureScopeEpoch">Acquires/refreshes the capture lease for a scope, returning its epoch (0 when forgone).</param>
    /// <param name="isSatisfied">True when the entity is already in its final state.</param>
    /// <param name="dispatch">Sends one record; returns success plus the conflict/error code.</param>
    /// <param name="isDestructive">Whether the record's kind must carry a matching <c>EnqueuedEpoch</c>.</param>
    /// <param name="attempts">Per-idempotency-key terminal retry count, shared across drain cycles.</param>
    /// <param name="keepDraining">Checked between records so shutdown lets the current in-flight send finish.</param>
    public static async Task<Outcome> DrainAsync(
        IEnumerable<CaptureRecord> records,
        Func<CaptureRecord, uint?> getGameId,
        Func<uint, string?> resolveScope,
        Func<string, Task<long>> ensureScopeEpoch,
        Func<CaptureRecord, Task<bool>> isSatisfied,
        Func<CaptureRecord, long, Task<(bool Success, string? Conflict)>> dispatch,
        Func<CaptureCommandKind, bool> isDestructive,
        ConcurrentDictionary<string, int> attempts,
        int maxTerminalAttempts,
        Func<bool> keepDraining,
        ILogger logger)
    {
        var acked = new List<string>();
        var lostScopes = new HashSet<string>();

        // Epochs are cached per drain, so each scope's lease is acquired at most once per call; a
        // cached 0 parks the scope for the rest of the drain.
        var scopeEpochs = new Dictionary<string, long>();

        foreach (var rec in records)
        {
            // Stopping here leaves every remaining record unacked, so it stays on disk.
            if (!keepDraining()) break;

            var scope = rec.Scope;
            if (string.IsNullOrEmpty(scope))
            {
                // Scopeless: resolve the game first, then derive the scope. Null means the game
                // is unknown/deleted → ack-drop.
                var gameId = getGameId(rec);
                // A null game id and an unresolvable game id both yield no scope, and the record
                // is acked away rather than retried.
                scope = gameId is { } gid ? resolveScope(gid) : null;
                if (string.IsNullOrEmpty(scope))
                {
                    logger.LogWarning(
                        "[HostedCapture] Dropping scopeless {Kind} {Key}: game {GameId} is unknown/deleted (cannot resolve a match scope)",
                        rec.Kind, rec.IdempotencyKey, gameId);
                    acked.Add(rec.Id);
                    continue;
                }
            }

            if (!scopeEpochs.TryGetValue(scope!, out var epoch))
            {
                epoch = await ensureScopeEpoch(scope!).ConfigureAwait(false);
                scopeEpochs[scope!] = epoch;
                if (epoch <= 0L)
                {
                    // Forgone lease → skip only this scope. Records stay on disk and later scopes keep draining.
                    logger.LogInformation(
                        "[HostedCapture] Parking scope {Scope}: lease unavailable; other matches keep draining",
                        scope);
                }
            }

            // Also reached after a lease is lost mid-drain, since that path stores 0 for the
            // scope.
            if (epoch <= 0L)
            {
                continue; // no lease for this scope — leave its records for a later drain
            }

            // A destructive write is only correct against the epoch it was captured for; replaying it after
            // an epoch bump could clobber a different row, so it is discarded, not sent.
            if (isDestructive(rec.Kind) && rec.EnqueuedEpoch != epoch)
            {
                logger.LogWarning(
                    "[HostedCapture] Dropping stale destructive {Kind} {Key} (enqueued epoch {Old}, scope {Scope} now {New})",
                    rec.Kind, rec.IdempotencyKey, rec.EnqueuedEpoch, scope, epoch);
                acked.Add(rec.Id);
                continue;
            }

            // Checked after the epoch guards, so a stale destructive write is dropped even if its
            // entity is already final.
            if (await isSatisfied(rec).ConfigureAwait(false))
            {
                logger.LogDebug("[HostedCapture] Skipping already-satisfied {Kind} {Key}", rec.Kind, rec.IdempotencyKey);
                acked.Add(rec.Id);
                continue;
            }

            var (success, conflict) = await dispatch(rec, epoch).ConfigureAwait(false);
            switch (Classify(success, conflict))
            {
                case Verdict.Applied:
                case Verdict.Satisfied:
                    // A success (or an already-final skip) resets this key's counter — an unrelated earlier failure on the
                    // same key must not count toward a later dead-end.
                    attempts.TryRemove(rec.IdempotencyKey, out _);
                    acked.Add(rec.Id);
                    break;

                case Verdict.LostLease:
                    // Zeroing the cached epoch makes every later record in this scope skip, with
                    // no dispatch; the current record is not acked and stays queued.
                    scopeEpochs[scope!] = 0L;
                    lostScopes.Add(scope!);
                    logger.LogInformation(
                        "[HostedCapture] Lost the capture lease for scope {Scope} mid-drain ({Conflict}); parking it", scope,
                        conflict);
                    break;

                case Verdict.Terminal:
                    // Counts are keyed by idempotency key, not record id, and persist across
                    // drains through the shared dictionary. With a limit of 3, the third terminal
                    // result drops the record.
                    var n = attempts.AddOrUpdate(rec.IdempotencyKey, 1, (_, v) => v + 1);
                    if (n >= maxTerminalAttempts)
                    {
                        logger.LogError(
                            "[HostedCapture] DROPPING {Kind} {Key} after {N} attempts ({Conflict}) — capture data loss to avoid wedging the queue",
                            rec.Kind, rec.IdempotencyKey, n, conflict);
                        // The key is cleared on drop so a later record with the same key starts
                        // counting from zero.
                        attempts.TryRemove(rec.IdempotencyKey, out _);
                        acked.Add(rec.Id);
                    }
                    else
                    {
                        logger.LogWarning(
                            "[HostedCapture] {Kind} {Key} conflict {Conflict} (attempt {N}); will retry",
                            rec.Kind, rec.IdempotencyKey, conflict, n);
                    }

                    break;

                // Unlike LostLease, this ends the whole drain, including other scopes, on the
                // assumption the transport is down. The caller still receives the acks gathered so
                // far.
                case Verdict.Transient:
                    logger.LogDebug("[HostedCapture] Transient send failure for {Kind} {Key}; keeping on disk", rec.Kind,
                        rec.IdempotencyKey);
                    // Stop the drain entirely; remaining records stay on disk.
                    return new Outcome(acked, lostScopes);
            }
        }

        return new Outcome(acked, lostScopes);
    }
}
