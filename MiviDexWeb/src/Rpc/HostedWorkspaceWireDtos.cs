/*
 * Defines five RPC payload classes for hosted workspace state, a match list and workspace create
 * or delete results. Each class has one static nested serializer that maps its properties to
 * numbered FlatBuffer field slots. Serialize makes a new FlatBufferWriter, fills it through
 * WriteFields, then calls Finish. Deserialize builds a fresh instance by reading the same slot
 * numbers back. The match list reuses the match entry serializer for each element, so a change to
 * the match layout also changes what appears inside list payloads.
 */
using System.Buffers;
using MiviDex.Rpc;

namespace MiviDex.Web.Rpc;

/// <summary>
/// Status snapshot with 22 wire fields. Booleans, strings and longs are interleaved by slot number
/// rather than grouped by type, so the slot order in WriteFields and Deserialize is the contract,
/// not the property order.
/// </summary>
public class HostedWorkspaceStatusDto : IRpcSerializable<HostedWorkspaceStatusDto>
{
    public bool HostedModeActive { get; set; }
    public bool Connected { get; set; }
    public bool Authenticated { get; set; }
    public bool Entitled { get; set; }
    public string UserId { get; set; } = "";
    public string FocusedWorkspaceId { get; set; } = "";
    public string FocusedWorkspaceName { get; set; } = "";
    public string FocusedWorkspaceRole { get; set; } = "";
    public bool ReadOnly { get; set; }
    public bool Reconnecting { get; set; }
    public bool CaptureActiveSomewhere { get; set; }
    public bool ThisMachineHoldsCapture { get; set; }
    public string CaptureHolderUserId { get; set; } = "";
    public long CaptureLeaseExpiresUnix { get; set; }

    /// <summary>
    /// These properties are written at slots 14 through 19. They follow the capture fields, so
    /// inserting a property here in source does not move any existing slot.
    /// </summary>
    public long FocusedMatchId { get; set; }
    public string FocusedMatchName { get; set; } = "";
    public bool CaptureHold { get; set; }
    public bool WorkspaceEmpty { get; set; }
    public bool ImportResumable { get; set; }
    public string Error { get; set; } = "";

    /// <summary>
    /// The server reachability pair takes the last two slots, 20 and 21. These are the highest
    /// indices the Finish(22) call covers.
    /// </summary>
    public bool ServerUnreachable { get; set; }
    public string ServerError { get; set; } = "";

    /// <summary>
    /// One serializer instance is created once and shared by every caller. The nested class
    /// declares no fields, so concurrent calls share no per-call state beyond the writer or reader
    /// they are given.
    /// </summary>
    public static IRpcSerializer<HostedWorkspaceStatusDto> Serializer { get; } =
        new HostedWorkspaceStatusDto__Serializer();

    private sealed class HostedWorkspaceStatusDto__Serializer : IRpcSerializer<HostedWorkspaceStatusDto>
    {
        public RpcBuffer Serialize(HostedWorkspaceStatusDto value)
        {
            FlatBufferWriter writer = new();
            WriteFields(writer, value);
            // The argument matches the number of slots WriteFields fills, 0 through 21 making 22.
            // Every serializer in this file follows the same rule: 6, 3, 4 and 3 for the other
            // classes. A new field at slot 22 would need this number raised to keep that pattern.
            return writer.Finish(22);
        }

        /// <summary>
        /// Public because it is called through the IRpcSerializer interface. The match list relies
        /// on this for its elements, writing into a writer it does not own instead of starting a
        /// new buffer.
        /// </summary>
        public void WriteFields(FlatBufferWriter writer, HostedWorkspaceStatusDto value)
        {
            writer.WriteBool(0, value.HostedModeActive);
            writer.WriteBool(1, value.Connected);
            writer.WriteBool(2, value.Authenticated);
            writer.WriteBool(3, value.Entitled);
            writer.WriteString(4, value.UserId);
            writer.WriteString(5, value.FocusedWorkspaceId);
            writer.WriteString(6, value.FocusedWorkspaceName);
            writer.WriteString(7, value.FocusedWorkspaceRole);
            writer.WriteBool(8, value.ReadOnly);
            writer.WriteBool(9, value.Reconnecting);
            writer.WriteBool(10, value.CaptureActiveSomewhere);
            writer.WriteBool(11, value.ThisMachineHoldsCapture);
            writer.WriteString(12, value.CaptureHolderUserId);
            // Slots 13 and 14 are both 64-bit. The lease expiry and the focused match id go
            // through WriteLong, while every other non-string field here is a bool.
            writer.WriteLong(13, value.CaptureLeaseExpiresUnix);
            writer.WriteLong(14, value.FocusedMatchId);
            writer.WriteString(15, value.FocusedMatchName);
            writer.WriteBool(16, value.CaptureHold);
            writer.WriteBool(17, value.WorkspaceEmpty);
            writer.WriteBool(18, value.ImportResumable);
            writer.WriteString(19, value.Error);
            writer.WriteBool(20, value.ServerUnreachable);
            writer.WriteString(21, value.ServerError);
        }

