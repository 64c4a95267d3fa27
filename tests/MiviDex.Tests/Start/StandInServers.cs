namespace MiviDex.Tests.Start;

/// <summary>
/// The stand-ins of the services README's start runs beside the program (stubs/SignInServer and
/// stubs/AssetBucketServer, the latter with an empty asset bucket), started once for the test run on
/// free loopback ports; the program reaches them through the settings README names.
/// </summary>
internal sealed class StandInServers
{
    private static readonly Lazy<Task<StandInServers>> Shared = new(StartAsync);
    private readonly StringWriter _mail = new();

    public string SignInUrl { get; private set; } = "";

    /// <summary>The program's command line for these servers.</summary>
    public string[] ProgramArguments =>
        ["--ApiGatewayService:AuthBaseUrl", SignInUrl, "--ApiGatewayService:EmailAuthBaseUrl", SignInUrl, "--AuthApiGateway:BaseUrl", SignInUrl];

    public static Task<StandInServers> GetAsync() => Shared.Value;

    private static async Task<StandInServers> StartAsync()
    {
        var servers = new StandInServers();
        var signIn = SignInServer.Program.Build(["--urls", "http://127.0.0.1:0"], servers._mail);
        await signIn.StartAsync();
        servers.SignInUrl = signIn.Urls.First() + "/";
        var bucket = AssetBucketServer.Program.Build(["--urls", "http://127.0.0.1:0", "--root", Directory.CreateTempSubdirectory("mividex-buckets-").FullName]);
        await bucket.StartAsync();
        Environment.SetEnvironmentVariable("AWS_ENDPOINT_URL_COGNITO_IDENTITY_PROVIDER", servers.SignInUrl);
        Environment.SetEnvironmentVariable("AWS_ENDPOINT_URL_COGNITO_IDENTITY", servers.SignInUrl);
        Environment.SetEnvironmentVariable("AWS_ENDPOINT_URL_S3", bucket.Urls.First() + "/");
        return servers;
    }

    /// <summary>The last code the sign-in server wrote out for the address, where an e-mail would carry it.</summary>
    public string CodeFor(string email)
    {
        lock (_mail)
            return _mail.ToString().Split('\n').Last(l => l.Contains($" {email}: ")).Split(": ")[1].Trim();
    }
}
