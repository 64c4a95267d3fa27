/*
 * Keeps pairing tokens as SHA-256 hex hashes mapped to client ids in a concurrent dictionary,
 * optionally mirrored to a JSON file. The constructor loads that file. Register, Revoke and
 * RevokeClient change memory first and then call Persist; if writing fails, they restore the
 * earlier entries and rethrow, so a failed write leaves memory as it was. Validate and List only
 * read memory. Persist writes a temporary file under a lock and moves it over the target.
 */
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using Serilog;

namespace MiviDex.Rpc;

public class RpcPairingTokenStore
{
    private static readonly ILogger Logger = Log.ForContext<RpcPairingTokenStore>();

    private readonly ConcurrentDictionary<string, RpcPairingRegistration> _registrations = new();
    /// <summary>
    /// Null disables file storage, and Load and Persist then return at once.
    /// </summary>
    private readonly string? _persistPath;
    /// <summary>
    /// Serializes file writes across threads; the dictionary updates themselves happen outside it.
    /// </summary>
    private readonly object _persistLock = new();

    public RpcPairingTokenStore(string? persistPath = null)
    {
        _persistPath = persistPath;
        Load();
    }

    /// <summary>Generate a cryptographically secure 32-byte base64url token for pairing.</summary>
    public static string GenerateToken()
    {
        // 32 random bytes encode to 44 base64 characters with one '=' pad; swapping '+' and '/'
        // and trimming the pad gives a 43-character URL-safe string.
        var bytes = RandomNumberGenerator.GetBytes(32);
        return Convert.ToBase64String(bytes)
            .Replace('+', '-')
            .Replace('/', '_')
            .TrimEnd('=');
    }

    /// <summary>
    /// Register a token-to-client-id mapping.
    /// Only the SHA-256 hash of the token is stored.
    /// </summary>
    public void Register(string token, string clientId)
    {
        var tokenHash = HashToken(token);
        // The previous value is kept so a failed persist restores an overwritten registration
        // instead of removing it.
        _registrations.TryGetValue(tokenHash, out var previous);
        // Registering the same token again replaces its entry, moving the token to the new client
        // id and refreshing CreatedAtUtc.
        _registrations[tokenHash] = new RpcPairingRegistration
        {
            TokenHash = tokenHash,
            ClientId = clientId,
            CreatedAtUtc = DateTime.UtcNow,
        };
        try { Persist(); }
        catch
        {
            if (previous is null) _registrations.TryRemove(tokenHash, out _);
            else _registrations[tokenHash] = previous;
            throw;
        }
        Logger.Information("Pairing token registered for client {ClientId}", clientId);
    }

    /// <summary>Validate a pairing token. Returns the associated client ID, or null if invalid.</summary>
    public string? Validate(string token)
    {
        // The token is hashed as in Register, so only hashes are compared; an unknown token
        // returns null.
        return _registrations.TryGetValue(HashToken(token), out var registration) ? registration.ClientId : null;
    }

    /// <summary>Revoke a specific pairing token. Returns true if the token was found and removed.</summary>
    public bool Revoke(string token)
    {
        var revoked = _registrations.TryRemove(HashToken(token), out var registration);
        if (revoked)
        {
            try { Persist(); }
            catch { _registrations[registration!.TokenHash] = registration; throw; }
            Logger.Information("Pairing token revoked for client {ClientId}", registration!.ClientId);
        }
        return revoked;
    }

    /// <summary>Revoke all tokens for a given client ID. Returns the number of tokens revoked.</summary>
    public int RevokeClient(string clientId)
    {
        // Matching entries are snapshotted first, and a removal counts only if TryRemove succeeds,
        // so entries removed concurrently elsewhere are neither counted nor restored.
        var toRemove = _registrations.Values.Where(r => r.ClientId == clientId).ToList();
        var removed = new List<RpcPairingRegistration>();
        foreach (var r in toRemove)
            if (_registrations.TryRemove(r.TokenHash, out _)) removed.Add(r);
        if (removed.Count > 0)
        {
            try { Persist(); }
            catch
            {
                foreach (var r in removed) _registrations[r.TokenHash] = r;
                throw;
            }
            Logger.Information("Revoked {Count} pairing token(s) for client {ClientId}", removed.Count, clientId);
        }
        return removed.Count;
    }

    /// <summary>List registered pairing clients.</summary>
    public IReadOnlyCollection<RpcPairingRegistration> List()
    {
        // Returns a copy that later changes to the store do not affect; the entries hold hashes,
        // not tokens.
        return _registrations.Values.ToList();
    }

    /// <summary>
    /// Uppercase hex of the SHA-256 of the token's UTF-8 bytes, always 64 characters.
    /// </summary>
    private static string HashToken(string token) => Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(token)));

    private void Load()
    {
        if (_persistPath is null || !File.Exists(_persistPath)) return;
        try
        {
            // A file containing JSON null yields an empty list; entries sharing a hash keep the
            // last one.
            var items = JsonSerializer.Deserialize<List<RpcPairingRegistration>>(File.ReadAllText(_persistPath)) ?? [];
            foreach (var item in items) _registrations[item.TokenHash] = item;
        }
        catch (Exception ex)
        {
            // An unreadable or corrupt file is logged and ignored, so the store starts empty and
            // the next successful persist overwrites the file.
            Logger.Warning(ex, "Failed to load pairing tokens from {Path}; starting empty", _persistPath);
        }
    }

    private void Persist()
    {
        if (_persistPath is null) return;
        lock (_persistLock)
        {
            string? tempPath = null;
            try
            {
                var directory = Path.GetDirectoryName(_persistPath);
                // Creates the parent directory when the path has one; a bare file name is written
                // relative to the working directory.
                if (!string.IsNullOrEmpty(directory)) Directory.CreateDirectory(directory);
                tempPath = $"{_persistPath}.{Guid.NewGuid():N}.tmp";
                // The snapshot goes to a temp file first, so a failure during writing leaves the
                // existing file untouched.
                File.WriteAllText(tempPath, JsonSerializer.Serialize(_registrations.Values.ToList()));
                File.Move(tempPath, _persistPath, overwrite: true);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Failed to persist pairing tokens to {Path}", _persistPath);
                throw;
            }
            finally
            {
                // After a successful Move the temp path no longer exists, so this only removes a
                // leftover from a failed write.
                if (tempPath is not null && File.Exists(tempPath)) File.Delete(tempPath);
            }
        }
    }
}
