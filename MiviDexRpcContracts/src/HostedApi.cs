/*
 * Defines the lease, match and team-member messages exchanged over the RPC layer, each paired with
 * a hand-laid FlatBuffer serializer. Every class exposes a static Serializer singleton. Its
 * Serialize creates a FlatBufferWriter, fills numbered slots through WriteFields and closes the
 * table with Finish, while Deserialize reads the same slot numbers back into a new instance.
 * List-bearing types nest their element tables by calling the element type's WriteFields and
 * Deserialize, so a match list holds matches, which hold team entries. Slot numbers are the wire
 * contract and are local to each type, so one property can sit in different slots in related
 * types.
 */
using System.Collections.Generic;
using MiviDex.Rpc;

namespace MiviDex.Rpc.Contracts;

/// <summary>
/// Lease acquisition request that carries no Epoch, so Scope sits in slot 2 here rather than slot 3
/// as in the heartbeat and release requests.
/// </summary>
public class HostedLeaseAcquireDto : IRpcSerializable<HostedLeaseAcquireDto>
{
    public string WorkspaceId { get; set; } = "";
    public string HolderId { get; set; } = "";
    public string Scope { get; set; } = "";

    /// <summary>
    /// Serialize writes slots 0 to 2 and passes 3 to Finish, matching the number of slots filled. A
    /// new property needs the next free slot in WriteFields, the same slot in Deserialize and a
    /// larger count here. The ! after each ReadString only silences the nullable warning; it does
    /// not restore the "" default if the reader yields null.
    /// </summary>
    public static IRpcSerializer<HostedLeaseAcquireDto> Serializer { get; } = new HostedLeaseAcquireDto__Serializer(); private sealed class HostedLeaseAcquireDto__Serializer : IRpcSerializer<HostedLeaseAcquireDto> { public RpcBuffer Serialize(HostedLeaseAcquireDto value) { var w = new FlatBufferWriter(); WriteFields(w, value); return w.Finish(3); } public void WriteFields(FlatBufferWriter writer, HostedLeaseAcquireDto value) { writer.WriteString(0, value.WorkspaceId); writer.WriteString(1, value.HolderId); writer.WriteString(2, value.Scope); } public HostedLeaseAcquireDto Deserialize(FlatBufferReader reader) { return new HostedLeaseAcquireDto { WorkspaceId = reader.ReadString(0)!, HolderId = reader.ReadString(1)!, Scope = reader.ReadString(2)! }; } } }

/// <summary>
/// Carries the lease Epoch as well as workspace, holder and scope. Its slot layout is identical to
/// HostedLeaseReleaseDto, so the bytes alone do not tell the two apart; whichever serializer reads
/// them decides the resulting type.
/// </summary>
public class HostedLeaseHeartbeatDto : IRpcSerializable<HostedLeaseHeartbeatDto>
{
    public string WorkspaceId { get; set; } = "";
    public string HolderId { get; set; } = "";
    public long Epoch { get; set; }
    public string Scope { get; set; } = "";

    /// <summary>
    /// Slots are 0 workspace, 1 holder, 2 Epoch as a long and 3 Scope, and Finish(4) covers all
    /// four. Reordering these indices changes the wire format for every peer that reads it.
    /// </summary>
    public static IRpcSerializer<HostedLeaseHeartbeatDto> Serializer { get; } = new HostedLeaseHeartbeatDto__Serializer(); private sealed class HostedLeaseHeartbeatDto__Serializer : IRpcSerializer<HostedLeaseHeartbeatDto> { public RpcBuffer Serialize(HostedLeaseHeartbeatDto value) { var w = new FlatBufferWriter(); WriteFields(w, value); return w.Finish(4); } public void WriteFields(FlatBufferWriter writer, HostedLeaseHeartbeatDto value) { writer.WriteString(0, value.WorkspaceId); writer.WriteString(1, value.HolderId); writer.WriteLong(2, value.Epoch); writer.WriteString(3, value.Scope); } public HostedLeaseHeartbeatDto Deserialize(FlatBufferReader reader) { return new HostedLeaseHeartbeatDto { WorkspaceId = reader.ReadString(0)!, HolderId = reader.ReadString(1)!, Epoch = reader.ReadLong(2), Scope = reader.ReadString(3)! }; } } }

