/*
 * Wraps the web app's account, subscription, referral, Discord, Twitch and email-password HTTP
 * calls behind one service. Several members only forward to the injected auth gateway. The signed
 * members call ValidateAndRefreshAsync before sending. They then go through the named execute-api
 * client, using extension overloads that take region, service name and the AWS credentials. The
 * email members post unsigned JSON through the public named client to a separate base URI, and
 * turn transport and HTTP failures into result objects or null instead of throwing. Both base URIs
 * are normalized once in the constructor, and static helpers clean the plan label after plan
 * details are read.
 */
using Amazon.CognitoIdentity.Model;
using Amazon.Runtime;
using Amazon.Runtime.CredentialManagement;
using MiviDex.Web.Api.Dto;
using MiviDex.Common.Auth.Services;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;

namespace MiviDex.Web.Services
{
    public class ApiGatewayService
    {
        public const string DefaultAuthBaseUrl = "https://auth.api-gateway.example/";
        /// <summary>
        /// Its SystemName is passed as the signing region on every signed request, together with
        /// the execute-api service name below.
        /// </summary>
        private static readonly Amazon.RegionEndpoint SERVICE_REGION = Amazon.RegionEndpoint.EUCentral1;
        /// <summary>
        /// Joined to paths by string interpolation, not Uri resolution, so the trailing slash here
        /// is what separates host and path.
        /// </summary>
        private const string DISCORD_BASE_URL = "https://discord.api-gateway.example/";
        private const string TWITCH_BASE_URL = "https://twitch.api-gateway.example/";
        private const string SERVICE_EXECUTE_API = "execute-api";
        private readonly IAuthApiGateway _auth;
        private readonly IHttpClientFactory _httpClientFactory;
        private readonly AWSCredentials _awsCredentials;
        private readonly ICredentialsValidationService _validationService;
        private readonly Microsoft.Extensions.Logging.ILogger<ApiGatewayService> _logger;
        /// <summary>
        /// Sent as appId in the sign-up, resend-code, forgot-password and update-attributes
        /// payloads.
        /// </summary>
        private readonly string _appId;
        private readonly Uri _authBaseUri;
        /// <summary>
        /// Base for the unsigned email endpoints, kept apart from the signed auth base.
        /// </summary>
        private readonly Uri _emailAuthBaseUri;
        /// <summary>
        /// Named client passed to CreateClient for the signed plan-details, referral and Discord
        /// calls.
        /// </summary>
        public const string API_SERVICE_NAME = "aws-execute-api";

        /// <summary>Named HttpClient for the unsigned email/password endpoints.</summary>
        public const string PUBLIC_API_SERVICE_NAME = "public-api";

        public ApiGatewayService(
            IAuthApiGateway authApiGateway,
            IHttpClientFactory httpClientFactory,
            AWSCredentials awsCredentials,
            ICredentialsValidationService validationService,
            Microsoft.Extensions.Logging.ILogger<ApiGatewayService> logger,
            ApiGatewayServiceOptions options,
            AppIdentity appIdentity)
        {
            _auth = authApiGateway;
            _httpClientFactory = httpClientFactory;
            _awsCredentials = awsCredentials;
            _validationService = validationService;
            _logger = logger;
            _appId = appIdentity.Id;
            _authBaseUri = new Uri(options.AuthBaseUrl.EndsWith('/') ? options.AuthBaseUrl : options.AuthBaseUrl + "/");
            _emailAuthBaseUri = new Uri(options.EmailAuthBaseUrl.EndsWith('/') ? options.EmailAuthBaseUrl : options.EmailAuthBaseUrl + "/");
        }

        public Task<SignUpResult> SignUpAsync(string userEmail, string firstName, string lastName, string? referralCode = null, CancellationToken ct = default)
            => _auth.SignUpAsync(userEmail, firstName, lastName, referralCode, ct);

        /// <summary>
        /// Lets callers pass a token positionally without a referral code; it forwards null for the
        /// code.
        /// </summary>
        public Task<SignUpResult> SignUpAsync(string userEmail, string firstName, string lastName, CancellationToken ct)
            => SignUpAsync(userEmail, firstName, lastName, referralCode: null, ct);