        /// <summary>
        /// Each read must use the slot number its property was written with in WriteFields.
        /// Swapping two indices of the same type, for example 8 and 9, would still deserialize
        /// without error but silently exchange ReadOnly and Reconnecting.
        /// </summary>
        public HostedWorkspaceStatusDto Deserialize(FlatBufferReader reader) => new()
        {
            HostedModeActive = reader.ReadBool(0),
            Connected = reader.ReadBool(1),
            Authenticated = reader.ReadBool(2),
            Entitled = reader.ReadBool(3),
            UserId = reader.ReadString(4),
            FocusedWorkspaceId = reader.ReadString(5),
            FocusedWorkspaceName = reader.ReadString(6),
            FocusedWorkspaceRole = reader.ReadString(7),
            ReadOnly = reader.ReadBool(8),
            Reconnecting = reader.ReadBool(9),
            CaptureActiveSomewhere = reader.ReadBool(10),
            ThisMachineHoldsCapture = reader.ReadBool(11),
            CaptureHolderUserId = reader.ReadString(12),
            CaptureLeaseExpiresUnix = reader.ReadLong(13),
            FocusedMatchId = reader.ReadLong(14),
            FocusedMatchName = reader.ReadString(15),
            CaptureHold = reader.ReadBool(16),
            WorkspaceEmpty = reader.ReadBool(17),
            ImportResumable = reader.ReadBool(18),
            Error = reader.ReadString(19),
            ServerUnreachable = reader.ReadBool(20),
            ServerError = reader.ReadString(21),
        };
    }
}

/// <summary>
/// One match row. It is serialized either on its own through Serialize or as an element of
/// HostedWorkspaceMatchListDto through WriteFields and Deserialize alone.
/// </summary>
public class HostedWorkspaceMatchDto : IRpcSerializable<HostedWorkspaceMatchDto>
{
    public long MatchId { get; set; }
    public string Name { get; set; } = "";
    public bool Completed { get; set; }
    public bool IsFocused { get; set; }
    public bool CapturedElsewhere { get; set; }
    public string CaptureHolderUserId { get; set; } = "";

    public static IRpcSerializer<HostedWorkspaceMatchDto> Serializer { get; } =
        new HostedWorkspaceMatchDto__Serializer();

    private sealed class HostedWorkspaceMatchDto__Serializer : IRpcSerializer<HostedWorkspaceMatchDto>
    {
        public RpcBuffer Serialize(HostedWorkspaceMatchDto value)
        {
            FlatBufferWriter writer = new();
            WriteFields(writer, value);
            return writer.Finish(6);
        }

        public void WriteFields(FlatBufferWriter writer, HostedWorkspaceMatchDto value)
        {
            writer.WriteLong(0, value.MatchId);
            writer.WriteString(1, value.Name);
            writer.WriteBool(2, value.Completed);
            writer.WriteBool(3, value.IsFocused);
            writer.WriteBool(4, value.CapturedElsewhere);
            writer.WriteString(5, value.CaptureHolderUserId);
        }

        public HostedWorkspaceMatchDto Deserialize(FlatBufferReader reader) => new()
        {
            MatchId = reader.ReadLong(0),
            Name = reader.ReadString(1),
            Completed = reader.ReadBool(2),
            IsFocused = reader.ReadBool(3),
            CapturedElsewhere = reader.ReadBool(4),
            CaptureHolderUserId = reader.ReadString(5),
        };
    }
}

public class HostedWorkspaceMatchListDto : IRpcSerializable<HostedWorkspaceMatchListDto>
{
    public bool Available { get; set; }
    /// <summary>
    /// Starts as an empty list, so a freshly constructed instance can be serialized without a null
    /// check on Matches.
    /// </summary>
    public IList<HostedWorkspaceMatchDto> Matches { get; set; } = new List<HostedWorkspaceMatchDto>();
    /// <summary>
    /// Slot 2 comes after the vector at slot 1. The reader locates it by index, so the vector's
    /// length does not affect where this long is found.
    /// </summary>
    public long FocusedMatchId { get; set; }

    public static IRpcSerializer<HostedWorkspaceMatchListDto> Serializer { get; } =
        new HostedWorkspaceMatchListDto__Serializer();