/// <summary>
/// Has the same four properties in the same slot order as the heartbeat request, so a layout change
/// made to one serializer and not the other makes the two diverge on the wire.
/// </summary>
public class HostedLeaseReleaseDto : IRpcSerializable<HostedLeaseReleaseDto>
{
    public string WorkspaceId { get; set; } = "";
    public string HolderId { get; set; } = "";
    public long Epoch { get; set; }
    public string Scope { get; set; } = "";

    public static IRpcSerializer<HostedLeaseReleaseDto> Serializer { get; } = new HostedLeaseReleaseDto__Serializer(); private sealed class HostedLeaseReleaseDto__Serializer : IRpcSerializer<HostedLeaseReleaseDto> { public RpcBuffer Serialize(HostedLeaseReleaseDto value) { var w = new FlatBufferWriter(); WriteFields(w, value); return w.Finish(4); } public void WriteFields(FlatBufferWriter writer, HostedLeaseReleaseDto value) { writer.WriteString(0, value.WorkspaceId); writer.WriteString(1, value.HolderId); writer.WriteLong(2, value.Epoch); writer.WriteString(3, value.Scope); } public HostedLeaseReleaseDto Deserialize(FlatBufferReader reader) { return new HostedLeaseReleaseDto { WorkspaceId = reader.ReadString(0)!, HolderId = reader.ReadString(1)!, Epoch = reader.ReadLong(2), Scope = reader.ReadString(3)! }; } } }

/// <summary>
/// Lease state returned to a caller: the acquisition flag, epoch, holder ids, an expiry value and
/// the scope. Acquired is a plain bool, so every other field is still written and read when it is
/// false.
/// </summary>
public class HostedLeaseDto : IRpcSerializable<HostedLeaseDto>
{
    public bool Acquired { get; set; }
    public long Epoch { get; set; }
    public string HolderId { get; set; } = "";
    public string HolderUserId { get; set; } = "";
    public long ExpiresAtTicks { get; set; }
    public string Scope { get; set; } = "";

    /// <summary>
    /// Mixes bool, long and string slots in one table: 0 Acquired, 1 Epoch, 2 HolderId, 3
    /// HolderUserId, 4 ExpiresAtTicks, 5 Scope, closed with Finish(6). ExpiresAtTicks travels as a
    /// raw long with no conversion on either side.
    /// </summary>
    public static IRpcSerializer<HostedLeaseDto> Serializer { get; } = new HostedLeaseDto__Serializer(); private sealed class HostedLeaseDto__Serializer : IRpcSerializer<HostedLeaseDto> { public RpcBuffer Serialize(HostedLeaseDto value) { var w = new FlatBufferWriter(); WriteFields(w, value); return w.Finish(6); } public void WriteFields(FlatBufferWriter writer, HostedLeaseDto value) { writer.WriteBool(0, value.Acquired); writer.WriteLong(1, value.Epoch); writer.WriteString(2, value.HolderId); writer.WriteString(3, value.HolderUserId); writer.WriteLong(4, value.ExpiresAtTicks); writer.WriteString(5, value.Scope); } public HostedLeaseDto Deserialize(FlatBufferReader reader) { return new HostedLeaseDto { Acquired = reader.ReadBool(0), Epoch = reader.ReadLong(1), HolderId = reader.ReadString(2)!, HolderUserId = reader.ReadString(3)!, ExpiresAtTicks = reader.ReadLong(4), Scope = reader.ReadString(5)! }; } } }

/// <summary>
/// One team entry inside a match, nested as a table within the Teams vector of both HostedMatchDto
/// and HostedMatchCommandDto.
/// </summary>
public class HostedMatchTeamDto : IRpcSerializable<HostedMatchTeamDto>
{
    public long TeamId { get; set; }
    /// <summary>
    /// Defaults to -1 only for instances built in code. Deserialize always assigns the int read
    /// from slot 1, so the -1 survives a round trip only if it was written.
    /// </summary>
    public int StagePosition { get; set; } = -1;

    /// <summary>
    /// WriteFields is public because parent serializers call it for each element inside
    /// WriteTableVector. That places the team's two slots in the parent's buffer instead of
    /// finishing a separate one, as Serialize would.
    /// </summary>
    public static IRpcSerializer<HostedMatchTeamDto> Serializer { get; } = new HostedMatchTeamDto__Serializer(); private sealed class HostedMatchTeamDto__Serializer : IRpcSerializer<HostedMatchTeamDto> { public RpcBuffer Serialize(HostedMatchTeamDto value) { var w = new FlatBufferWriter(); WriteFields(w, value); return w.Finish(2); } public void WriteFields(FlatBufferWriter writer, HostedMatchTeamDto value) { writer.WriteLong(0, value.TeamId); writer.WriteInt(1, value.StagePosition); } public HostedMatchTeamDto Deserialize(FlatBufferReader reader) { return new HostedMatchTeamDto { TeamId = reader.ReadLong(0), StagePosition = reader.ReadInt(1) }; } } }

