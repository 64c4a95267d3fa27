using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace MiviDex.Web.Services;

/// <summary>
/// Talks to the Ollama model server that serves script completions. The server is a separate
/// program; its address is the completion endpoint setting, and when nothing answers there the
/// runtime reports it as not running.
/// </summary>
public sealed class ManagedOllamaRuntime(IHttpClientFactory httpClientFactory, ILogger<ManagedOllamaRuntime> logger)
{
    /// <summary>The models the server at the endpoint holds, or null when it does not answer.</summary>
    public async Task<IReadOnlyList<string>?> GetModelsAsync(string endpoint, CancellationToken cancellationToken = default)
    {
        try
        {
            var client = httpClientFactory.CreateClient("script-ai");
            var tags = await client.GetFromJsonAsync<TagsResponse>(new Uri(new Uri(endpoint), "/api/tags"), cancellationToken);
            return tags?.Models?.Select(m => m.Name).ToList() ?? [];
        }
        catch (Exception ex) when (ex is HttpRequestException or TaskCanceledException or JsonException or UriFormatException)
        {
            logger.LogDebug(ex, "Ollama at {Endpoint} is not running", endpoint);
            return null;
        }
    }

    /// <summary>Fills the gap between prefix and suffix with the given model.</summary>
    public async Task<string> GenerateAsync(string endpoint, string model, string prefix, string suffix, CancellationToken cancellationToken = default)
    {
        var client = httpClientFactory.CreateClient("script-ai");
        using var response = await client.PostAsJsonAsync(new Uri(new Uri(endpoint), "/api/generate"), new
        {
            model,
            prompt = prefix,
            suffix,
            stream = false,
            raw = string.IsNullOrEmpty(suffix)
        }, cancellationToken);
        response.EnsureSuccessStatusCode();
        var result = await response.Content.ReadFromJsonAsync<GenerateResponse>(cancellationToken);
        return result?.Response ?? "";
    }

    private sealed record TagsResponse([property: JsonPropertyName("models")] List<TagsModel>? Models);
    private sealed record TagsModel([property: JsonPropertyName("name")] string Name);
    private sealed record GenerateResponse([property: JsonPropertyName("response")] string? Response);
}
