/*
 * Defines one argument class per RPC method: a plain property bag with a nested serializer that
 * turns it into a flat buffer and back. Serialize makes a new FlatBufferWriter, hands it to
 * WriteFields, and closes the buffer with Finish, passing the number of field slots. Deserialize
 * rebuilds the object by reading the same slots from a FlatBufferReader. Each property is tied to
 * a fixed zero-based slot index and a typed write and read call, and both sides of a type must
 * agree on index and type for a value to survive a round trip. The serializers hold no fields, so
 * the one static instance per class serves every call.
 */
using MiviDex.Rpc;

namespace MiviDex.Web.Rpc.Generated
{
  /// <summary>
  /// Carries a single string in slot 0. The serializer passes the text through as is and neither
  /// parses nor checks what it contains.
  /// </summary>
  public sealed class SetTrack_Args : IRpcSerializable<SetTrack_Args>
  {
    /// <summary>
    /// The null! initializer only quiets nullable analysis. A fresh instance really holds null here
    /// until the caller or Deserialize assigns a value.
    /// </summary>
    public string RequestB64 { get; set; } = null!;

    /// <summary>
    /// Built once, when the class is first used, and shared by all callers. This works because the
    /// nested serializer keeps nothing between calls.
    /// </summary>
    public static IRpcSerializer<SetTrack_Args> Serializer { get; } = new SetTrack_Args__Serializer();

    private sealed class SetTrack_Args__Serializer : IRpcSerializer<SetTrack_Args>
    {
      /// <summary>
      /// Every call starts a new writer, so nothing from an earlier Serialize call can leak into
      /// this buffer.
      /// </summary>
      public RpcBuffer Serialize(SetTrack_Args value)
      {
        var writer = new FlatBufferWriter();
        WriteFields(writer, value);
        // The 1 handed to Finish equals the number of slots WriteFields fills. Adding a property
        // means adding a new slot index and raising this count in the same change.
        return writer.Finish(1);
      }

      /// <summary>
      /// Kept apart from Serialize so the field writes can target a writer the caller already owns.
      /// It never calls Finish, which stays the job of whoever created the writer.
      /// </summary>
      public void WriteFields(FlatBufferWriter writer, SetTrack_Args value)
      {
        writer.WriteString(0, value.RequestB64);
      }

      public SetTrack_Args Deserialize(FlatBufferReader reader)
      {
        var value = new SetTrack_Args();
        // The index must match the one used in WriteFields; reading any other index would not
        // return this property.
        value.RequestB64 = reader.ReadString(0);
        return value;
      }
    }
  }

  /// <summary>
  /// Has the same one-string layout as SetTrack_Args, but it is a separate type with its own
  /// serializer, so either layout can change without touching the other.
  /// </summary>
  public sealed class SetPropStyle_Args : IRpcSerializable<SetPropStyle_Args>
  {
    public string RequestB64 { get; set; } = null!;

    public static IRpcSerializer<SetPropStyle_Args> Serializer { get; } = new SetPropStyle_Args__Serializer();

    private sealed class SetPropStyle_Args__Serializer : IRpcSerializer<SetPropStyle_Args>
    {
      public RpcBuffer Serialize(SetPropStyle_Args value)
      {
        var writer = new FlatBufferWriter();
        WriteFields(writer, value);
        return writer.Finish(1);
      }

      public void WriteFields(FlatBufferWriter writer, SetPropStyle_Args value)
      {
        writer.WriteString(0, value.RequestB64);
      }

      public SetPropStyle_Args Deserialize(FlatBufferReader reader)
      {
        var value = new SetPropStyle_Args();
        value.RequestB64 = reader.ReadString(0);
        return value;
      }
    }
  }

  /// <summary>
  /// Two strings and two bytes fill slots 0 to 3, which is why Finish receives 4 rather than the
  /// count of strings alone.
  /// </summary>
  public sealed class SetPlayerBinding_Args : IRpcSerializable<SetPlayerBinding_Args>
  {
    public string Id { get; set; } = null!;

    public string PropId { get; set; } = null!;

    /// <summary>
    /// Being a byte, this can only carry 0 to 255. An int must be cast explicitly before
    /// assignment, and in unchecked code the cast keeps only the low 8 bits, so 256 arrives as 0
    /// and 300 as 44.
    /// </summary>
    public byte TeamSlot { get; set; }

