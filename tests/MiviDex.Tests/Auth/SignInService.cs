namespace MiviDex.Tests.Auth;

/// <summary>
/// The sign-in server stand-in (stubs/SignInServer), started once for the test run on a free
/// loopback port; the program reaches it through the settings README's start names.
/// </summary>
internal sealed class SignInService
{
    private static readonly Lazy<Task<SignInService>> Shared = new(StartAsync);
    private readonly StringWriter _mail = new();

    public string Url { get; private set; } = "";

    /// <summary>The program's command line for this server.</summary>
    public string[] ProgramArguments =>
        ["--ApiGatewayService:AuthBaseUrl", Url, "--ApiGatewayService:EmailAuthBaseUrl", Url, "--AuthApiGateway:BaseUrl", Url];

    public static Task<SignInService> GetAsync() => Shared.Value;

    private static async Task<SignInService> StartAsync()
    {
        var service = new SignInService();
        var app = SignInServer.Program.Build(["--urls", "http://127.0.0.1:0"], service._mail);
        await app.StartAsync();
        service.Url = app.Urls.First() + "/";
        Environment.SetEnvironmentVariable("AWS_ENDPOINT_URL_COGNITO_IDENTITY_PROVIDER", service.Url);
        Environment.SetEnvironmentVariable("AWS_ENDPOINT_URL_COGNITO_IDENTITY", service.Url);
        return service;
    }

    /// <summary>The last code the server wrote out for the address, where an e-mail would carry it.</summary>
    public string CodeFor(string email)
    {
        lock (_mail)
            return _mail.ToString().Split('\n').Last(l => l.Contains($" {email}: ")).Split(": ")[1].Trim();
    }
}
