// Stand-in for the sign-in service the program talks to (not rebuilt): the auth API gateway's
// public e-mail routes and signed account routes, and the Cognito user pool and identity pool on
// their JSON protocol (POST / with X-Amz-Target). It serves only what the program calls, on the
// address given with --urls; codes that an e-mail would carry are written to its output.
using System.Text.Json;

namespace SignInServer;

public static class Program
{
    public static void Main(string[] args) => Build(args, Console.Out).Run();

    public static WebApplication Build(string[] args, TextWriter mail)
    {
        var builder = WebApplication.CreateSlimBuilder(args);
        var app = builder.Build();
        var store = new AccountStore(mail);

        // The gateway's public e-mail routes: JSON bodies, a refusal as 400 with its message.
        app.MapPost("/account/email/sign-up", (EmailRequest r) => Answer(() => store.SignUp(r.Email, r.Password)));
        app.MapPost("/account/email/confirm", (EmailRequest r) => Answer(() => store.Confirm(r.Email, r.Code)));
        app.MapPost("/account/email/resend-code", (EmailRequest r) => Answer(() => store.ResendCode(r.Email)));
        app.MapPost("/account/email/forgot-password", (EmailRequest r) => Answer(() => store.ForgotPassword(r.Email)));
        app.MapPost("/account/email/reset-password", (EmailRequest r) => Answer(() => store.ResetPassword(r.Email, r.Code, r.NewPassword)));
        app.MapPost("/account/email/change-password", (EmailRequest r) => Answer(() => store.ChangePassword(r.AccessToken, r.OldPassword, r.NewPassword)));
        app.MapPost("/account/email/update-attributes", (EmailRequest r) => Answer(() => store.UpdateAttributes(r.AccessToken, r.Attributes)));
        app.MapPost("/account/email/verify-attribute", (EmailRequest r) => Answer(() => store.VerifyAttribute(r.AccessToken, r.AttributeName, r.Code)));
        app.MapPost("/account/email/get-user", (EmailRequest r) => Answer(() => store.GetUser(r.AccessToken)));

        // The user pool and the identity pool: the operation is named by X-Amz-Target.
        app.MapPost("/", async (HttpRequest request) =>
        {
            var target = request.Headers["X-Amz-Target"].ToString();
            using var body = await JsonDocument.ParseAsync(request.Body);
            var root = body.RootElement;
            try
            {
                return Results.Json(target switch
                {
                    "AWSCognitoIdentityProviderService.InitiateAuth" =>
                        store.InitiateAuth(Text(root, "AuthFlow"), Map(root, "AuthParameters")),
                    "AWSCognitoIdentityService.GetId" => store.GetId(Map(root, "Logins")),
                    "AWSCognitoIdentityService.GetCredentialsForIdentity" =>
                        store.GetCredentialsForIdentity(Text(root, "IdentityId"), Map(root, "Logins")),
                    _ => throw new SignInError("UnknownOperationException", $"Unknown operation {target}.")
                }, AwsJson, "application/x-amz-json-1.1");
            }
            catch (SignInError error)
            {
                return Results.Json(new Dictionary<string, string> { ["__type"] = error.Type, ["message"] = error.Message },
                    AwsJson, "application/x-amz-json-1.1", 400);
            }
        });

        // The signed account routes: the caller is the user whose issued credentials signed the request.
        app.MapGet("/subscription-status", (HttpRequest r) => Signed(r, _ => new
        {
            status = "inactive", planId = (string?)null, endDate = (DateTime?)null, effectivePlan = "Free", features = Array.Empty<string>()
        }));
        app.MapGet("/subscription-status/details", (HttpRequest r) => Signed(r, _ => new
        {
            plan = "Free", planName = "Free", tier = "Free", status = "inactive", features = Array.Empty<string>()
        }));
        app.MapGet("/subscription-status/lookup", (HttpRequest r) => Signed(r, store.Lookup));
        app.MapPost("/account/sign-up", (HttpRequest r, AccountRequest body) => Signed(r, user => store.ProvisionAccount(user, body.ReferralCode)));
        app.MapGet("/referral/me", (HttpRequest r) => Signed(r, store.ReferralInfo, StatusCodes.Status404NotFound));
        app.MapPost("/features/code-challenge", (HttpRequest r, AccountRequest body) => Signed(r, _ => store.SignCodeChallenge(body.Challenge)));
        // No payment is ever taken: checkout and the billing portal answer as for an unpaid account.
        app.MapPost("/checkout/session", (HttpRequest r) => Signed(r, _ => throw new SignInError("PaymentRequired",
            "Payments are not taken here: the account stays on the Free plan."), StatusCodes.Status402PaymentRequired));
        app.MapPost("/portal/session", (HttpRequest r) => Signed(r, _ => throw new SignInError("NotFoundException",
            "The account has no billing record."), StatusCodes.Status404NotFound));
        return app;

        IResult Signed(HttpRequest request, Func<PoolUser, object> answer, int refusal = StatusCodes.Status400BadRequest)
        {
            var user = store.Caller(request.Headers.Authorization, request.Headers["X-Amz-Security-Token"]);
            return user is null
                ? Results.Json(new { message = "The security token included in the request is invalid." }, statusCode: StatusCodes.Status403Forbidden)
                : Answer(() => answer(user), refusal);
        }
    }

    private static readonly JsonSerializerOptions AwsJson = new();

    private static IResult Answer(Func<object> answer, int refusal = StatusCodes.Status400BadRequest)
    {
        try
        {
            return Results.Json(answer());
        }
        catch (SignInError error)
        {
            return Results.Json(new { error = error.Message }, statusCode: refusal);
        }
    }

    private static string? Text(JsonElement root, string name) =>
        root.TryGetProperty(name, out var value) ? value.GetString() : null;

    private static Dictionary<string, string> Map(JsonElement root, string name) =>
        root.TryGetProperty(name, out var value) && value.ValueKind == JsonValueKind.Object
            ? value.EnumerateObject().ToDictionary(p => p.Name, p => p.Value.GetString() ?? "")
            : [];

    private sealed record EmailRequest(string? Email, string? Password, string? Code, string? NewPassword, string? OldPassword,
        string? AccessToken, Dictionary<string, string>? Attributes, string? AttributeName);

    private sealed record AccountRequest(string? ReferralCode, string? Challenge);
}