    public byte PlayerSlot { get; set; }

    public static IRpcSerializer<SetPlayerBinding_Args> Serializer { get; } = new SetPlayerBinding_Args__Serializer();

    private sealed class SetPlayerBinding_Args__Serializer : IRpcSerializer<SetPlayerBinding_Args>
    {
      public RpcBuffer Serialize(SetPlayerBinding_Args value)
      {
        var writer = new FlatBufferWriter();
        WriteFields(writer, value);
        return writer.Finish(4);
      }

      /// <summary>
      /// Writes follow slot order: Id in 0, PropId in 1, then TeamSlot in 2 and PlayerSlot in 3.
      /// Both bytes share a type, so swapping their indices here but not in Deserialize would
      /// compile and run, yet exchange team and player on the reading side.
      /// </summary>
      public void WriteFields(FlatBufferWriter writer, SetPlayerBinding_Args value)
      {
        writer.WriteString(0, value.Id);
        writer.WriteString(1, value.PropId);
        writer.WriteByte(2, value.TeamSlot);
        writer.WriteByte(3, value.PlayerSlot);
      }

      public SetPlayerBinding_Args Deserialize(FlatBufferReader reader)
      {
        var value = new SetPlayerBinding_Args();
        value.Id = reader.ReadString(0);
        value.PropId = reader.ReadString(1);
        value.TeamSlot = reader.ReadByte(2);
        value.PlayerSlot = reader.ReadByte(3);
        return value;
      }
    }
  }

  /// <summary>
  /// Id goes in slot 0 and SequenceName in slot 1, both strings, giving Finish a count of 2.
  /// </summary>
  public sealed class SetCameraSequence_Args : IRpcSerializable<SetCameraSequence_Args>
  {
    public string Id { get; set; } = null!;

    public string SequenceName { get; set; } = null!;

    public static IRpcSerializer<SetCameraSequence_Args> Serializer { get; } = new SetCameraSequence_Args__Serializer();

    private sealed class SetCameraSequence_Args__Serializer : IRpcSerializer<SetCameraSequence_Args>
    {
      public RpcBuffer Serialize(SetCameraSequence_Args value)
      {
        var writer = new FlatBufferWriter();
        WriteFields(writer, value);
        return writer.Finish(2);
      }

      public void WriteFields(FlatBufferWriter writer, SetCameraSequence_Args value)
      {
        writer.WriteString(0, value.Id);
        writer.WriteString(1, value.SequenceName);
      }

      public SetCameraSequence_Args Deserialize(FlatBufferReader reader)
      {
        var value = new SetCameraSequence_Args();
        value.Id = reader.ReadString(0);
        value.SequenceName = reader.ReadString(1);
        return value;
      }
    }
  }

  /// <summary>
  /// A single Name string in slot 0. The layout matches CreateSequence_Args and
  /// DeleteSequence_Args, but each class keeps its own serializer.
  /// </summary>
  public sealed class GetSequence_Args : IRpcSerializable<GetSequence_Args>
  {
    public string Name { get; set; } = null!;

    public static IRpcSerializer<GetSequence_Args> Serializer { get; } = new GetSequence_Args__Serializer();

    private sealed class GetSequence_Args__Serializer : IRpcSerializer<GetSequence_Args>
    {
      public RpcBuffer Serialize(GetSequence_Args value)
      {
        var writer = new FlatBufferWriter();
        WriteFields(writer, value);
        return writer.Finish(1);
      }

      public void WriteFields(FlatBufferWriter writer, GetSequence_Args value)
      {
        writer.WriteString(0, value.Name);
      }

      public GetSequence_Args Deserialize(FlatBufferReader reader)
      {
        var value = new GetSequence_Args();
        value.Name = reader.ReadString(0);
        return value;
      }
    }
  }

  /// <summary>
  /// Same one-string shape as GetSequence_Args. Only the class identity tells the two requests
  /// apart, since the buffers they produce have identical layouts.
  /// </summary>
  public sealed class CreateSequence_Args : IRpcSerializable<CreateSequence_Args>
  {
    public string Name { get; set; } = null!;

    public static IRpcSerializer<CreateSequence_Args> Serializer { get; } = new CreateSequence_Args__Serializer();

