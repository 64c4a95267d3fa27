// Stand-in for the AWS SDK's JSON 1.1 protocol client (the Cognito SDK packages that carry it are
// not served): posts an operation, named by X-Amz-Target, to the service's address and turns a
// refusal into the exception its __type names. The address is the SDK's own setting:
// AWS_ENDPOINT_URL_<SERVICE>, else AWS_ENDPOINT_URL, else the service's regional address.
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Amazon.Runtime.Internal;

internal static class AwsJsonClient
{
    private static readonly HttpClient Http = new();

    private static readonly JsonSerializerOptions Json = new()
    {
        PropertyNameCaseInsensitive = true,
        DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
        Converters = { new JsonStringEnumConverter() }
    };

    public static Uri Endpoint(string serviceId, string regionalUrl) =>
        new(Environment.GetEnvironmentVariable("AWS_ENDPOINT_URL_" + serviceId)
            ?? Environment.GetEnvironmentVariable("AWS_ENDPOINT_URL")
            ?? regionalUrl);

    public static async Task<T> PostAsync<T>(Uri endpoint, string target, object request,
        Func<string, string, Exception> refusal, CancellationToken cancellationToken)
    {
        using var message = new HttpRequestMessage(HttpMethod.Post, endpoint)
        {
            Content = new StringContent(JsonSerializer.Serialize(request, request.GetType(), Json), Encoding.UTF8, "application/x-amz-json-1.1")
        };
        message.Headers.Add("X-Amz-Target", target);
        using var response = await Http.SendAsync(message, cancellationToken);
        var body = await response.Content.ReadAsStringAsync(cancellationToken);
        if (response.IsSuccessStatusCode)
            return JsonSerializer.Deserialize<T>(body, Json)!;

        using var error = JsonDocument.Parse(body);
        var type = error.RootElement.TryGetProperty("__type", out var t) ? t.GetString() ?? "" : "";
        var text = error.RootElement.TryGetProperty("message", out var m) ? m.GetString() ?? "" : $"HTTP {(int)response.StatusCode}";
        throw refusal(type[(type.LastIndexOf('#') + 1)..], text);
    }
}
