using System.Text.Json;
using MiviDex.Common.Config;
using MiviDex.Common.JsonConverters;
using Microsoft.EntityFrameworkCore;

namespace MiviDex.GameLib.Replay.Data;

/// <summary>
/// The camera sequence library in the SQLite file sequences.db under the data folder, keyed by name
/// (without regard to case). One instance is shared by the whole program, so every call takes the lock.
/// </summary>
public class SequenceDbContext : DbContext
{
    private readonly object _sync = new();
    private readonly string _path;

    public SequenceDbContext() : this(Path.Combine(ConfigUtils.DataPath, "sequences.db"))
    {
    }

    public SequenceDbContext(string path)
    {
        _path = path;
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        Database.EnsureCreated();
    }

    public DbSet<SequenceRecord> Sequences => Set<SequenceRecord>();

    protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder) =>
        optionsBuilder.UseSqlite($"Data Source={_path}");

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        var entity = modelBuilder.Entity<SequenceRecord>().ToTable("Sequences");
        entity.HasKey(s => s.Name);
        entity.Property(s => s.Name).UseCollation("NOCASE");
    }

    /// <summary>Every stored sequence by name, in name order.</summary>
    public List<(string Name, ExtendedSequence Sequence)> List()
    {
        lock (_sync)
            return Sequences.AsNoTracking().OrderBy(s => s.Name).ToList()
                .Select(record => (record.Name, ToSequence(record))).ToList();
    }

    public List<string> ListNames()
    {
        lock (_sync)
            return Sequences.AsNoTracking().OrderBy(s => s.Name).Select(s => s.Name).ToList();
    }

    public ExtendedSequence? Get(string name)
    {
        lock (_sync)
        {
            var record = Sequences.AsNoTracking().FirstOrDefault(s => s.Name == name);
            return record is null ? null : ToSequence(record);
        }
    }

    /// <summary>Stores the sequence under the name, replacing one stored under it.</summary>
    public void Save(string name, ExtendedSequence sequence)
    {
        lock (_sync)
        {
            var record = Sequences.FirstOrDefault(s => s.Name == name);
            if (record is null)
            {
                record = new SequenceRecord { Name = name };
                Sequences.Add(record);
            }
            record.SequenceJson = JsonSerializer.Serialize(sequence.Sequence, JsonSerializerOptionsExtensions.Default);
            record.SkyboxRotation = sequence.SkyboxRotation;
            record.SkyboxOffset = sequence.SkyboxOffset;
            SaveChanges();
            ChangeTracker.Clear();
        }
    }

    /// <summary>False when no sequence has the name.</summary>
    public bool Delete(string name)
    {
        lock (_sync)
            return Sequences.Where(s => s.Name == name).ExecuteDelete() > 0;
    }

    private static ExtendedSequence ToSequence(SequenceRecord record) => new()
    {
        Sequence = JsonSerializer.Deserialize<Sequence>(record.SequenceJson, JsonSerializerOptionsExtensions.Default) ?? new Sequence(),
        SkyboxRotation = record.SkyboxRotation,
        SkyboxOffset = record.SkyboxOffset,
    };
}
