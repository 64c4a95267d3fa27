// Auto-generated lib files — DO NOT EDIT manually.

namespace MiviDex.Web.Rpc.Generated;

public static class AccountRpcTypeScript
{
    public const string Source = """

// Auto-generated RPC client for account
// DO NOT EDIT — regenerate from C# interface IAccountRpc

import { RpcClient, FlatBufferReader, FlatBufferWriter } from '@nordetec/rpc';
import type { RpcSubscription } from '@nordetec/rpc';

export interface AccountStatusDto {
  isLoggedIn: boolean;
  needsRefresh: boolean;
  user: AccountUserDto | null;
  authProvider?: string | null;
  features: (string | null)[];
}

export interface AccountUserDto {
  email?: string | null;
  name?: string | null;
  picture?: string | null;
  referralCode?: string | null;
}

export interface LoginResultDto {
  success: boolean;
  email?: string | null;
  error?: string | null;
  notConfirmed: boolean;
}

export interface PasswordResetResultDto {
  success: boolean;
  error?: string | null;
}

export interface RefreshResultDto {
  success: boolean;
  error?: string | null;
}

export interface SignUpResultDto {
  success: boolean;
  alreadyExists: boolean;
  error?: string | null;
}

function decodeAccountStatusDto(r: FlatBufferReader): AccountStatusDto {
  return {
    isLoggedIn: r.readBool(0),
    needsRefresh: r.readBool(1),
    user: r.readTable(2, decodeAccountUserDto),
    authProvider: r.readString(3),
    features: r.readStringVector(4) ?? [],
  };
}

function decodeAccountUserDto(r: FlatBufferReader): AccountUserDto {
  return {
    email: r.readString(0),
    name: r.readString(1),
    picture: r.readString(2),
    referralCode: r.readString(3),
  };
}

function decodeLoginResultDto(r: FlatBufferReader): LoginResultDto {
  return {
    success: r.readBool(0),
    email: r.readString(1),
    error: r.readString(2),
    notConfirmed: r.readBool(3),
  };
}

function decodePasswordResetResultDto(r: FlatBufferReader): PasswordResetResultDto {
  return {
    success: r.readBool(0),
    error: r.readString(1),
  };
}

function decodeRefreshResultDto(r: FlatBufferReader): RefreshResultDto {
  return {
    success: r.readBool(0),
    error: r.readString(1),
  };
}

function decodeSignUpResultDto(r: FlatBufferReader): SignUpResultDto {
  return {
    success: r.readBool(0),
    alreadyExists: r.readBool(1),
    error: r.readString(2),
  };
}

function buildAccountStatusDto_Args(v: AccountStatusDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeBool(0, v.isLoggedIn);
  writer.writeBool(1, v.needsRefresh);
  if (v.user) writer.writeTable(2, buildAccountUserDto_Args(v.user));
  writer.writeString(3, v.authProvider);
  writer.writeStringVector(4, v.features);
  return writer.finish(5);
}

function buildAccountUserDto_Args(v: AccountUserDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.email);
  writer.writeString(1, v.name);
  writer.writeString(2, v.picture);
  writer.writeString(3, v.referralCode);
  return writer.finish(4);
}

function buildLoginResultDto_Args(v: LoginResultDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeBool(0, v.success);
  writer.writeString(1, v.email);
  writer.writeString(2, v.error);
  writer.writeBool(3, v.notConfirmed);
  return writer.finish(4);
}

function buildPasswordResetResultDto_Args(v: PasswordResetResultDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeBool(0, v.success);
  writer.writeString(1, v.error);
  return writer.finish(2);
}

function buildRefreshResultDto_Args(v: RefreshResultDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeBool(0, v.success);
  writer.writeString(1, v.error);
  return writer.finish(2);
}

function buildSignUpResultDto_Args(v: SignUpResultDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeBool(0, v.success);
  writer.writeBool(1, v.alreadyExists);
  writer.writeString(2, v.error);
  return writer.finish(3);
}

export interface LoginEmailParams {
  email: string;
  password: string;
}

export interface SignUpParams {
  email: string;
  password: string;
  referralCode?: string;
}

export interface ConfirmSignUpParams {
  email: string;
  code: string;
}

export interface ResendConfirmationCodeParams {
  email: string;
}

export interface ForgotPasswordParams {
  email: string;
}

export interface ResetPasswordParams {
  email: string;
  code: string;
  newPassword: string;
}

function buildLoginEmail_Args(v: LoginEmailParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.email);
  writer.writeString(1, v.password);
  return writer.finish(2);
}

function buildSignUp_Args(v: SignUpParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.email);
  writer.writeString(1, v.password);
  writer.writeString(2, v.referralCode);
  return writer.finish(3);
}

function buildConfirmSignUp_Args(v: ConfirmSignUpParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.email);
  writer.writeString(1, v.code);
  return writer.finish(2);
}

function buildResendConfirmationCode_Args(v: ResendConfirmationCodeParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.email);
  return writer.finish(1);
}

function buildForgotPassword_Args(v: ForgotPasswordParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.email);
  return writer.finish(1);
}

function buildResetPassword_Args(v: ResetPasswordParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.email);
  writer.writeString(1, v.code);
  writer.writeString(2, v.newPassword);
  return writer.finish(3);
}

export interface AccountRpc {
  getStatus(): Promise<AccountStatusDto>;
  loginGoogle(): Promise<LoginResultDto>;
  loginEmail(email: string, password: string): Promise<LoginResultDto>;
  refresh(): Promise<RefreshResultDto>;
  logout(): Promise<void>;
  signUp(email: string, password: string, referralCode?: string): Promise<SignUpResultDto>;
  confirmSignUp(email: string, code: string): Promise<SignUpResultDto>;
  resendConfirmationCode(email: string): Promise<SignUpResultDto>;
  forgotPassword(email: string): Promise<PasswordResetResultDto>;
  resetPassword(email: string, code: string, newPassword: string): Promise<PasswordResetResultDto>;
  showPurchasePage(): Promise<void>;
}

export function createAccountRpc(client: RpcClient): AccountRpc {
  return {
    getStatus() {
      return client.rpc('account.get_status', {  }, undefined, (data) => decodeAccountStatusDto(new FlatBufferReader(data)));
    },
    loginGoogle() {
      return client.rpc('account.login_google', {  }, undefined, (data) => decodeLoginResultDto(new FlatBufferReader(data)));
    },
    loginEmail(email, password) {
      return client.rpc('account.login_email', { email, password }, buildLoginEmail_Args, (data) => decodeLoginResultDto(new FlatBufferReader(data)));
    },
    refresh() {
      return client.rpc('account.refresh', {  }, undefined, (data) => decodeRefreshResultDto(new FlatBufferReader(data)));
    },
    logout() {
      return client.rpc('account.logout', {  }, undefined);
    },
    signUp(email, password, referralCode) {
      return client.rpc('account.sign_up', { email, password, referralCode }, buildSignUp_Args, (data) => decodeSignUpResultDto(new FlatBufferReader(data)));
    },
    confirmSignUp(email, code) {
      return client.rpc('account.confirm_sign_up', { email, code }, buildConfirmSignUp_Args, (data) => decodeSignUpResultDto(new FlatBufferReader(data)));
    },
    resendConfirmationCode(email) {
      return client.rpc('account.resend_confirmation_code', { email }, buildResendConfirmationCode_Args, (data) => decodeSignUpResultDto(new FlatBufferReader(data)));
    },
    forgotPassword(email) {
      return client.rpc('account.forgot_password', { email }, buildForgotPassword_Args, (data) => decodePasswordResetResultDto(new FlatBufferReader(data)));
    },
    resetPassword(email, code, newPassword) {
      return client.rpc('account.reset_password', { email, code, newPassword }, buildResetPassword_Args, (data) => decodePasswordResetResultDto(new FlatBufferReader(data)));
    },
    showPurchasePage() {
      return client.rpc('account.show_purchase_page', {  }, undefined);
    },
  };
}

""";
}