    private sealed class CreateSequence_Args__Serializer : IRpcSerializer<CreateSequence_Args>
    {
      public RpcBuffer Serialize(CreateSequence_Args value)
      {
        var writer = new FlatBufferWriter();
        WriteFields(writer, value);
        return writer.Finish(1);
      }

      public void WriteFields(FlatBufferWriter writer, CreateSequence_Args value)
      {
        writer.WriteString(0, value.Name);
      }

      public CreateSequence_Args Deserialize(FlatBufferReader reader)
      {
        var value = new CreateSequence_Args();
        value.Name = reader.ReadString(0);
        return value;
      }
    }
  }

  /// <summary>
  /// Two strings are followed by two single-precision floats in slots 2 and 3. SequenceJson travels
  /// as raw text, and nothing here checks that it parses.
  /// </summary>
  public sealed class ImportSequence_Args : IRpcSerializable<ImportSequence_Args>
  {
    public string Name { get; set; } = null!;

    public string SequenceJson { get; set; } = null!;

    public float SkyboxRotation { get; set; }

    public float SkyboxOffset { get; set; }

    public static IRpcSerializer<ImportSequence_Args> Serializer { get; } = new ImportSequence_Args__Serializer();

    private sealed class ImportSequence_Args__Serializer : IRpcSerializer<ImportSequence_Args>
    {
      public RpcBuffer Serialize(ImportSequence_Args value)
      {
        var writer = new FlatBufferWriter();
        WriteFields(writer, value);
        return writer.Finish(4);
      }

      public void WriteFields(FlatBufferWriter writer, ImportSequence_Args value)
      {
        writer.WriteString(0, value.Name);
        writer.WriteString(1, value.SequenceJson);
        // Only a float is stored, so a double assigned to these properties loses precision before
        // it reaches the writer. For example, 0.1 becomes the nearest float, not the nearest
        // double.
        writer.WriteFloat(2, value.SkyboxRotation);
        writer.WriteFloat(3, value.SkyboxOffset);
      }

      public ImportSequence_Args Deserialize(FlatBufferReader reader)
      {
        var value = new ImportSequence_Args();
        value.Name = reader.ReadString(0);
        value.SequenceJson = reader.ReadString(1);
        value.SkyboxRotation = reader.ReadFloat(2);
        value.SkyboxOffset = reader.ReadFloat(3);
        return value;
      }
    }
  }

  /// <summary>
  /// SourceName takes slot 0 and TargetName slot 1. Both are strings, so a swapped index would go
  /// unnoticed at compile time and the receiver would see the two names reversed.
  /// </summary>
  public sealed class DuplicateSequence_Args : IRpcSerializable<DuplicateSequence_Args>
  {
    public string SourceName { get; set; } = null!;

    public string TargetName { get; set; } = null!;

    public static IRpcSerializer<DuplicateSequence_Args> Serializer { get; } = new DuplicateSequence_Args__Serializer();

    private sealed class DuplicateSequence_Args__Serializer : IRpcSerializer<DuplicateSequence_Args>
    {
      public RpcBuffer Serialize(DuplicateSequence_Args value)
      {
        var writer = new FlatBufferWriter();
        WriteFields(writer, value);
        return writer.Finish(2);
      }

      public void WriteFields(FlatBufferWriter writer, DuplicateSequence_Args value)
      {
        writer.WriteString(0, value.SourceName);
        writer.WriteString(1, value.TargetName);
      }

      public DuplicateSequence_Args Deserialize(FlatBufferReader reader)
      {
        var value = new DuplicateSequence_Args();
        value.SourceName = reader.ReadString(0);
        value.TargetName = reader.ReadString(1);
        return value;
      }
    }
  }

  /// <summary>
  /// Repeats the ImportSequence_Args layout in slots 0 to 3, with the same names and types, and
  /// adds a bool in slot 4. That gives five slots and Finish(5).
  /// </summary>
  public sealed class SaveSequence_Args : IRpcSerializable<SaveSequence_Args>
  {
    public string Name { get; set; } = null!;

    public string SequenceJson { get; set; } = null!;

    public float SkyboxRotation { get; set; }

    public float SkyboxOffset { get; set; }

    public bool ApplyIfActive { get; set; }