    private sealed class HostedWorkspaceMatchListDto__Serializer : IRpcSerializer<HostedWorkspaceMatchListDto>
    {
        public RpcBuffer Serialize(HostedWorkspaceMatchListDto value)
        {
            FlatBufferWriter writer = new();
            WriteFields(writer, value);
            // Three slots: the availability flag, the match vector and the focused id.
            return writer.Finish(3);
        }

        public void WriteFields(FlatBufferWriter writer, HostedWorkspaceMatchListDto value)
        {
            writer.WriteBool(0, value.Available);
            // Each list element is written as a nested table using the match serializer's six
            // slots. The lambda is static, so it captures nothing and only forwards the writer and
            // element.
            writer.WriteTableVector(1, value.Matches, static (w, v) => HostedWorkspaceMatchDto.Serializer.WriteFields(w, v));
            writer.WriteLong(2, value.FocusedMatchId);
        }

        /// <summary>
        /// When ReadTableVector yields null, Matches falls back to a new empty list. After
        /// deserialization Matches is therefore never null, even if the sender omitted slot 1.
        /// </summary>
        public HostedWorkspaceMatchListDto Deserialize(FlatBufferReader reader) => new()
        {
            Available = reader.ReadBool(0),
            Matches = reader.ReadTableVector(1, static r => HostedWorkspaceMatchDto.Serializer.Deserialize(r)) ?? new List<HostedWorkspaceMatchDto>(),
            FocusedMatchId = reader.ReadLong(2),
        };
    }
}

/// <summary>
/// The creation outcome uses four slots. WorkspaceId and Name sit at 2 and 3, after the success
/// flag and error text.
/// </summary>
public class HostedWorkspaceCreateResultDto : IRpcSerializable<HostedWorkspaceCreateResultDto>
{
    public bool Success { get; set; }
    public string Error { get; set; } = "";
    public string WorkspaceId { get; set; } = "";
    public string Name { get; set; } = "";

    public static IRpcSerializer<HostedWorkspaceCreateResultDto> Serializer { get; } =
        new HostedWorkspaceCreateResultDto__Serializer();

    private sealed class HostedWorkspaceCreateResultDto__Serializer : IRpcSerializer<HostedWorkspaceCreateResultDto>
    {
        public RpcBuffer Serialize(HostedWorkspaceCreateResultDto value)
        {
            FlatBufferWriter writer = new();
            WriteFields(writer, value);
            return writer.Finish(4);
        }

        public void WriteFields(FlatBufferWriter writer, HostedWorkspaceCreateResultDto value)
        {
            writer.WriteBool(0, value.Success);
            writer.WriteString(1, value.Error);
            writer.WriteString(2, value.WorkspaceId);
            writer.WriteString(3, value.Name);
        }

        public HostedWorkspaceCreateResultDto Deserialize(FlatBufferReader reader) => new()
        {
            Success = reader.ReadBool(0),
            Error = reader.ReadString(1),
            WorkspaceId = reader.ReadString(2),
            Name = reader.ReadString(3),
        };
    }
}

/// <summary>
/// Shares slots 0 to 2 with the create result: Success, Error and WorkspaceId at the same indices.
/// It stops there with no Name slot, which is why Finish gets 3 instead of 4.
/// </summary>
public class HostedWorkspaceDeleteResultDto : IRpcSerializable<HostedWorkspaceDeleteResultDto>
{
    public bool Success { get; set; }
    public string Error { get; set; } = "";
    public string WorkspaceId { get; set; } = "";

    public static IRpcSerializer<HostedWorkspaceDeleteResultDto> Serializer { get; } =
        new HostedWorkspaceDeleteResultDto__Serializer();

    private sealed class HostedWorkspaceDeleteResultDto__Serializer : IRpcSerializer<HostedWorkspaceDeleteResultDto>
    {
        public RpcBuffer Serialize(HostedWorkspaceDeleteResultDto value)
        {
            FlatBufferWriter writer = new();
            WriteFields(writer, value);
            // Three slots, 0 through 2, matching the three writes below.
            return writer.Finish(3);
        }

        public void WriteFields(FlatBufferWriter writer, HostedWorkspaceDeleteResultDto value)
        {
            writer.WriteBool(0, value.Success);
            writer.WriteString(1, value.Error);
            writer.WriteString(2, value.WorkspaceId);
        }

        public HostedWorkspaceDeleteResultDto Deserialize(FlatBufferReader reader) => new()
        {
            Success = reader.ReadBool(0),
            Error = reader.ReadString(1),
            WorkspaceId = reader.ReadString(2),
        };
    }
}