/// <summary>
/// Full match record, including state such as WinnerId, IsActive, LifecycleState, Revision and
/// IsDeleted that the command form does not carry.
/// </summary>
public class HostedMatchDto : IRpcSerializable<HostedMatchDto>
{
    public string WorkspaceId { get; set; } = "";
    public long MatchId { get; set; }
    public long SeasonId { get; set; }
    public long WinnerId { get; set; }
    public bool IsActive { get; set; }
    public int BestOf { get; set; }
    public long NextMatchId { get; set; }
    public long WinnerNextMatchId { get; set; }
    public long LoserNextMatchId { get; set; }
    public string Name { get; set; } = "";
    public long DateTicks { get; set; }
    /// <summary>
    /// Enums travel as ints: WriteFields casts to int and Deserialize casts back without checking.
    /// An int with no matching member therefore becomes an unnamed enum value rather than an error.
    /// </summary>
    public HostedMatchLifecycle LifecycleState { get; set; }
    public HostedRuleSet RuleSet { get; set; }
    public bool OnStage { get; set; }
    /// <summary>
    /// Deserialize replaces a null vector from slot 14 with an empty list, so code reading a
    /// deserialized match can iterate Teams without a null check.
    /// </summary>
    public IList<HostedMatchTeamDto> Teams { get; set; } = new List<HostedMatchTeamDto>();
    public long Revision { get; set; }
    public bool IsDeleted { get; set; }

    /// <summary>
    /// Uses seventeen slots, 0 to 16, in declaration order, and Finish(17) must match. Teams
    /// occupies slot 14 as a vector of nested team tables, each written with HostedMatchTeamDto's
    /// WriteFields and read with its Deserialize.
    /// </summary>
    public static IRpcSerializer<HostedMatchDto> Serializer { get; } = new HostedMatchDto__Serializer(); private sealed class HostedMatchDto__Serializer : IRpcSerializer<HostedMatchDto> { public RpcBuffer Serialize(HostedMatchDto value) { var w = new FlatBufferWriter(); WriteFields(w, value); return w.Finish(17); } public void WriteFields(FlatBufferWriter writer, HostedMatchDto value) { writer.WriteString(0, value.WorkspaceId); writer.WriteLong(1, value.MatchId); writer.WriteLong(2, value.SeasonId); writer.WriteLong(3, value.WinnerId); writer.WriteBool(4, value.IsActive); writer.WriteInt(5, value.BestOf); writer.WriteLong(6, value.NextMatchId); writer.WriteLong(7, value.WinnerNextMatchId); writer.WriteLong(8, value.LoserNextMatchId); writer.WriteString(9, value.Name); writer.WriteLong(10, value.DateTicks); writer.WriteInt(11, (int)value.LifecycleState); writer.WriteInt(12, (int)value.RuleSet); writer.WriteBool(13, value.OnStage); writer.WriteTableVector(14, value.Teams, (w, v) => HostedMatchTeamDto.Serializer.WriteFields(w, v)); writer.WriteLong(15, value.Revision); writer.WriteBool(16, value.IsDeleted); } public HostedMatchDto Deserialize(FlatBufferReader reader) { return new HostedMatchDto { WorkspaceId = reader.ReadString(0)!, MatchId = reader.ReadLong(1), SeasonId = reader.ReadLong(2), WinnerId = reader.ReadLong(3), IsActive = reader.ReadBool(4), BestOf = reader.ReadInt(5), NextMatchId = reader.ReadLong(6), WinnerNextMatchId = reader.ReadLong(7), LoserNextMatchId = reader.ReadLong(8), Name = reader.ReadString(9)!, DateTicks = reader.ReadLong(10), LifecycleState = (HostedMatchLifecycle)reader.ReadInt(11), RuleSet = (HostedRuleSet)reader.ReadInt(12), OnStage = reader.ReadBool(13), Teams = reader.ReadTableVector(14, r => HostedMatchTeamDto.Serializer.Deserialize(r)) ?? new List<HostedMatchTeamDto>(), Revision = reader.ReadLong(15), IsDeleted = reader.ReadBool(16) }; } } }