public static class AdvisoryRpcTypeScript
{
    public const string Source = """

// Auto-generated RPC client for advisory
// DO NOT EDIT — regenerate from C# interface IAdvisoryRpc

import { RpcClient, FlatBufferReader, FlatBufferWriter } from '@nordetec/rpc';
import type { RpcSubscription } from '@nordetec/rpc';

export interface AdvisoryDto {
  id: string;
  revision: number;
  severity: string;
  dismissible: boolean;
  updatedAt: bigint;
  title: LocalizedTextDto[];
  body: LocalizedTextDto[];
  linkUrl: string;
  linkLabel: LocalizedTextDto[];
  signal: string;
}

export interface AdvisorySetDto {
  advisories: AdvisoryDto[];
}

export interface LocalizedTextDto {
  locale: string;
  text: string;
}

function decodeAdvisoryDto(r: FlatBufferReader): AdvisoryDto {
  return {
    id: r.readString(0) ?? '',
    revision: r.readInt(1),
    severity: r.readString(2) ?? '',
    dismissible: r.readBool(3),
    updatedAt: r.readLong(4),
    title: r.readTableVector(5, decodeLocalizedTextDto) ?? [],
    body: r.readTableVector(6, decodeLocalizedTextDto) ?? [],
    linkUrl: r.readString(7) ?? '',
    linkLabel: r.readTableVector(8, decodeLocalizedTextDto) ?? [],
    signal: r.readString(9) ?? '',
  };
}

function decodeAdvisorySetDto(r: FlatBufferReader): AdvisorySetDto {
  return {
    advisories: r.readTableVector(0, decodeAdvisoryDto) ?? [],
  };
}

function decodeLocalizedTextDto(r: FlatBufferReader): LocalizedTextDto {
  return {
    locale: r.readString(0) ?? '',
    text: r.readString(1) ?? '',
  };
}

function buildAdvisoryDto_Args(v: AdvisoryDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.id);
  writer.writeInt(1, v.revision);
  writer.writeString(2, v.severity);
  writer.writeBool(3, v.dismissible);
  writer.writeLong(4, v.updatedAt);
  writer.writeTableVector(5, v.title.map((e: any) => buildLocalizedTextDto_Args(e)));
  writer.writeTableVector(6, v.body.map((e: any) => buildLocalizedTextDto_Args(e)));
  writer.writeString(7, v.linkUrl);
  writer.writeTableVector(8, v.linkLabel.map((e: any) => buildLocalizedTextDto_Args(e)));
  writer.writeString(9, v.signal);
  return writer.finish(10);
}

function buildAdvisorySetDto_Args(v: AdvisorySetDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeTableVector(0, v.advisories.map((e: any) => buildAdvisoryDto_Args(e)));
  return writer.finish(1);
}

function buildLocalizedTextDto_Args(v: LocalizedTextDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.locale);
  writer.writeString(1, v.text);
  return writer.finish(2);
}

export interface DismissAdvisoryParams {
  id: string;
  revision: number;
}

function buildDismissAdvisory_Args(v: DismissAdvisoryParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.id);
  writer.writeInt(1, v.revision);
  return writer.finish(2);
}

export interface AdvisoryRpc {
  subscribeAdvisories(): Promise<RpcSubscription<AdvisorySetDto>>;
  dismissAdvisory(id: string, revision: number): Promise<void>;
}

export function createAdvisoryRpc(client: RpcClient): AdvisoryRpc {
  return {
    subscribeAdvisories() {
      return client.subscribe('advisory.subscribe_advisories', {  }, undefined, (data) => decodeAdvisorySetDto(new FlatBufferReader(data)));
    },
    dismissAdvisory(id, revision) {
      return client.rpc('advisory.dismiss_advisory', { id, revision }, buildDismissAdvisory_Args);
    },
  };
}

""";
}

