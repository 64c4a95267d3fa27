namespace MiviDex.Web.Rpc.Generated;

public static class ProfileRpcTypeScript
{
    public const string Source = @"
// Auto-generated RPC client for profile
// DO NOT EDIT — regenerate from C# interface IProfileRpc

import { RpcClient, FlatBufferReader, FlatBufferWriter } from '@nordetec/rpc';
import type { RpcSubscription } from '@nordetec/rpc';

export interface EmailChangeResultDto {
  success: boolean;
  error?: string | null;
  codeDestination?: string | null;
}

export interface ProfileDto {
  email?: string | null;
  emailVerified: boolean;
  givenName?: string | null;
  familyName?: string | null;
  authProvider?: string | null;
  referralCode?: string | null;
  referralBasicUntil?: unknown;
  referralRewardCount: number;
}

export interface ProfileUpdateResultDto {
  success: boolean;
  error?: string | null;
}

function decodeEmailChangeResultDto(r: FlatBufferReader): EmailChangeResultDto {
  return {
    success: r.readBool(0),
    error: r.readString(1),
    codeDestination: r.readString(2),
  };
}

function decodeProfileDto(r: FlatBufferReader): ProfileDto {
  return {
    email: r.readString(0),
    emailVerified: r.readBool(1),
    givenName: r.readString(2),
    familyName: r.readString(3),
    authProvider: r.readString(4),
    referralCode: r.readString(5),
    referralBasicUntil: undefined as any,
    referralRewardCount: r.readInt(7),
  };
}

function decodeProfileUpdateResultDto(r: FlatBufferReader): ProfileUpdateResultDto {
  return {
    success: r.readBool(0),
    error: r.readString(1),
  };
}

function buildEmailChangeResultDto_Args(v: EmailChangeResultDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeBool(0, v.success);
  writer.writeString(1, v.error);
  writer.writeString(2, v.codeDestination);
  return writer.finish(3);
}

function buildProfileDto_Args(v: ProfileDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.email);
  writer.writeBool(1, v.emailVerified);
  writer.writeString(2, v.givenName);
  writer.writeString(3, v.familyName);
  writer.writeString(4, v.authProvider);
  writer.writeString(5, v.referralCode);
  writer.writeInt(7, v.referralRewardCount);
  return writer.finish(8);
}

function buildProfileUpdateResultDto_Args(v: ProfileUpdateResultDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeBool(0, v.success);
  writer.writeString(1, v.error);
  return writer.finish(2);
}

export interface UpdateNameParams {
  givenName: string;
  familyName: string;
}

export interface ChangeEmailParams {
  newEmail: string;
}

export interface VerifyEmailParams {
  code: string;
}

export interface ChangePasswordParams {
  oldPassword: string;
  newPassword: string;
}

function buildUpdateName_Args(v: UpdateNameParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.givenName);
  writer.writeString(1, v.familyName);
  return writer.finish(2);
}

function buildChangeEmail_Args(v: ChangeEmailParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.newEmail);
  return writer.finish(1);
}

function buildVerifyEmail_Args(v: VerifyEmailParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.code);
  return writer.finish(1);
}

function buildChangePassword_Args(v: ChangePasswordParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.oldPassword);
  writer.writeString(1, v.newPassword);
  return writer.finish(2);
}

export interface ProfileRpc {
  getProfile(): Promise<ProfileDto>;
  updateName(givenName: string, familyName: string): Promise<ProfileUpdateResultDto>;
  changeEmail(newEmail: string): Promise<EmailChangeResultDto>;
  verifyEmail(code: string): Promise<ProfileUpdateResultDto>;
  changePassword(oldPassword: string, newPassword: string): Promise<ProfileUpdateResultDto>;
}

export function createProfileRpc(client: RpcClient): ProfileRpc {
  return {
    getProfile() {
      return client.rpc('profile.get_profile', {  }, undefined, (data) => decodeProfileDto(new FlatBufferReader(data)));
    },
    updateName(givenName, familyName) {
      return client.rpc('profile.update_name', { givenName, familyName }, buildUpdateName_Args, (data) => decodeProfileUpdateResultDto(new FlatBufferReader(data)));
    },
    changeEmail(newEmail) {
      return client.rpc('profile.change_email', { newEmail }, buildChangeEmail_Args, (data) => decodeEmailChangeResultDto(new FlatBufferReader(data)));
    },
    verifyEmail(code) {
      return client.rpc('profile.verify_email', { code }, buildVerifyEmail_Args, (data) => decodeProfileUpdateResultDto(new FlatBufferReader(data)));
    },
    changePassword(oldPassword, newPassword) {
      return client.rpc('profile.change_password', { oldPassword, newPassword }, buildChangePassword_Args, (data) => decodeProfileUpdateResultDto(new FlatBufferReader(data)));
    },
  };
}
";
}
