using MiviDex.Rpc;

namespace MiviDex.Web.Services.HostedData;

/// <summary>
/// Outbox row. One record per pending capture command.
///
/// A command is stored as a <see cref="CaptureCommandKind"/> +
/// JSON payload. <see cref="IdempotencyKey"/> is the dedupe axis.
/// <see cref="Scope"/> is an optional grouping for the command.
/// </summary>
public sealed record CaptureRecord(
    string Id,
    long EnqueuedEpoch,
    CaptureCommandKind Kind,
    string IdempotencyKey,
    string PayloadJson,
    string? Scope = null);