        /// <summary>
        /// These forwarders pass arguments straight to the auth gateway; no credential check is
        /// done in this class for them.
        /// </summary>
        public Task<SessionAuthResponse> GetSessionAuthToken(CancellationToken ct = default)
            => _auth.GetSessionAuthToken(ct);

        public Task<SubscriptionStatusResponse> GetSubscriptionStatus(CancellationToken ct = default)
            => _auth.GetSubscriptionStatus(ct);

        public Task<SubscriptionLookup> GetSubscriptionLookupAsync(CancellationToken ct = default)
            => _auth.GetSubscriptionLookupAsync(ct);

        public Task<string> CreatePortalSessionAsync(CancellationToken ct = default)
            => _auth.CreatePortalSessionAsync(ct);

        public Task<CodeChallengeFeaturesResponseDto> RequestCodeChallengeWithFeatures(string challengeString, CancellationToken ct = default)
            => _auth.RequestCodeChallengeWithFeatures(challengeString, ct);

        public async Task<CheckoutResponse> CreateCheckoutSessionAsync(
            string plan,
            PaymentInterval paymentInterval,
            string? referralCode = null,
            CancellationToken ct = default)
        {
            // For plan "Pro" and an interval whose name is Monthly, this gives "pro_monthly"; the
            // interval's name is also sent unchanged as its own argument.
            var planId = $"{plan}_{paymentInterval}"
                .ToLowerInvariant();
            var checkoutResponse = await _auth.CreateCheckoutSessionAsync(planId, paymentInterval.ToString(), referralCode, ct);
            return checkoutResponse;
        }

        /// <summary>
        /// Fetches the plan details from the API Gateway.
        /// </summary>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Plan details.</returns>
        /// <exception cref="Exception">Thrown if the API call fails.</exception>
        public async Task<PlanDetails> GetPlanDetailsAsync(CancellationToken cancellationToken = default)
        {
            // Credentials are checked and refreshed before signing; a false result throws a plain
            // Exception instead of sending an unsigned or stale request.
            var isValid = await _validationService.ValidateAndRefreshAsync(cancellationToken);

            if (!isValid)
            {
                throw new Exception("Could not validate AWS credentials.");
            }

            using var client = _httpClientFactory.CreateClient(API_SERVICE_NAME);
            using var response = await client.GetAsync(new Uri(_authBaseUri, "subscription-status/details"), SERVICE_REGION.SystemName, SERVICE_EXECUTE_API, _awsCredentials, cancellationToken);

            if (!response.IsSuccessStatusCode)
            {
                throw new Exception($"Failed to get plan details from API Gateway. Status code: {response.StatusCode}");
            }

            var details = await response.Content.ReadFromJsonAsync<PlanDetails>(cancellationToken)
                ?? throw new Exception($"Plan details response was null.");
            // Overwrites the raw Plan value with the resolved label, so callers only ever see the
            // cleaned label, or null.
            details.Plan = ResolvePlanLabel(details);
            return details;
        }

        /// <summary>
        /// Collapses the separate <c>Plan</c>/<c>PlanName</c>/<c>Tier</c> fields of
        /// <see cref="PlanDetails"/> into a single display-friendly plan label.
        /// <para>
        /// Numeric plan IDs are translated to the four-tier name (Free/Basic/Pro/Enterprise).
        /// For an active subscription reported as Free, the product name is used when it is
        /// meaningful; otherwise no label is returned.
        /// </para>
        /// </summary>
        /// <returns>The plan name, or <c>null</c> when no plan is present.</returns>
        internal static string? ResolvePlanLabel(PlanDetails details)
        {
            // All three fields are normalized first, so "0", " free " and "Free" compare alike in
            // the active-Free check below.
            var plan = NormalizePlanLabel(details.Plan);
            var planName = NormalizePlanLabel(details.PlanName);
            var tier = NormalizePlanLabel(details.Tier);

            // Only an active subscription whose plan normalizes to Free takes this branch. For
            // example, Status "Active", Plan "0" and PlanName "Creator" yield "Creator", while a
            // PlanName of "unknown" or "0" yields null and the tier is not consulted.
            if (string.Equals(details.Status, "active", StringComparison.OrdinalIgnoreCase) &&
                string.Equals(plan, "Free", StringComparison.OrdinalIgnoreCase))
            {
                return IsUsefulProductName(planName) ? planName : null;
            }

            // Otherwise the first non-null field in the order plan, product name, tier wins. For
            // example, Plan blank, PlanName null and Tier "3" yield "Enterprise".
            return plan ?? planName ?? tier;
        }