    public static IRpcSerializer<SaveSequence_Args> Serializer { get; } = new SaveSequence_Args__Serializer();

    private sealed class SaveSequence_Args__Serializer : IRpcSerializer<SaveSequence_Args>
    {
      public RpcBuffer Serialize(SaveSequence_Args value)
      {
        var writer = new FlatBufferWriter();
        WriteFields(writer, value);
        // Must stay one more than the highest slot index written below, which is 4 here.
        return writer.Finish(5);
      }

      public void WriteFields(FlatBufferWriter writer, SaveSequence_Args value)
      {
        writer.WriteString(0, value.Name);
        writer.WriteString(1, value.SequenceJson);
        writer.WriteFloat(2, value.SkyboxRotation);
        writer.WriteFloat(3, value.SkyboxOffset);
        // The bool is the last slot. A new property would take index 5 and push the Finish count
        // to 6.
        writer.WriteBool(4, value.ApplyIfActive);
      }

      public SaveSequence_Args Deserialize(FlatBufferReader reader)
      {
        var value = new SaveSequence_Args();
        value.Name = reader.ReadString(0);
        value.SequenceJson = reader.ReadString(1);
        value.SkyboxRotation = reader.ReadFloat(2);
        value.SkyboxOffset = reader.ReadFloat(3);
        value.ApplyIfActive = reader.ReadBool(4);
        return value;
      }
    }
  }

  /// <summary>
  /// OldName is slot 0 and NewName slot 1. Keeping this order in both WriteFields and Deserialize
  /// is what keeps the two names from being swapped in transit.
  /// </summary>
  public sealed class RenameSequence_Args : IRpcSerializable<RenameSequence_Args>
  {
    public string OldName { get; set; } = null!;

    public string NewName { get; set; } = null!;

    public static IRpcSerializer<RenameSequence_Args> Serializer { get; } = new RenameSequence_Args__Serializer();

    private sealed class RenameSequence_Args__Serializer : IRpcSerializer<RenameSequence_Args>
    {
      public RpcBuffer Serialize(RenameSequence_Args value)
      {
        var writer = new FlatBufferWriter();
        WriteFields(writer, value);
        return writer.Finish(2);
      }

      public void WriteFields(FlatBufferWriter writer, RenameSequence_Args value)
      {
        writer.WriteString(0, value.OldName);
        writer.WriteString(1, value.NewName);
      }

      public RenameSequence_Args Deserialize(FlatBufferReader reader)
      {
        var value = new RenameSequence_Args();
        value.OldName = reader.ReadString(0);
        value.NewName = reader.ReadString(1);
        return value;
      }
    }
  }

  /// <summary>
  /// One Name string in slot 0, with the same layout as the other single-name sequence requests.
  /// </summary>
  public sealed class DeleteSequence_Args : IRpcSerializable<DeleteSequence_Args>
  {
    public string Name { get; set; } = null!;

    public static IRpcSerializer<DeleteSequence_Args> Serializer { get; } = new DeleteSequence_Args__Serializer();

    private sealed class DeleteSequence_Args__Serializer : IRpcSerializer<DeleteSequence_Args>
    {
      public RpcBuffer Serialize(DeleteSequence_Args value)
      {
        var writer = new FlatBufferWriter();
        WriteFields(writer, value);
        return writer.Finish(1);
      }

      public void WriteFields(FlatBufferWriter writer, DeleteSequence_Args value)
      {
        writer.WriteString(0, value.Name);
      }

      public DeleteSequence_Args Deserialize(FlatBufferReader reader)
      {
        var value = new DeleteSequence_Args();
        value.Name = reader.ReadString(0);
        return value;
      }
    }
  }

  /// <summary>
  /// Has no name field, so SequenceJson sits in slot 0 and the floats in 1 and 2. In the Save and
  /// Import types the same properties sit one slot later, so slot numbers belong to each type and
  /// cannot be copied from one to another.
  /// </summary>
  public sealed class PreviewSequenceDraft_Args : IRpcSerializable<PreviewSequenceDraft_Args>
  {
    public string SequenceJson { get; set; } = null!;

    public float SkyboxRotation { get; set; }

    public float SkyboxOffset { get; set; }

    public bool PreservePlaybackTime { get; set; }