public static class BrushRemoteRpcTypeScript
{
    public const string Source = """

// Auto-generated RPC client for brush_remote
// DO NOT EDIT — regenerate from C# interface IBrushRemoteRpc

import { RpcClient, FlatBufferReader, FlatBufferWriter } from '@nordetec/rpc';
import type { RpcSubscription } from '@nordetec/rpc';

export interface BrushSessionStatusDto {
  active: boolean;
  entitled: boolean;
  roomName: string;
  inviteUrl: string;
  inviteUrlWithPassword: string;
  password: string;
  error: string;
  autoStart: boolean;
}

function decodeBrushSessionStatusDto(r: FlatBufferReader): BrushSessionStatusDto {
  return {
    active: r.readBool(0),
    entitled: r.readBool(1),
    roomName: r.readString(2) ?? '',
    inviteUrl: r.readString(3) ?? '',
    inviteUrlWithPassword: r.readString(4) ?? '',
    password: r.readString(5) ?? '',
    error: r.readString(6) ?? '',
    autoStart: r.readBool(7),
  };
}

function buildBrushSessionStatusDto_Args(v: BrushSessionStatusDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeBool(0, v.active);
  writer.writeBool(1, v.entitled);
  writer.writeString(2, v.roomName);
  writer.writeString(3, v.inviteUrl);
  writer.writeString(4, v.inviteUrlWithPassword);
  writer.writeString(5, v.password);
  writer.writeString(6, v.error);
  writer.writeBool(7, v.autoStart);
  return writer.finish(8);
}

export interface KickBrushMemberParams {
  memberId: string;
}

export interface SetBrushRemoteAutoStartParams {
  enabled: boolean;
}

function buildKickBrushMember_Args(v: KickBrushMemberParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.memberId);
  return writer.finish(1);
}

function buildSetBrushRemoteAutoStart_Args(v: SetBrushRemoteAutoStartParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeBool(0, v.enabled);
  return writer.finish(1);
}

export interface Brush_remoteRpc {
  brushStatus(): Promise<BrushSessionStatusDto>;
  startBrushRemote(): Promise<BrushSessionStatusDto>;
  stopBrushRemote(): Promise<void>;
  kickBrushMember(memberId: string): Promise<void>;
  setBrushRemoteAutoStart(enabled: boolean): Promise<BrushSessionStatusDto>;
}

export function createBrush_remoteRpc(client: RpcClient): Brush_remoteRpc {
  return {
    brushStatus() {
      return client.rpc('brush_remote.brush_status', {  }, undefined, (data) => decodeBrushSessionStatusDto(new FlatBufferReader(data)));
    },
    startBrushRemote() {
      return client.rpc('brush_remote.start_brush_remote', {  }, undefined, (data) => decodeBrushSessionStatusDto(new FlatBufferReader(data)));
    },
    stopBrushRemote() {
      return client.rpc('brush_remote.stop_brush_remote', {  }, undefined);
    },
    kickBrushMember(memberId) {
      return client.rpc('brush_remote.kick_brush_member', { memberId }, buildKickBrushMember_Args);
    },
    setBrushRemoteAutoStart(enabled) {
      return client.rpc('brush_remote.set_brush_remote_auto_start', { enabled }, buildSetBrushRemoteAutoStart_Args, (data) => decodeBrushSessionStatusDto(new FlatBufferReader(data)));
    },
  };
}

""";
}