/// <summary>
/// Request form of a match. It adds IdempotencyKey and ExpectedRevision in slots 1 and 2 and drops
/// the record-only fields, so slot numbers differ from HostedMatchDto; for example, Name is slot 6
/// here and slot 9 there.
/// </summary>
public class HostedMatchCommandDto : IRpcSerializable<HostedMatchCommandDto>
{
    public string WorkspaceId { get; set; } = "";
    public string IdempotencyKey { get; set; } = "";
    /// <summary>
    /// Starts at -1 rather than 0. The serializer sends it as-is in slot 2 and reads it back as-is,
    /// with no special handling of the -1.
    /// </summary>
    public long ExpectedRevision { get; set; } = -1;
    public long MatchId { get; set; }
    public long SeasonId { get; set; }
    /// <summary>
    /// Defaults to 1 only for commands built in code; after Deserialize it holds whatever int slot
    /// 5 yields.
    /// </summary>
    public int BestOf { get; set; } = 1;
    public string Name { get; set; } = "";
    public long DateTicks { get; set; }
    public HostedRuleSet RuleSet { get; set; }
    public bool OnStage { get; set; }
    public long NextMatchId { get; set; }
    public long WinnerNextMatchId { get; set; }
    public long LoserNextMatchId { get; set; }
    public IList<HostedMatchTeamDto> Teams { get; set; } = new List<HostedMatchTeamDto>();

    /// <summary>
    /// Closes fourteen slots with Finish(14). RuleSet goes out as an int in slot 8 and Teams as a
    /// nested vector in slot 13, which Deserialize turns into an empty list when the reader returns
    /// null.
    /// </summary>
    public static IRpcSerializer<HostedMatchCommandDto> Serializer { get; } = new HostedMatchCommandDto__Serializer(); private sealed class HostedMatchCommandDto__Serializer : IRpcSerializer<HostedMatchCommandDto> { public RpcBuffer Serialize(HostedMatchCommandDto value) { var w = new FlatBufferWriter(); WriteFields(w, value); return w.Finish(14); } public void WriteFields(FlatBufferWriter writer, HostedMatchCommandDto value) { writer.WriteString(0, value.WorkspaceId); writer.WriteString(1, value.IdempotencyKey); writer.WriteLong(2, value.ExpectedRevision); writer.WriteLong(3, value.MatchId); writer.WriteLong(4, value.SeasonId); writer.WriteInt(5, value.BestOf); writer.WriteString(6, value.Name); writer.WriteLong(7, value.DateTicks); writer.WriteInt(8, (int)value.RuleSet); writer.WriteBool(9, value.OnStage); writer.WriteLong(10, value.NextMatchId); writer.WriteLong(11, value.WinnerNextMatchId); writer.WriteLong(12, value.LoserNextMatchId); writer.WriteTableVector(13, value.Teams, (w, v) => HostedMatchTeamDto.Serializer.WriteFields(w, v)); } public HostedMatchCommandDto Deserialize(FlatBufferReader reader) { return new HostedMatchCommandDto { WorkspaceId = reader.ReadString(0)!, IdempotencyKey = reader.ReadString(1)!, ExpectedRevision = reader.ReadLong(2), MatchId = reader.ReadLong(3), SeasonId = reader.ReadLong(4), BestOf = reader.ReadInt(5), Name = reader.ReadString(6)!, DateTicks = reader.ReadLong(7), RuleSet = (HostedRuleSet)reader.ReadInt(8), OnStage = reader.ReadBool(9), NextMatchId = reader.ReadLong(10), WinnerNextMatchId = reader.ReadLong(11), LoserNextMatchId = reader.ReadLong(12), Teams = reader.ReadTableVector(13, r => HostedMatchTeamDto.Serializer.Deserialize(r)) ?? new List<HostedMatchTeamDto>() }; } } }

/// <summary>
/// Delete request naming one match. Its slot order is workspace, idempotency key, expected
/// revision, match id.
/// </summary>
public class HostedMatchDeleteArgsDto : IRpcSerializable<HostedMatchDeleteArgsDto>
{
    public string WorkspaceId { get; set; } = "";
    public string IdempotencyKey { get; set; } = "";
    public long ExpectedRevision { get; set; } = -1;
    public long MatchId { get; set; }