    public static IRpcSerializer<PreviewSequenceDraft_Args> Serializer { get; } = new PreviewSequenceDraft_Args__Serializer();

    private sealed class PreviewSequenceDraft_Args__Serializer : IRpcSerializer<PreviewSequenceDraft_Args>
    {
      public RpcBuffer Serialize(PreviewSequenceDraft_Args value)
      {
        var writer = new FlatBufferWriter();
        WriteFields(writer, value);
        // Four slots: one string, two floats and the bool, indexed 0 through 3.
        return writer.Finish(4);
      }

      public void WriteFields(FlatBufferWriter writer, PreviewSequenceDraft_Args value)
      {
        writer.WriteString(0, value.SequenceJson);
        writer.WriteFloat(1, value.SkyboxRotation);
        writer.WriteFloat(2, value.SkyboxOffset);
        // The bool lands in slot 3 here, while ApplyIfActive in SaveSequence_Args uses slot 4.
        // Matching names or types across classes say nothing about matching indices.
        writer.WriteBool(3, value.PreservePlaybackTime);
      }

      public PreviewSequenceDraft_Args Deserialize(FlatBufferReader reader)
      {
        var value = new PreviewSequenceDraft_Args();
        value.SequenceJson = reader.ReadString(0);
        value.SkyboxRotation = reader.ReadFloat(1);
        value.SkyboxOffset = reader.ReadFloat(2);
        value.PreservePlaybackTime = reader.ReadBool(3);
        return value;
      }
    }
  }

  /// <summary>
  /// Only a bool in slot 0, so the whole buffer carries a single flag.
  /// </summary>
  public sealed class SetSequenceApplied_Args : IRpcSerializable<SetSequenceApplied_Args>
  {
    public bool Applied { get; set; }

    public static IRpcSerializer<SetSequenceApplied_Args> Serializer { get; } = new SetSequenceApplied_Args__Serializer();

    private sealed class SetSequenceApplied_Args__Serializer : IRpcSerializer<SetSequenceApplied_Args>
    {
      public RpcBuffer Serialize(SetSequenceApplied_Args value)
      {
        var writer = new FlatBufferWriter();
        WriteFields(writer, value);
        return writer.Finish(1);
      }

      public void WriteFields(FlatBufferWriter writer, SetSequenceApplied_Args value)
      {
        // A bool written at index 0 must be read back with ReadBool at index 0. Using a different
        // typed read on the same slot is not how this layout is meant to be decoded.
        writer.WriteBool(0, value.Applied);
      }

      public SetSequenceApplied_Args Deserialize(FlatBufferReader reader)
      {
        var value = new SetSequenceApplied_Args();
        value.Applied = reader.ReadBool(0);
        return value;
      }
    }
  }

  /// <summary>
  /// A lone Id string in slot 0. Arm_Args, Play_Args and PlayRelative_Args share this exact layout
  /// but stay separate types.
  /// </summary>
  public sealed class Arm_Args : IRpcSerializable<Arm_Args>
  {
    public string Id { get; set; } = null!;

    public static IRpcSerializer<Arm_Args> Serializer { get; } = new Arm_Args__Serializer();

    private sealed class Arm_Args__Serializer : IRpcSerializer<Arm_Args>
    {
      public RpcBuffer Serialize(Arm_Args value)
      {
        var writer = new FlatBufferWriter();
        WriteFields(writer, value);
        return writer.Finish(1);
      }

      public void WriteFields(FlatBufferWriter writer, Arm_Args value)
      {
        writer.WriteString(0, value.Id);
      }

      public Arm_Args Deserialize(FlatBufferReader reader)
      {
        var value = new Arm_Args();
        value.Id = reader.ReadString(0);
        return value;
      }
    }
  }

  /// <summary>
  /// Same single-Id layout as Arm_Args. Its Serializer is a separate static instance, created when
  /// this class is first used.
  /// </summary>
  public sealed class Play_Args : IRpcSerializable<Play_Args>
  {
    public string Id { get; set; } = null!;

    public static IRpcSerializer<Play_Args> Serializer { get; } = new Play_Args__Serializer();

    private sealed class Play_Args__Serializer : IRpcSerializer<Play_Args>
    {
      public RpcBuffer Serialize(Play_Args value)
      {
        var writer = new FlatBufferWriter();
        WriteFields(writer, value);
        return writer.Finish(1);
      }

