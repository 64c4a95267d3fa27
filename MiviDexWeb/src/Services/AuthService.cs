/*
 * Defines two immutable result records, each pairing a success flag with an optional error
 * message.
 */
using System.Collections.Concurrent;
using Amazon;
using Amazon.CognitoIdentity;
using Amazon.CognitoIdentity.Model;
using Amazon.CognitoIdentityProvider;
using Amazon.CognitoIdentityProvider.Model;
using Amazon.Runtime;
using Amazon.Util;
using Microsoft.AspNetCore.Cors;
using Microsoft.AspNetCore.Http;

namespace MiviDex.Web.Services;

/// <summary>
/// Nothing links Success to Error; any combination is accepted.
/// </summary>
public record EmailSignUpResult(bool Success, string? Error);

/// <summary>
/// Same shape as the sign-up result, but a separate type.
/// </summary>
public record EmailConfirmResult(bool Success, string? Error);