        /// <summary>
        /// Position is the numeric plan id: 0 is Free, 1 Basic, 2 Pro, 3 Enterprise.
        /// </summary>
        private static readonly string[] _canonicalPlans = ["Free", "Basic", "Pro", "Enterprise"];

        /// <summary>
        /// Binds JSON property names regardless of case.
        /// </summary>
        private static readonly JsonSerializerOptions _relaxedJsonOptions = new JsonSerializerOptions
        {
            PropertyNameCaseInsensitive = true
        };

        private static string? NormalizePlanLabel(string? raw)
        {
            // Blank or whitespace-only input becomes null, so the ?? chain in ResolvePlanLabel
            // skips it.
            if (string.IsNullOrWhiteSpace(raw)) return null;
            var value = raw.Trim();
            // Numeric IDs map to the canonical plan names.
            if (int.TryParse(value, out var number) && number >= 0 && number < _canonicalPlans.Length)
            {
                return _canonicalPlans[number];
            }
            // Known names get canonical casing (" pro " becomes "Pro"); any other text is returned
            // trimmed, not rejected.
            return Array.Find(_canonicalPlans, p => p.Equals(value, StringComparison.OrdinalIgnoreCase)) ?? value;
        }

        /// <summary>
        /// <c>true</c> for a product name that is worth showing as the plan label — not
        /// "Free" and not an "Unknown" placeholder.
        /// </summary>
        private static bool IsUsefulProductName(string? value) =>
            value != null &&
            !value.Equals("Free", StringComparison.OrdinalIgnoreCase) &&
            !value.Equals("Unknown", StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Fetches the current user's self-serve referral code and Stripe-recorded
        /// successful referral count from the API Gateway.
        /// </summary>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Self-serve referral info.</returns>
        /// <exception cref="Exception">Thrown if the API call fails.</exception>
        public async Task<ReferralInfo> GetReferralInfoAsync(CancellationToken cancellationToken = default)
        {
            var isValid = await _validationService.ValidateAndRefreshAsync(cancellationToken);

            if (!isValid)
            {
                // Unlike the plan-details call, a failed check here throws
                // UnauthorizedAccessException.
                throw new UnauthorizedAccessException("Could not validate AWS credentials.");
            }

            using var client = _httpClientFactory.CreateClient(API_SERVICE_NAME);
            using var response = await client.GetAsync(
                new Uri(_authBaseUri, "referral/me"),
                SERVICE_REGION.SystemName,
                SERVICE_EXECUTE_API,
                _awsCredentials,
                cancellationToken);

            if (!response.IsSuccessStatusCode)
            {
                // The server's "message" or "error" text becomes the exception message, with "HTTP
                // 404"-style text as fallback; the status code travels on the
                // HttpRequestException.
                var body = await response.Content.ReadAsStringAsync(cancellationToken);
                var extracted = TryExtractError(body) ?? $"HTTP {(int)response.StatusCode}";
                throw new HttpRequestException(extracted, null, response.StatusCode);
            }

            // The response is camelCase (`code` / `referredCount`); the DTO matches via
            // the case-insensitive serializer options.
            var info = await response.Content.ReadFromJsonAsync<ReferralInfo>(_relaxedJsonOptions, cancellationToken);
            // A JSON null body deserializes to null and is turned into an exception here.
            return info ?? throw new Exception("Referral info response was null.");
        }

        public async Task<bool> LinkDiscordAccountAsync(LinkDiscordAccountRequest request, CancellationToken cancellationToken = default)
        {
            // A blank id returns false before any credential refresh or network call.
            if (string.IsNullOrWhiteSpace(request.DiscordUserId))
            {
                return false;
            }

            var isValid = await _validationService.ValidateAndRefreshAsync(cancellationToken);
            if (!isValid)
            {
                return false;
            }

            // Default serializer options keep these anonymous property names as the JSON keys, and
            // the DateTime is written in ISO 8601 form.
            var payload = new
            {
                discordUserId = request.DiscordUserId,
                discordUsername = request.DiscordUsername,
                linkedAtUtc = DateTime.UtcNow
            };

            var payloadJson = JsonSerializer.Serialize(payload);

            using var client = _httpClientFactory.CreateClient(API_SERVICE_NAME);
            HttpResponseMessage response;
            try
            {
                response = await client.PostAsync(
                    new Uri($"{DISCORD_BASE_URL}account/discord/link"),
                    new StringContent(payloadJson, Encoding.UTF8, "application/json"),
                    SERVICE_REGION.SystemName,
                    SERVICE_EXECUTE_API,
                    _awsCredentials,
                    cancellationToken);
            }
            catch (Exception ex) when (ex is HttpRequestException or TaskCanceledException)
            {
                _logger.LogWarning(ex, "Discord account link upload failed.");
                return false;
            }

            // Any non-success status also returns false; the body is logged to show the server's
            // reason.
            if (!response.IsSuccessStatusCode)
            {
                var responseBody = await response.Content.ReadAsStringAsync(cancellationToken);
                _logger.LogWarning("Discord account link upload returned status code {StatusCode}: {Body}", response.StatusCode, responseBody);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Uploads the current Twitch stream session summary to the API Gateway.
        /// </summary>
        public async Task PostTwitchStreamSession(int avgViewers, int peakViewers, int streamDurationMinutes, CancellationToken cancellationToken = default)
        {
            // Negative durations are dropped silently; zero is still uploaded.
            if (streamDurationMinutes < 0)
            {
                return;
            }

            // Unlike the Discord link, failures here are only logged, because this method returns
            // nothing to the caller.
            var isValid = await _validationService.ValidateAndRefreshAsync(cancellationToken);
            if (!isValid)
            {
                _logger.LogInformation("Skipping Twitch stream session upload because AWS credentials are not valid yet");
                return;
            }

            var payload = new
            {
                avgViewers = avgViewers.ToString(),
                peakViewers = peakViewers.ToString(),
                streamDuration = streamDurationMinutes.ToString(),
                date = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ")
            };

            var payloadJson = JsonSerializer.Serialize(payload);

            using var client = _httpClientFactory.CreateClient();
            // Bounds the upload at 10 seconds; exceeding it surfaces as TaskCanceledException.
            client.Timeout = TimeSpan.FromSeconds(10);
            try
            {
                using var response = await client.PostAsync(
                    new Uri($"{TWITCH_BASE_URL}twitchdata"),
                    new StringContent(payloadJson, Encoding.UTF8, "application/json"),
                    SERVICE_REGION.SystemName,
                    SERVICE_EXECUTE_API,
                    _awsCredentials,
                    cancellationToken);

                if (!response.IsSuccessStatusCode)
                {
                    _logger.LogWarning("Twitch stream session upload returned status code {StatusCode}", response.StatusCode);
                }
            }
            catch (NotAuthorizedException ex)
            {
                _logger.LogWarning(ex, "Skipping Twitch stream session upload because AWS credentials are not authorized");
            }
            catch (TaskCanceledException ex) when (!cancellationToken.IsCancellationRequested)
            {
                _logger.LogWarning(ex, "Twitch stream session upload timed out");
            }
            catch (HttpRequestException ex)
            {
                _logger.LogWarning(ex, "Failed to upload Twitch stream session due to an HTTP error");
            }
        }

        // ---------------------------------------------------------------
        // Email/password auth endpoints.
        // These do NOT sign requests with SigV4 — they are POSTed
        // directly via the public HttpClient.
        // ---------------------------------------------------------------

        private async Task<(bool ok, string? message)> PostPublicAsync(string path, object payload, CancellationToken cancellationToken = default)
        {
            var payloadJson = JsonSerializer.Serialize(payload);
            using var client = _httpClientFactory.CreateClient(PUBLIC_API_SERVICE_NAME);
            try
            {
                using var response = await client.PostAsync(
                    new Uri(_emailAuthBaseUri, path),
                    new StringContent(payloadJson, Encoding.UTF8, "application/json"),
                    cancellationToken);

                // The body is read before the status check, because the failure path needs it for
                // the error text.
                var body = await response.Content.ReadAsStringAsync(cancellationToken);
                if (response.IsSuccessStatusCode)
                {
                    return (true, null);
                }

                // Error responses carry a "message" or "error" property. If the body
                // isn't JSON, fall back to the status code.
                try
                {
                    // GetString throws on a non-string value, and TryGetProperty throws when the
                    // root is not an object; the catch below absorbs both and falls back to the
                    // status text. A JSON null "message" yields a failure with a null message.
                    using var doc = JsonDocument.Parse(body);
                    if (doc.RootElement.TryGetProperty("message", out var msg))
                    {
                        return (false, msg.GetString());
                    }
                    if (doc.RootElement.TryGetProperty("error", out var err))
                    {
                        return (false, err.GetString());
                    }
                }
                catch { /* not JSON */ }

                return (false, $"HTTP {(int)response.StatusCode}");
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "Public email API call to {Path} failed.", path);
                return (false, ex.Message);
            }
        }

        public async Task<EmailSignUpResult> EmailSignUpAsync(string email, string password, string? referralCode = null, CancellationToken cancellationToken = default)
        {
            var (ok, message) = await PostPublicAsync("account/email/sign-up", new
            {
                email,
                password,
                referralCode = referralCode?.Trim() ?? string.Empty,
                appId = _appId,
            }, cancellationToken);
            return new EmailSignUpResult(ok, message);
        }

        public async Task<EmailConfirmResult> EmailConfirmAsync(string email, string code, CancellationToken cancellationToken = default)
        {
            // Unlike sign-up and resend, the confirm payload carries no appId.
            var (ok, message) = await PostPublicAsync("account/email/confirm", new { email, code }, cancellationToken);
            return new EmailConfirmResult(ok, message);
        }

        public async Task<EmailResendCodeResult> EmailResendCodeAsync(string email, CancellationToken cancellationToken = default)
        {
            var (ok, message) = await PostPublicAsync("account/email/resend-code", new { email, appId = _appId }, cancellationToken);
            return new EmailResendCodeResult(ok, message);
        }

        public async Task<EmailForgotPasswordResult> EmailForgotPasswordAsync(string email, CancellationToken cancellationToken = default)
        {
            var (ok, message) = await PostPublicAsync("account/email/forgot-password", new { email, appId = _appId }, cancellationToken);
            return new EmailForgotPasswordResult(ok, message);
        }

        public async Task<EmailResetPasswordResult> EmailResetPasswordAsync(string email, string code, string newPassword, CancellationToken cancellationToken = default)
        {
            var (ok, message) = await PostPublicAsync("account/email/reset-password", new { email, code, newPassword }, cancellationToken);
            return new EmailResetPasswordResult(ok, message);
        }

        public async Task<EmailChangePasswordResult> EmailChangePasswordAsync(string accessToken, string oldPassword, string newPassword, CancellationToken cancellationToken = default)
        {
            var (ok, message) = await PostPublicAsync("account/email/change-password", new
            {
                accessToken,
                oldPassword,
                newPassword,
            }, cancellationToken);
            return new EmailChangePasswordResult(ok, message);
        }

        public async Task<EmailUpdateAttributesResult> EmailUpdateAttributesAsync(string accessToken, IDictionary<string, string> attributes, CancellationToken cancellationToken = default)
        {
            // The dictionary serializes as a JSON object whose keys are the attribute names as
            // given.
            var payloadJson = JsonSerializer.Serialize(new
            {
                accessToken,
                attributes,
                appId = _appId,
            });

            using var client = _httpClientFactory.CreateClient(PUBLIC_API_SERVICE_NAME);
            try
            {
                using var response = await client.PostAsync(
                    new Uri(_emailAuthBaseUri, "account/email/update-attributes"),
                    new StringContent(payloadJson, Encoding.UTF8, "application/json"),
                    cancellationToken);

                var body = await response.Content.ReadAsStringAsync(cancellationToken);
                if (!response.IsSuccessStatusCode)
                {
                    // Same message/error extraction as the other calls, through the shared helper.
                    var errorMessage = TryExtractError(body) ?? $"HTTP {(int)response.StatusCode}";
                    return new EmailUpdateAttributesResult(false, errorMessage, null);
                }

                // Best-effort parse of codeDelivery from the response.
                CodeDeliveryDetails? delivery = null;
                try
                {
                    using var doc = System.Text.Json.JsonDocument.Parse(body);
                    if (doc.RootElement.TryGetProperty("codeDelivery", out var cd)
                        && cd.ValueKind == System.Text.Json.JsonValueKind.Object)
                    {
                        delivery = new CodeDeliveryDetails
                        {
                            Destination = cd.TryGetProperty("destination", out var d) ? d.GetString() : null,
                            Medium = cd.TryGetProperty("medium", out var m) ? m.GetString() : null,
                            AttributeName = cd.TryGetProperty("attributeName", out var a) ? a.GetString() : null,
                        };
                    }
                }
                catch { /* body wasn't JSON */ }

                return new EmailUpdateAttributesResult(true, null, delivery);
            }
            catch (Exception ex)
            {
                // Any exception, cancellation included, becomes a failed result carrying the
                // exception message.
                _logger.LogWarning(ex, "Update attributes call failed.");
                return new EmailUpdateAttributesResult(false, ex.Message, null);
            }
        }

        public async Task<EmailVerifyAttributeResult> EmailVerifyAttributeAsync(string accessToken, string attributeName, string code, CancellationToken cancellationToken = default)
        {
            var (ok, message) = await PostPublicAsync("account/email/verify-attribute", new
            {
                accessToken,
                attributeName,
                code,
            }, cancellationToken);
            return new EmailVerifyAttributeResult(ok, message);
        }

        public async Task<EmailGetUserResult?> EmailGetUserAsync(string accessToken, CancellationToken cancellationToken = default)
        {
            var payloadJson = JsonSerializer.Serialize(new { accessToken });
            using var client = _httpClientFactory.CreateClient(PUBLIC_API_SERVICE_NAME);
            try
            {
                using var response = await client.PostAsync(
                    new Uri(_emailAuthBaseUri, "account/email/get-user"),
                    new StringContent(payloadJson, Encoding.UTF8, "application/json"),
                    cancellationToken);

                // Non-success, an exception and a JSON null body all yield null, so callers cannot
                // tell these cases apart.
                if (!response.IsSuccessStatusCode)
                {
                    return null;
                }
                // Bind the response case-insensitively.
                var payload = await response.Content.ReadFromJsonAsync<EmailGetUserResult>(_relaxedJsonOptions, cancellationToken);
                return payload;
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "Get-user call failed.");
                return null;
            }
        }

        /// <summary>
        /// Returns null when the body is empty or not JSON, when the root is not an object, or when
        /// it has neither "message" nor "error". "message" is preferred when both exist.
        /// </summary>
        private static string? TryExtractError(string body)
        {
            try
            {
                using var doc = System.Text.Json.JsonDocument.Parse(body);
                if (doc.RootElement.TryGetProperty("message", out var msg))
                {
                    return msg.GetString();
                }
                if (doc.RootElement.TryGetProperty("error", out var err))
                {
                    return err.GetString();
                }
            }
            catch { }
            return null;
        }
    }
}