      public void WriteFields(FlatBufferWriter writer, Play_Args value)
      {
        writer.WriteString(0, value.Id);
      }

      public Play_Args Deserialize(FlatBufferReader reader)
      {
        var value = new Play_Args();
        value.Id = reader.ReadString(0);
        return value;
      }
    }
  }

  /// <summary>
  /// Again one Id string in slot 0. Any difference from Play_Args lies in the method that receives
  /// it, not in the buffer layout.
  /// </summary>
  public sealed class PlayRelative_Args : IRpcSerializable<PlayRelative_Args>
  {
    public string Id { get; set; } = null!;

    public static IRpcSerializer<PlayRelative_Args> Serializer { get; } = new PlayRelative_Args__Serializer();

    private sealed class PlayRelative_Args__Serializer : IRpcSerializer<PlayRelative_Args>
    {
      public RpcBuffer Serialize(PlayRelative_Args value)
      {
        var writer = new FlatBufferWriter();
        WriteFields(writer, value);
        return writer.Finish(1);
      }

      public void WriteFields(FlatBufferWriter writer, PlayRelative_Args value)
      {
        writer.WriteString(0, value.Id);
      }

      public PlayRelative_Args Deserialize(FlatBufferReader reader)
      {
        var value = new PlayRelative_Args();
        value.Id = reader.ReadString(0);
        return value;
      }
    }
  }

  /// <summary>
  /// Holds one float in slot 0, so the time keeps single precision end to end.
  /// </summary>
  public sealed class Seek_Args : IRpcSerializable<Seek_Args>
  {
    public float Time { get; set; }

    public static IRpcSerializer<Seek_Args> Serializer { get; } = new Seek_Args__Serializer();

    private sealed class Seek_Args__Serializer : IRpcSerializer<Seek_Args>
    {
      public RpcBuffer Serialize(Seek_Args value)
      {
        var writer = new FlatBufferWriter();
        WriteFields(writer, value);
        return writer.Finish(1);
      }

      public void WriteFields(FlatBufferWriter writer, Seek_Args value)
      {
        // No range check is made, so negative, infinite or NaN times are written exactly as given.
        writer.WriteFloat(0, value.Time);
      }

      public Seek_Args Deserialize(FlatBufferReader reader)
      {
        var value = new Seek_Args();
        value.Time = reader.ReadFloat(0);
        return value;
      }
    }
  }

  /// <summary>
  /// One bool in slot 0. Its layout is the same as SetStagingAutoKey_Args and
  /// SetSequenceApplied_Args.
  /// </summary>
  public sealed class SetAutoStopOnComplete_Args : IRpcSerializable<SetAutoStopOnComplete_Args>
  {
    public bool Enabled { get; set; }

    public static IRpcSerializer<SetAutoStopOnComplete_Args> Serializer { get; } = new SetAutoStopOnComplete_Args__Serializer();

    private sealed class SetAutoStopOnComplete_Args__Serializer : IRpcSerializer<SetAutoStopOnComplete_Args>
    {
      public RpcBuffer Serialize(SetAutoStopOnComplete_Args value)
      {
        var writer = new FlatBufferWriter();
        WriteFields(writer, value);
        return writer.Finish(1);
      }

      public void WriteFields(FlatBufferWriter writer, SetAutoStopOnComplete_Args value)
      {
        writer.WriteBool(0, value.Enabled);
      }

      public SetAutoStopOnComplete_Args Deserialize(FlatBufferReader reader)
      {
        var value = new SetAutoStopOnComplete_Args();
        value.Enabled = reader.ReadBool(0);
        return value;
      }
    }
  }

  /// <summary>
  /// A string Id in slot 0 and a float Time in slot 1. Mixing types means the write and read calls
  /// must agree on type as well as index.
  /// </summary>
  public sealed class BeginPropStaging_Args : IRpcSerializable<BeginPropStaging_Args>
  {
    public string Id { get; set; } = null!;

    public float Time { get; set; }

    public static IRpcSerializer<BeginPropStaging_Args> Serializer { get; } = new BeginPropStaging_Args__Serializer();