    /// <summary>
    /// Slots 0 and 1 are strings and slots 2 and 3 are longs. The layout matches
    /// HostedMemberDeleteArgsDto and differs only in which id the last slot names.
    /// </summary>
    public static IRpcSerializer<HostedMatchDeleteArgsDto> Serializer { get; } = new HostedMatchDeleteArgsDto__Serializer(); private sealed class HostedMatchDeleteArgsDto__Serializer : IRpcSerializer<HostedMatchDeleteArgsDto> { public RpcBuffer Serialize(HostedMatchDeleteArgsDto value) { var w = new FlatBufferWriter(); WriteFields(w, value); return w.Finish(4); } public void WriteFields(FlatBufferWriter writer, HostedMatchDeleteArgsDto value) { writer.WriteString(0, value.WorkspaceId); writer.WriteString(1, value.IdempotencyKey); writer.WriteLong(2, value.ExpectedRevision); writer.WriteLong(3, value.MatchId); } public HostedMatchDeleteArgsDto Deserialize(FlatBufferReader reader) { return new HostedMatchDeleteArgsDto { WorkspaceId = reader.ReadString(0)!, IdempotencyKey = reader.ReadString(1)!, ExpectedRevision = reader.ReadLong(2), MatchId = reader.ReadLong(3) }; } } }

/// <summary>
/// Activation request with no ExpectedRevision, so MatchId sits in slot 2 instead of slot 3 as in
/// the delete request.
/// </summary>
public class HostedMatchActivateDto : IRpcSerializable<HostedMatchActivateDto>
{
    public string WorkspaceId { get; set; } = "";
    public string IdempotencyKey { get; set; } = "";
    public long MatchId { get; set; }

    public static IRpcSerializer<HostedMatchActivateDto> Serializer { get; } = new HostedMatchActivateDto__Serializer(); private sealed class HostedMatchActivateDto__Serializer : IRpcSerializer<HostedMatchActivateDto> { public RpcBuffer Serialize(HostedMatchActivateDto value) { var w = new FlatBufferWriter(); WriteFields(w, value); return w.Finish(3); } public void WriteFields(FlatBufferWriter writer, HostedMatchActivateDto value) { writer.WriteString(0, value.WorkspaceId); writer.WriteString(1, value.IdempotencyKey); writer.WriteLong(2, value.MatchId); } public HostedMatchActivateDto Deserialize(FlatBufferReader reader) { return new HostedMatchActivateDto { WorkspaceId = reader.ReadString(0)!, IdempotencyKey = reader.ReadString(1)!, MatchId = reader.ReadLong(2) }; } } }

/// <summary>
/// Wraps a vector of full match tables in slot 0, so each element carries its own nested Teams
/// vector.
/// </summary>
public class HostedMatchListDto : IRpcSerializable<HostedMatchListDto>
{
    public IList<HostedMatchDto> Matches { get; set; } = new List<HostedMatchDto>();

    /// <summary>
    /// Elements are written through HostedMatchDto's WriteFields and read through its Deserialize,
    /// so changes to the match layout reach this list without edits here. A null vector reads back
    /// as an empty list.
    /// </summary>
    public static IRpcSerializer<HostedMatchListDto> Serializer { get; } = new HostedMatchListDto__Serializer(); private sealed class HostedMatchListDto__Serializer : IRpcSerializer<HostedMatchListDto> { public RpcBuffer Serialize(HostedMatchListDto value) { var w = new FlatBufferWriter(); WriteFields(w, value); return w.Finish(1); } public void WriteFields(FlatBufferWriter writer, HostedMatchListDto value) { writer.WriteTableVector(0, value.Matches, (w, v) => HostedMatchDto.Serializer.WriteFields(w, v)); } public HostedMatchListDto Deserialize(FlatBufferReader reader) { return new HostedMatchListDto { Matches = reader.ReadTableVector(0, r => HostedMatchDto.Serializer.Deserialize(r)) ?? new List<HostedMatchDto>() }; } } }

