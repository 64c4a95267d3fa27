using System;

namespace MiviDex.Rpc;

/// <summary>
/// An unanswered request paired with the payload it uses as the basis for the reply.
/// </summary>
/// <param name="Envelope">The request envelope (<see cref="RpcEnvelopeType.Request"/>).</param>
/// <param name="Payload">The request's payload.</param>
internal readonly record struct PendingRequest(RpcEnvelope Envelope, ReadOnlyMemory<byte> Payload);