    private sealed class BeginPropStaging_Args__Serializer : IRpcSerializer<BeginPropStaging_Args>
    {
      public RpcBuffer Serialize(BeginPropStaging_Args value)
      {
        var writer = new FlatBufferWriter();
        WriteFields(writer, value);
        return writer.Finish(2);
      }

      public void WriteFields(FlatBufferWriter writer, BeginPropStaging_Args value)
      {
        writer.WriteString(0, value.Id);
        // Time is written after Id to match its slot number. Deserialize reads slot 1 with
        // ReadFloat, so changing this to another write type would break the round trip.
        writer.WriteFloat(1, value.Time);
      }

      public BeginPropStaging_Args Deserialize(FlatBufferReader reader)
      {
        var value = new BeginPropStaging_Args();
        value.Id = reader.ReadString(0);
        value.Time = reader.ReadFloat(1);
        return value;
      }
    }
  }

  /// <summary>
  /// Only a float Time in slot 0. Unlike BeginPropStaging_Args, it carries no Id.
  /// </summary>
  public sealed class SetStagingTime_Args : IRpcSerializable<SetStagingTime_Args>
  {
    public float Time { get; set; }

    public static IRpcSerializer<SetStagingTime_Args> Serializer { get; } = new SetStagingTime_Args__Serializer();

    private sealed class SetStagingTime_Args__Serializer : IRpcSerializer<SetStagingTime_Args>
    {
      public RpcBuffer Serialize(SetStagingTime_Args value)
      {
        var writer = new FlatBufferWriter();
        WriteFields(writer, value);
        return writer.Finish(1);
      }

      public void WriteFields(FlatBufferWriter writer, SetStagingTime_Args value)
      {
        writer.WriteFloat(0, value.Time);
      }

      public SetStagingTime_Args Deserialize(FlatBufferReader reader)
      {
        var value = new SetStagingTime_Args();
        value.Time = reader.ReadFloat(0);
        return value;
      }
    }
  }

  /// <summary>
  /// One bool in slot 0, with Finish(1). Like the other flag types, it writes whatever the property
  /// holds, including the default false on a new instance.
  /// </summary>
  public sealed class SetStagingAutoKey_Args : IRpcSerializable<SetStagingAutoKey_Args>
  {
    public bool Enabled { get; set; }

    public static IRpcSerializer<SetStagingAutoKey_Args> Serializer { get; } = new SetStagingAutoKey_Args__Serializer();

    private sealed class SetStagingAutoKey_Args__Serializer : IRpcSerializer<SetStagingAutoKey_Args>
    {
      public RpcBuffer Serialize(SetStagingAutoKey_Args value)
      {
        var writer = new FlatBufferWriter();
        WriteFields(writer, value);
        return writer.Finish(1);
      }

      public void WriteFields(FlatBufferWriter writer, SetStagingAutoKey_Args value)
      {
        writer.WriteBool(0, value.Enabled);
      }

      public SetStagingAutoKey_Args Deserialize(FlatBufferReader reader)
      {
        var value = new SetStagingAutoKey_Args();
        value.Enabled = reader.ReadBool(0);
        return value;
      }
    }
  }

  /// <summary>
  /// Carries one PropId string in slot 0. It uses the same name as the PropId in
  /// SetPlayerBinding_Args, where that property sits in slot 1 instead.
  /// </summary>
  public sealed class SelectStagedProp_Args : IRpcSerializable<SelectStagedProp_Args>
  {
    public string PropId { get; set; } = null!;

    public static IRpcSerializer<SelectStagedProp_Args> Serializer { get; } = new SelectStagedProp_Args__Serializer();

    private sealed class SelectStagedProp_Args__Serializer : IRpcSerializer<SelectStagedProp_Args>
    {
      public RpcBuffer Serialize(SelectStagedProp_Args value)
      {
        var writer = new FlatBufferWriter();
        WriteFields(writer, value);
        return writer.Finish(1);
      }

      public void WriteFields(FlatBufferWriter writer, SelectStagedProp_Args value)
      {
        writer.WriteString(0, value.PropId);
      }

      public SelectStagedProp_Args Deserialize(FlatBufferReader reader)
      {
        var value = new SelectStagedProp_Args();
        // Reads slot 0 to match WriteFields. If the property were moved to another index, both
        // methods and the Finish count would need the same change.
        value.PropId = reader.ReadString(0);
        return value;
      }
    }
  }
}
