/*
 * Defines the argument types for the account RPC methods and a dispatcher that routes calls by
 * method name to an IAccountRpc implementation. Each args class has a static Serializer. Its
 * Serialize creates a FlatBufferWriter, has WriteFields write each property under a fixed field
 * number, and calls Finish with the field count. Deserialize reads the same numbers back into a
 * new instance. The dispatcher's static table maps every method name to its args type, or to null
 * when the method takes none, and InvokeAsync checks incoming args against that same type before
 * calling the handler. The remaining dispatcher methods answer per-method policy questions, and
 * only GetDispatch looks at the method name.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MiviDex.Rpc;

namespace MiviDex.Web.Rpc.Generated;

/// <summary>Args type for account.login_email</summary>
public sealed class LoginEmail_Args : IRpcSerializable<LoginEmail_Args>
{
    /// <summary>
    /// Field numbers 0 and 1 in WriteFields and Deserialize must stay matched, and Finish receives
    /// the field count, 2.
    /// </summary>
    public string Email { get; set; } = default!;
    public string Password { get; set; } = default!;

    /// <summary>
    /// One serializer instance is created per args type and shared through this static property;
    /// the nested class has no fields, so sharing it carries no per-call state.
    /// </summary>
    public static IRpcSerializer<LoginEmail_Args> Serializer { get; } = new LoginEmail_Args__Serializer();

    private sealed class LoginEmail_Args__Serializer : IRpcSerializer<LoginEmail_Args>
    {
        /// <summary>
        /// Serialize owns the writer from creation to Finish; WriteFields only adds fields, so it
        /// can also write these properties into a writer created elsewhere.
        /// </summary>
        public RpcBuffer Serialize(LoginEmail_Args value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // The count equals the highest field number plus one, here fields 0 and 1. Adding a
            // property means adding a write, a matching read and raising this count together.
            return writer.Finish(2);
        }

        public void WriteFields(FlatBufferWriter writer, LoginEmail_Args value)
        {
            writer.WriteString(0, value.Email);
            writer.WriteString(1, value.Password);
        }

        public LoginEmail_Args Deserialize(FlatBufferReader reader)
        {
            // Each call builds a fresh instance. Any property not assigned below would keep its
            // initial value, which is null despite the non-null declaration.
            var value = new LoginEmail_Args();
            // Field 0 must be read as Email and field 1 as Password; swapping the numbers here
            // would silently swap the two values rather than fail.
            value.Email = reader.ReadString(0);
            value.Password = reader.ReadString(1);
            return value;
        }
    }
}

/// <summary>Args type for account.sign_up</summary>
public sealed class SignUp_Args : IRpcSerializable<SignUp_Args>
{
    public string Email { get; set; } = default!;
    public string Password { get; set; } = default!;
    /// <summary>
    /// ReferralCode is optional: field 2 is written only when it is non-null, and Finish still
    /// declares 3 fields.
    /// </summary>
    public string? ReferralCode { get; set; }

    /// <summary>
    /// Shared like the other args serializers; the nested serializer class keeps no state between
    /// calls.
    /// </summary>
    public static IRpcSerializer<SignUp_Args> Serializer { get; } = new SignUp_Args__Serializer();

    private sealed class SignUp_Args__Serializer : IRpcSerializer<SignUp_Args>
    {
        public RpcBuffer Serialize(SignUp_Args value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // Email is field 0, Password 1 and ReferralCode 2, so the declared count stays 3 even
            // when the referral code write was skipped.
            return writer.Finish(3);
        }

        public void WriteFields(FlatBufferWriter writer, SignUp_Args value)
        {
            // The required strings are written unconditionally, so a null Email or Password is
            // handed to WriteString as is.
            writer.WriteString(0, value.Email);
            writer.WriteString(1, value.Password);
            // Skipping the write lets a missing referral code read back through ReadString(2) on
            // the receiving side.
            if (value.ReferralCode is not null) writer.WriteString(2, value.ReferralCode);
        }

        public SignUp_Args Deserialize(FlatBufferReader reader)
        {
            var value = new SignUp_Args();
            value.Email = reader.ReadString(0);
            value.Password = reader.ReadString(1);
            // ReferralCode is the only property declared string?, so it is the one read where a
            // null result matches the declared type.
            value.ReferralCode = reader.ReadString(2);
            return value;
        }
    }
}

/// <summary>Args type for account.confirm_sign_up</summary>
public sealed class ConfirmSignUp_Args : IRpcSerializable<ConfirmSignUp_Args>
{
    public string Email { get; set; } = default!;
    public string Code { get; set; } = default!;

    public static IRpcSerializer<ConfirmSignUp_Args> Serializer { get; } = new ConfirmSignUp_Args__Serializer();

    private sealed class ConfirmSignUp_Args__Serializer : IRpcSerializer<ConfirmSignUp_Args>
    {
        public RpcBuffer Serialize(ConfirmSignUp_Args value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // Email at 0 and Code at 1 give a count of 2; the same numbers are read back in
            // Deserialize below.
            return writer.Finish(2);
        }

        public void WriteFields(FlatBufferWriter writer, ConfirmSignUp_Args value)
        {
            writer.WriteString(0, value.Email);
            writer.WriteString(1, value.Code);
        }

        public ConfirmSignUp_Args Deserialize(FlatBufferReader reader)
        {
            var value = new ConfirmSignUp_Args();
            // The order of these two reads mirrors WriteFields; the field numbers, not the line
            // order, decide which value lands where.
            value.Email = reader.ReadString(0);
            value.Code = reader.ReadString(1);
            return value;
        }
    }
}

/// <summary>Args type for account.resend_confirmation_code</summary>
public sealed class ResendConfirmationCode_Args : IRpcSerializable<ResendConfirmationCode_Args>
{
    public string Email { get; set; } = default!;

    public static IRpcSerializer<ResendConfirmationCode_Args> Serializer { get; } = new ResendConfirmationCode_Args__Serializer();

    private sealed class ResendConfirmationCode_Args__Serializer : IRpcSerializer<ResendConfirmationCode_Args>
    {
        public RpcBuffer Serialize(ResendConfirmationCode_Args value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // With a single property only field 0 exists, so the count is 1.
            return writer.Finish(1);
        }

        public void WriteFields(FlatBufferWriter writer, ResendConfirmationCode_Args value)
        {
            writer.WriteString(0, value.Email);
        }

        public ResendConfirmationCode_Args Deserialize(FlatBufferReader reader)
        {
            var value = new ResendConfirmationCode_Args();
            value.Email = reader.ReadString(0);
            return value;
        }
    }
}

/// <summary>Args type for account.forgot_password</summary>
public sealed class ForgotPassword_Args : IRpcSerializable<ForgotPassword_Args>
{
    public string Email { get; set; } = default!;

    public static IRpcSerializer<ForgotPassword_Args> Serializer { get; } = new ForgotPassword_Args__Serializer();

    private sealed class ForgotPassword_Args__Serializer : IRpcSerializer<ForgotPassword_Args>
    {
        public RpcBuffer Serialize(ForgotPassword_Args value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // Same single-field layout as the resend confirmation code args: Email at field 0 and
            // a count of 1.
            return writer.Finish(1);
        }

        public void WriteFields(FlatBufferWriter writer, ForgotPassword_Args value)
        {
            writer.WriteString(0, value.Email);
        }

        public ForgotPassword_Args Deserialize(FlatBufferReader reader)
        {
            var value = new ForgotPassword_Args();
            value.Email = reader.ReadString(0);
            return value;
        }
    }
}

/// <summary>Args type for account.reset_password</summary>
public sealed class ResetPassword_Args : IRpcSerializable<ResetPassword_Args>
{
    public string Email { get; set; } = default!;
    public string Code { get; set; } = default!;
    public string NewPassword { get; set; } = default!;

    public static IRpcSerializer<ResetPassword_Args> Serializer { get; } = new ResetPassword_Args__Serializer();

    private sealed class ResetPassword_Args__Serializer : IRpcSerializer<ResetPassword_Args>
    {
        public RpcBuffer Serialize(ResetPassword_Args value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // Three strings numbered 0 to 2 give a count of 3. Code and NewPassword must keep
            // fields 1 and 2 on both sides, or the two values would swap.
            return writer.Finish(3);
        }

        public void WriteFields(FlatBufferWriter writer, ResetPassword_Args value)
        {
            writer.WriteString(0, value.Email);
            writer.WriteString(1, value.Code);
            writer.WriteString(2, value.NewPassword);
        }

        public ResetPassword_Args Deserialize(FlatBufferReader reader)
        {
            var value = new ResetPassword_Args();
            value.Email = reader.ReadString(0);
            value.Code = reader.ReadString(1);
            // NewPassword is read from field 2, matching the last write in WriteFields.
            value.NewPassword = reader.ReadString(2);
            return value;
        }
    }
}

/// <summary>
/// Routes account.* method names to IAccountRpc; the implementation object must implement that
/// interface or the cast throws.
/// </summary>
public sealed class AccountRpcDispatcher : IRpcDispatcher
{
    /// <summary>
    /// A single shared instance is enough because the dispatcher's only data is the static lookup
    /// table, so calls share nothing else.
    /// </summary>
    public static AccountRpcDispatcher Instance { get; } = new();
    /// <summary>
    /// Exposes the table below read-only. A null type marks a method that InvokeAsync calls without
    /// checking args, so any args value passed with it is ignored.
    /// </summary>
    public IReadOnlyDictionary<string, Type> ParameterTypes => _parameterTypes;

    public async Task<object?> InvokeAsync(object implementation, string method, object? args)
    {
        // The cast runs before the method name is examined, so a wrong implementation object
        // throws even when the method name is unknown.
        var impl = (IAccountRpc)implementation;
        // Methods whose handler returns nothing yield null; methods taking arguments reject any
        // args that are not the exact generated type with a BadRequest error.
        switch (method)
        {
            // Methods without an args type pass nothing to their handler; for example,
            // LoginEmail_Args sent with account.get_status is neither checked nor used.
            case "account.get_status":
                return await impl.GetStatus();
            case "account.login_google":
                return await impl.LoginGoogle();
            case "account.login_email":
                // An is-not pattern also fails for null, so a method that needs arguments never
                // reaches its handler when args is missing.
                if (args is not LoginEmail_Args loginEmailArgs)
                    throw RpcException.BadRequest("Method 'account.login_email' requires arguments of type 'LoginEmail_Args'");
                return await impl.LoginEmail(loginEmailArgs.Email, loginEmailArgs.Password);
            case "account.refresh":
                return await impl.Refresh();
            case "account.logout":
                await impl.Logout();
                return null;
            case "account.sign_up":
                if (args is not SignUp_Args signUpArgs)
                    throw RpcException.BadRequest("Method 'account.sign_up' requires arguments of type 'SignUp_Args'");
                // ReferralCode is forwarded unchanged, so SignUp receives null when the sender
                // left field 2 out.
                return await impl.SignUp(signUpArgs.Email, signUpArgs.Password, signUpArgs.ReferralCode);
            case "account.confirm_sign_up":
                if (args is not ConfirmSignUp_Args confirmSignUpArgs)
                    throw RpcException.BadRequest("Method 'account.confirm_sign_up' requires arguments of type 'ConfirmSignUp_Args'");
                return await impl.ConfirmSignUp(confirmSignUpArgs.Email, confirmSignUpArgs.Code);
            case "account.resend_confirmation_code":
                if (args is not ResendConfirmationCode_Args resendConfirmationCodeArgs)
                    throw RpcException.BadRequest("Method 'account.resend_confirmation_code' requires arguments of type 'ResendConfirmationCode_Args'");
                return await impl.ResendConfirmationCode(resendConfirmationCodeArgs.Email);
            case "account.forgot_password":
                if (args is not ForgotPassword_Args forgotPasswordArgs)
                    throw RpcException.BadRequest("Method 'account.forgot_password' requires arguments of type 'ForgotPassword_Args'");
                return await impl.ForgotPassword(forgotPasswordArgs.Email);
            case "account.reset_password":
                if (args is not ResetPassword_Args resetPasswordArgs)
                    throw RpcException.BadRequest("Method 'account.reset_password' requires arguments of type 'ResetPassword_Args'");
                // All three strings are passed by property name, so the handler sees the same
                // Email, Code and NewPassword that Deserialize read from fields 0, 1 and 2.
                return await impl.ResetPassword(resetPasswordArgs.Email, resetPasswordArgs.Code, resetPasswordArgs.NewPassword);
            case "account.show_purchase_page":
                await impl.ShowPurchasePage();
                return null;
            default:
                // Unknown names throw InvalidOperationException, not a BadRequest, so they surface
                // differently from wrong arguments.
                throw new InvalidOperationException($"Unknown method: {method}");
        }
    }

    // Lookup tables for method metadata (source-generated, zero reflection at runtime)

    private static readonly Dictionary<string, Type?> _parameterTypes = new()
    {
        ["account.get_status"] = null,
        ["account.login_google"] = null,
        ["account.login_email"] = typeof(LoginEmail_Args),
        ["account.refresh"] = null,
        ["account.logout"] = null,
        ["account.sign_up"] = typeof(SignUp_Args),
        ["account.confirm_sign_up"] = typeof(ConfirmSignUp_Args),
        ["account.resend_confirmation_code"] = typeof(ResendConfirmationCode_Args),
        ["account.forgot_password"] = typeof(ForgotPassword_Args),
        ["account.reset_password"] = typeof(ResetPassword_Args),
        ["account.show_purchase_page"] = null
    };

    /// <summary>
    /// No account method is a subscription, so none of them has an event channel.
    /// </summary>
    public bool IsSubscription(string method)
    {
        // The switch has only a discard arm, so every name yields false, including names missing
        // from the method table.
        return method switch
        {
            _ => false
        };
    }

    /// <summary>
    /// Follows the same pattern as IsSubscription: there are no per-method arms.
    /// </summary>
    public string? GetChannel(string method)
    {
        // Every name yields null, whether or not it is a known method, which agrees with
        // IsSubscription always answering false.
        return method switch
        {
            _ => null
        };
    }

    /// <summary>
    /// Every account method requires authentication, including the login, sign-up and
    /// password-reset calls.
    /// </summary>
    public bool RequiresAuth(string method)
    {
        // The name is never checked against the method table, so unknown names also report that
        // authentication is required.
        return method switch
        {
            _ => true
        };
    }
    /// <summary>
    /// Only account.get_status is dispatched concurrently; every other method, including unlisted
    /// names, is dispatched in order.
    /// </summary>
    public RpcDispatch GetDispatch(string method) => method switch
    {
        "account.get_status" => RpcDispatch.Concurrent,
        _ => RpcDispatch.Sequential,
    };
}
