using System.Text.Json;
using MiviDex.Common.Config;
using MiviDex.Common.JsonConverters;
using Microsoft.EntityFrameworkCore;
using NordeTecIPC.LeagueBroadcast.Cinematics;

namespace MiviDex.GameLib.Cinematics.Data;

/// <summary>
/// The cinematic library in the SQLite file cinematics.db under the data folder. One instance is
/// shared by the whole program, so every call takes the lock; a cinematic read is a fresh copy.
/// </summary>
public class CinematicDbContext : DbContext
{
    private readonly object _sync = new();
    private readonly string _path;

    public CinematicDbContext() : this(Path.Combine(ConfigUtils.DataPath, "cinematics.db"))
    {
    }

    public CinematicDbContext(string path)
    {
        _path = path;
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        Database.EnsureCreated();
    }

    public DbSet<CinematicRecord> Cinematics => Set<CinematicRecord>();

    protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder) =>
        optionsBuilder.UseSqlite($"Data Source={_path}");

    protected override void OnModelCreating(ModelBuilder modelBuilder) =>
        modelBuilder.Entity<CinematicRecord>().ToTable("Cinematics").HasKey(c => c.Id);

    public List<Cinematic> List()
    {
        lock (_sync)
            return Cinematics.AsNoTracking().OrderBy(c => c.CreatedAt).Select(c => c.Json).ToList()
                .Select(Deserialize).ToList();
    }

    public Cinematic? Get(string id)
    {
        lock (_sync)
        {
            var record = Cinematics.AsNoTracking().FirstOrDefault(c => c.Id == id);
            return record is null ? null : Deserialize(record.Json);
        }
    }

    /// <summary>Stores the cinematic under its id, adding it when the id is new.</summary>
    public void Save(Cinematic cinematic)
    {
        if (string.IsNullOrWhiteSpace(cinematic.Id))
            throw new ArgumentException("A cinematic needs an id to be stored.", nameof(cinematic));
        lock (_sync)
        {
            var record = Cinematics.FirstOrDefault(c => c.Id == cinematic.Id);
            if (record is null)
            {
                record = new CinematicRecord { Id = cinematic.Id, CreatedAt = DateTime.UtcNow };
                Cinematics.Add(record);
            }
            record.Name = cinematic.Name ?? "";
            record.Json = JsonSerializer.Serialize(cinematic, JsonSerializerOptionsExtensions.Default);
            SaveChanges();
            ChangeTracker.Clear();
        }
    }

    /// <summary>False when no cinematic has the id.</summary>
    public bool Delete(string id)
    {
        lock (_sync)
        {
            var removed = Cinematics.Where(c => c.Id == id).ExecuteDelete() > 0;
            return removed;
        }
    }

    private static Cinematic Deserialize(string json) =>
        JsonSerializer.Deserialize<Cinematic>(json, JsonSerializerOptionsExtensions.Default) ?? new Cinematic();
}