/// <summary>
/// Full team-member record across fifteen slots, including Revision and IsDeleted, which the
/// command form lacks.
/// </summary>
public class HostedMemberDto : IRpcSerializable<HostedMemberDto>
{
    public string WorkspaceId { get; set; } = "";
    public long MemberId { get; set; }
    public long TeamId { get; set; }
    public string Alias { get; set; } = "";
    public string Puuid { get; set; } = "";
    /// <summary>
    /// Defaults to true only for instances built in code; a deserialized member takes the bool read
    /// from slot 5 instead.
    /// </summary>
    public bool IsActive { get; set; } = true;
    public string Tag { get; set; } = "";
    public string IconAssetId { get; set; } = "";
    public HostedTeamMemberRole Role { get; set; }
    public string FamilyName { get; set; } = "";
    public string GivenName { get; set; } = "";
    public string DisplayName { get; set; } = "";
    public string VideoStreamUrl { get; set; } = "";
    public long Revision { get; set; }
    public bool IsDeleted { get; set; }

    /// <summary>
    /// Role is sent as an int in slot 8 and cast back unchecked. Revision and IsDeleted occupy the
    /// last two slots, 13 and 14, under Finish(15).
    /// </summary>
    public static IRpcSerializer<HostedMemberDto> Serializer { get; } = new HostedMemberDto__Serializer(); private sealed class HostedMemberDto__Serializer : IRpcSerializer<HostedMemberDto> { public RpcBuffer Serialize(HostedMemberDto value) { var w = new FlatBufferWriter(); WriteFields(w, value); return w.Finish(15); } public void WriteFields(FlatBufferWriter writer, HostedMemberDto value) { writer.WriteString(0, value.WorkspaceId); writer.WriteLong(1, value.MemberId); writer.WriteLong(2, value.TeamId); writer.WriteString(3, value.Alias); writer.WriteString(4, value.Puuid); writer.WriteBool(5, value.IsActive); writer.WriteString(6, value.Tag); writer.WriteString(7, value.IconAssetId); writer.WriteInt(8, (int)value.Role); writer.WriteString(9, value.FamilyName); writer.WriteString(10, value.GivenName); writer.WriteString(11, value.DisplayName); writer.WriteString(12, value.VideoStreamUrl); writer.WriteLong(13, value.Revision); writer.WriteBool(14, value.IsDeleted); } public HostedMemberDto Deserialize(FlatBufferReader reader) { return new HostedMemberDto { WorkspaceId = reader.ReadString(0)!, MemberId = reader.ReadLong(1), TeamId = reader.ReadLong(2), Alias = reader.ReadString(3)!, Puuid = reader.ReadString(4)!, IsActive = reader.ReadBool(5), Tag = reader.ReadString(6)!, IconAssetId = reader.ReadString(7)!, Role = (HostedTeamMemberRole)reader.ReadInt(8), FamilyName = reader.ReadString(9)!, GivenName = reader.ReadString(10)!, DisplayName = reader.ReadString(11)!, VideoStreamUrl = reader.ReadString(12)!, Revision = reader.ReadLong(13), IsDeleted = reader.ReadBool(14) }; } } }

/// <summary>
/// Request form of a member. It has the same slot count as HostedMemberDto but a different layout,
/// with IdempotencyKey and ExpectedRevision in slots 1 and 2 and no Revision or IsDeleted. Bytes
/// written by one serializer would therefore be misread by the other.
/// </summary>
public class HostedMemberCommandDto : IRpcSerializable<HostedMemberCommandDto>
{
    public string WorkspaceId { get; set; } = "";
    public string IdempotencyKey { get; set; } = "";
    public long ExpectedRevision { get; set; } = -1;
    public long MemberId { get; set; }
    public long TeamId { get; set; }
    public string Alias { get; set; } = "";
    public string Puuid { get; set; } = "";
    public bool IsActive { get; set; } = true;
    public string Tag { get; set; } = "";
    public string IconAssetId { get; set; } = "";
    public HostedTeamMemberRole Role { get; set; }
    public string FamilyName { get; set; } = "";
    public string GivenName { get; set; } = "";
    public string DisplayName { get; set; } = "";
    public string VideoStreamUrl { get; set; } = "";

    /// <summary>
    /// Every property shared with HostedMemberDto sits two slots higher here, for example Role at
    /// 10 instead of 8 and VideoStreamUrl at 14 instead of 12. Finish(15) still covers slots 0 to
    /// 14.
    /// </summary>
    public static IRpcSerializer<HostedMemberCommandDto> Serializer { get; } = new HostedMemberCommandDto__Serializer(); private sealed class HostedMemberCommandDto__Serializer : IRpcSerializer<HostedMemberCommandDto> { public RpcBuffer Serialize(HostedMemberCommandDto value) { var w = new FlatBufferWriter(); WriteFields(w, value); return w.Finish(15); } public void WriteFields(FlatBufferWriter writer, HostedMemberCommandDto value) { writer.WriteString(0, value.WorkspaceId); writer.WriteString(1, value.IdempotencyKey); writer.WriteLong(2, value.ExpectedRevision); writer.WriteLong(3, value.MemberId); writer.WriteLong(4, value.TeamId); writer.WriteString(5, value.Alias); writer.WriteString(6, value.Puuid); writer.WriteBool(7, value.IsActive); writer.WriteString(8, value.Tag); writer.WriteString(9, value.IconAssetId); writer.WriteInt(10, (int)value.Role); writer.WriteString(11, value.FamilyName); writer.WriteString(12, value.GivenName); writer.WriteString(13, value.DisplayName); writer.WriteString(14, value.VideoStreamUrl); } public HostedMemberCommandDto Deserialize(FlatBufferReader reader) { return new HostedMemberCommandDto { WorkspaceId = reader.ReadString(0)!, IdempotencyKey = reader.ReadString(1)!, ExpectedRevision = reader.ReadLong(2), MemberId = reader.ReadLong(3), TeamId = reader.ReadLong(4), Alias = reader.ReadString(5)!, Puuid = reader.ReadString(6)!, IsActive = reader.ReadBool(7), Tag = reader.ReadString(8)!, IconAssetId = reader.ReadString(9)!, Role = (HostedTeamMemberRole)reader.ReadInt(10), FamilyName = reader.ReadString(11)!, GivenName = reader.ReadString(12)!, DisplayName = reader.ReadString(13)!, VideoStreamUrl = reader.ReadString(14)! }; } } }

/// <summary>
/// Delete request for one member that mirrors HostedMatchDeleteArgsDto slot for slot, with MemberId
/// in slot 3.
/// </summary>
public class HostedMemberDeleteArgsDto : IRpcSerializable<HostedMemberDeleteArgsDto>
{
    public string WorkspaceId { get; set; } = "";
    public string IdempotencyKey { get; set; } = "";
    public long ExpectedRevision { get; set; } = -1;
    public long MemberId { get; set; }

    public static IRpcSerializer<HostedMemberDeleteArgsDto> Serializer { get; } = new HostedMemberDeleteArgsDto__Serializer(); private sealed class HostedMemberDeleteArgsDto__Serializer : IRpcSerializer<HostedMemberDeleteArgsDto> { public RpcBuffer Serialize(HostedMemberDeleteArgsDto value) { var w = new FlatBufferWriter(); WriteFields(w, value); return w.Finish(4); } public void WriteFields(FlatBufferWriter writer, HostedMemberDeleteArgsDto value) { writer.WriteString(0, value.WorkspaceId); writer.WriteString(1, value.IdempotencyKey); writer.WriteLong(2, value.ExpectedRevision); writer.WriteLong(3, value.MemberId); } public HostedMemberDeleteArgsDto Deserialize(FlatBufferReader reader) { return new HostedMemberDeleteArgsDto { WorkspaceId = reader.ReadString(0)!, IdempotencyKey = reader.ReadString(1)!, ExpectedRevision = reader.ReadLong(2), MemberId = reader.ReadLong(3) }; } } }

/// <summary>
/// Holds a vector of full member tables in slot 0, with each element going through
/// HostedMemberDto's WriteFields and Deserialize. A null vector from the reader becomes an empty
/// list.
/// </summary>
public class HostedMemberListDto : IRpcSerializable<HostedMemberListDto>
{
    public IList<HostedMemberDto> Members { get; set; } = new List<HostedMemberDto>();

    public static IRpcSerializer<HostedMemberListDto> Serializer { get; } = new HostedMemberListDto__Serializer(); private sealed class HostedMemberListDto__Serializer : IRpcSerializer<HostedMemberListDto> { public RpcBuffer Serialize(HostedMemberListDto value) { var w = new FlatBufferWriter(); WriteFields(w, value); return w.Finish(1); } public void WriteFields(FlatBufferWriter writer, HostedMemberListDto value) { writer.WriteTableVector(0, value.Members, (w, v) => HostedMemberDto.Serializer.WriteFields(w, v)); } public HostedMemberListDto Deserialize(FlatBufferReader reader) { return new HostedMemberListDto { Members = reader.ReadTableVector(0, r => HostedMemberDto.Serializer.Deserialize(r)) ?? new List<HostedMemberDto>() }; } } }
