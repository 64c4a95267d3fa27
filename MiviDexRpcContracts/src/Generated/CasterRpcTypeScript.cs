namespace MiviDex.Rpc.Contracts.Generated;

public static class CasterRpcTypeScript
{
    public const string Source = """

// Auto-generated RPC client for caster
// DO NOT EDIT — regenerate from C# interface ICasterRpc

import { RpcClient, FlatBufferReader, FlatBufferWriter } from '@nordetec/rpc';
import type { RpcSubscription } from '@nordetec/rpc';

export interface CasterActiveOverlayDto {
  overlayName: string;
  buttonId: string;
  timePeriod: number;
  team: number;
  players: CasterPlayerPickDto[];
}

export interface CasterButtonDto {
  buttonId: string;
  name: string;
  overlayName: string;
  backgroundColor: string;
  hasSettings: boolean;
  allowSinglePlayers: boolean;
  allowTimePeriod: boolean;
  available: boolean;
  pageId: string;
  position: number;
  label: string;
  actionType: string;
  targetPageId: string;
  allowTeams: boolean;
}

export interface CasterCommandDto {
  roomName: string;
  commandId: string;
  senderMemberId: string;
  senderName: string;
  commandType: string;
  buttonId: string;
  postgameId: number;
  show: boolean;
  timePeriod: number;
  team: number;
  players: CasterPlayerPickDto[];
  playerIndex: number;
  displayMode: number;
  dps: boolean;
  pageId: string;
  clearTargeting: boolean;
  accessKey: string;
}

export interface CasterPageStateDto {
  pageId: string;
  name: string;
  order: number;
}

export interface CasterPanelStateDto {
  roomName: string;
  revision: bigint;
  sessionActive: boolean;
  gamePhase: number;
  gameName: string;
  blueTeamName: string;
  redTeamName: string;
  ingameButtons: CasterButtonDto[];
  postgameButtons: CasterPostgameButtonDto[];
  activeOverlays: CasterActiveOverlayDto[];
  disabledOverlays: (string | null)[];
  roster: CasterRosterEntryDto[];
  pages: CasterPageStateDto[];
  activePageId: string;
  rosterHidden: boolean;
  eventFeedHidden: boolean;
  teamfightHidden: boolean;
  postgameHidden: boolean;
  postgamePages: CasterPageStateDto[];
  activePostgameComponent: string;
  accessKey: string;
}

export interface CasterPlayerPickDto {
  team: number;
  role: number;
}

export interface CasterPostgameButtonDto {
  id: number;
  name: string;
  componentName: string;
  backgroundColor: string;
  allowPlayers: boolean;
  allowTeams: boolean;
  requiresCompletedGame: boolean;
  available: boolean;
  pageId: string;
  position: number;
  allowStats: boolean;
}

export interface CasterRosterEntryDto {
  playerIndex: number;
  summonerName: string;
  championName: string;
  team: number;
}

function decodeCasterActiveOverlayDto(r: FlatBufferReader): CasterActiveOverlayDto {
  return {
    overlayName: r.readString(0) ?? '',
    buttonId: r.readString(1) ?? '',
    timePeriod: r.readInt(2),
    team: r.readInt(3),
    players: r.readTableVector(4, decodeCasterPlayerPickDto) ?? [],
  };
}

function decodeCasterButtonDto(r: FlatBufferReader): CasterButtonDto {
  return {
    buttonId: r.readString(0) ?? '',
    name: r.readString(1) ?? '',
    overlayName: r.readString(2) ?? '',
    backgroundColor: r.readString(3) ?? '',
    hasSettings: r.readBool(4),
    allowSinglePlayers: r.readBool(5),
    allowTimePeriod: r.readBool(6),
    available: r.readBool(7),
    pageId: r.readString(8) ?? '',
    position: r.readInt(9),
    label: r.readString(10) ?? '',
    actionType: r.readString(11) ?? '',
    targetPageId: r.readString(12) ?? '',
    allowTeams: r.readBool(13),
  };
}

function decodeCasterCommandDto(r: FlatBufferReader): CasterCommandDto {
  return {
    roomName: r.readString(0) ?? '',
    commandId: r.readString(1) ?? '',
    senderMemberId: r.readString(2) ?? '',
    senderName: r.readString(3) ?? '',
    commandType: r.readString(4) ?? '',
    buttonId: r.readString(5) ?? '',
    postgameId: r.readInt(6),
    show: r.readBool(7),
    timePeriod: r.readInt(8),
    team: r.readInt(9),
    players: r.readTableVector(10, decodeCasterPlayerPickDto) ?? [],
    playerIndex: r.readInt(11),
    displayMode: r.readInt(12),
    dps: r.readBool(13),
    pageId: r.readString(14) ?? '',
    clearTargeting: r.readBool(15),
    accessKey: r.readString(16) ?? '',
  };
}

function decodeCasterPageStateDto(r: FlatBufferReader): CasterPageStateDto {
  return {
    pageId: r.readString(0) ?? '',
    name: r.readString(1) ?? '',
    order: r.readInt(2),
  };
}

function decodeCasterPanelStateDto(r: FlatBufferReader): CasterPanelStateDto {
  return {
    roomName: r.readString(0) ?? '',
    revision: r.readLong(1),
    sessionActive: r.readBool(2),
    gamePhase: r.readInt(3),
    gameName: r.readString(4) ?? '',
    blueTeamName: r.readString(5) ?? '',
    redTeamName: r.readString(6) ?? '',
    ingameButtons: r.readTableVector(7, decodeCasterButtonDto) ?? [],
    postgameButtons: r.readTableVector(8, decodeCasterPostgameButtonDto) ?? [],
    activeOverlays: r.readTableVector(9, decodeCasterActiveOverlayDto) ?? [],
    disabledOverlays: r.readStringVector(10) ?? [],
    roster: r.readTableVector(11, decodeCasterRosterEntryDto) ?? [],
    pages: r.readTableVector(12, decodeCasterPageStateDto) ?? [],
    activePageId: r.readString(13) ?? '',
    rosterHidden: r.readBool(14),
    eventFeedHidden: r.readBool(15),
    teamfightHidden: r.readBool(16),
    postgameHidden: r.readBool(17),
    postgamePages: r.readTableVector(18, decodeCasterPageStateDto) ?? [],
    activePostgameComponent: r.readString(19) ?? '',
    accessKey: r.readString(20) ?? '',
  };
}

function decodeCasterPlayerPickDto(r: FlatBufferReader): CasterPlayerPickDto {
  return {
    team: r.readInt(0),
    role: r.readInt(1),
  };
}

function decodeCasterPostgameButtonDto(r: FlatBufferReader): CasterPostgameButtonDto {
  return {
    id: r.readInt(0),
    name: r.readString(1) ?? '',
    componentName: r.readString(2) ?? '',
    backgroundColor: r.readString(3) ?? '',
    allowPlayers: r.readBool(4),
    allowTeams: r.readBool(5),
    requiresCompletedGame: r.readBool(6),
    available: r.readBool(7),
    pageId: r.readString(8) ?? '',
    position: r.readInt(9),
    allowStats: r.readBool(10),
  };
}

function decodeCasterRosterEntryDto(r: FlatBufferReader): CasterRosterEntryDto {
  return {
    playerIndex: r.readInt(0),
    summonerName: r.readString(1) ?? '',
    championName: r.readString(2) ?? '',
    team: r.readInt(3),
  };
}

function buildCasterActiveOverlayDto_Args(v: CasterActiveOverlayDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.overlayName);
  writer.writeString(1, v.buttonId);
  writer.writeInt(2, v.timePeriod);
  writer.writeInt(3, v.team);
  writer.writeTableVector(4, v.players.map((e: any) => buildCasterPlayerPickDto_Args(e)));
  return writer.finish(5);
}

function buildCasterButtonDto_Args(v: CasterButtonDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.buttonId);
  writer.writeString(1, v.name);
  writer.writeString(2, v.overlayName);
  writer.writeString(3, v.backgroundColor);
  writer.writeBool(4, v.hasSettings);
  writer.writeBool(5, v.allowSinglePlayers);
  writer.writeBool(6, v.allowTimePeriod);
  writer.writeBool(7, v.available);
  writer.writeString(8, v.pageId);
  writer.writeInt(9, v.position);
  writer.writeString(10, v.label);
  writer.writeString(11, v.actionType);
  writer.writeString(12, v.targetPageId);
  writer.writeBool(13, v.allowTeams);
  return writer.finish(14);
}

function buildCasterCommandDto_Args(v: CasterCommandDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.roomName);
  writer.writeString(1, v.commandId);
  writer.writeString(2, v.senderMemberId);
  writer.writeString(3, v.senderName);
  writer.writeString(4, v.commandType);
  writer.writeString(5, v.buttonId);
  writer.writeInt(6, v.postgameId);
  writer.writeBool(7, v.show);
  writer.writeInt(8, v.timePeriod);
  writer.writeInt(9, v.team);
  writer.writeTableVector(10, v.players.map((e: any) => buildCasterPlayerPickDto_Args(e)));
  writer.writeInt(11, v.playerIndex);
  writer.writeInt(12, v.displayMode);
  writer.writeBool(13, v.dps);
  writer.writeString(14, v.pageId);
  writer.writeBool(15, v.clearTargeting);
  writer.writeString(16, v.accessKey);
  return writer.finish(17);
}

function buildCasterPageStateDto_Args(v: CasterPageStateDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.pageId);
  writer.writeString(1, v.name);
  writer.writeInt(2, v.order);
  return writer.finish(3);
}

function buildCasterPanelStateDto_Args(v: CasterPanelStateDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.roomName);
  writer.writeLong(1, v.revision);
  writer.writeBool(2, v.sessionActive);
  writer.writeInt(3, v.gamePhase);
  writer.writeString(4, v.gameName);
  writer.writeString(5, v.blueTeamName);
  writer.writeString(6, v.redTeamName);
  writer.writeTableVector(7, v.ingameButtons.map((e: any) => buildCasterButtonDto_Args(e)));
  writer.writeTableVector(8, v.postgameButtons.map((e: any) => buildCasterPostgameButtonDto_Args(e)));
  writer.writeTableVector(9, v.activeOverlays.map((e: any) => buildCasterActiveOverlayDto_Args(e)));
  writer.writeStringVector(10, v.disabledOverlays);
  writer.writeTableVector(11, v.roster.map((e: any) => buildCasterRosterEntryDto_Args(e)));
  writer.writeTableVector(12, v.pages.map((e: any) => buildCasterPageStateDto_Args(e)));
  writer.writeString(13, v.activePageId);
  writer.writeBool(14, v.rosterHidden);
  writer.writeBool(15, v.eventFeedHidden);
  writer.writeBool(16, v.teamfightHidden);
  writer.writeBool(17, v.postgameHidden);
  writer.writeTableVector(18, v.postgamePages.map((e: any) => buildCasterPageStateDto_Args(e)));
  writer.writeString(19, v.activePostgameComponent);
  writer.writeString(20, v.accessKey);
  return writer.finish(21);
}

function buildCasterPlayerPickDto_Args(v: CasterPlayerPickDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeInt(0, v.team);
  writer.writeInt(1, v.role);
  return writer.finish(2);
}

function buildCasterPostgameButtonDto_Args(v: CasterPostgameButtonDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeInt(0, v.id);
  writer.writeString(1, v.name);
  writer.writeString(2, v.componentName);
  writer.writeString(3, v.backgroundColor);
  writer.writeBool(4, v.allowPlayers);
  writer.writeBool(5, v.allowTeams);
  writer.writeBool(6, v.requiresCompletedGame);
  writer.writeBool(7, v.available);
  writer.writeString(8, v.pageId);
  writer.writeInt(9, v.position);
  writer.writeBool(10, v.allowStats);
  return writer.finish(11);
}

function buildCasterRosterEntryDto_Args(v: CasterRosterEntryDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeInt(0, v.playerIndex);
  writer.writeString(1, v.summonerName);
  writer.writeString(2, v.championName);
  writer.writeInt(3, v.team);
  return writer.finish(4);
}

export interface SendCommandParams {
  cmd: CasterCommandDto;
}

export interface PublishPanelStateParams {
  state: CasterPanelStateDto;
}

export interface GetPanelStateParams {
  roomName: string;
}

export interface ClearPanelStateParams {
  roomName: string;
}

export interface RevokeAccessKeyParams {
  roomName: string;
  accessKey: string;
}

export interface SubscribeCommandsParams {
  roomName: string;
}

export interface SubscribePanelStateParams {
  roomName: string;
}

function buildSendCommand_Args(v: SendCommandParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeTable(0, buildCasterCommandDto_Args(v.cmd));
  return writer.finish(1);
}

function buildPublishPanelState_Args(v: PublishPanelStateParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeTable(0, buildCasterPanelStateDto_Args(v.state));
  return writer.finish(1);
}

function buildGetPanelState_Args(v: GetPanelStateParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.roomName);
  return writer.finish(1);
}

function buildClearPanelState_Args(v: ClearPanelStateParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.roomName);
  return writer.finish(1);
}

function buildRevokeAccessKey_Args(v: RevokeAccessKeyParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.roomName);
  writer.writeString(1, v.accessKey);
  return writer.finish(2);
}

function buildSubscribeCommands_Args(v: SubscribeCommandsParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.roomName);
  return writer.finish(1);
}

function buildSubscribePanelState_Args(v: SubscribePanelStateParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.roomName);
  return writer.finish(1);
}

export interface CasterRpc {
  sendCommand(cmd: CasterCommandDto): Promise<void>;
  publishPanelState(state: CasterPanelStateDto): Promise<void>;
  getPanelState(roomName: string): Promise<CasterPanelStateDto>;
  clearPanelState(roomName: string): Promise<void>;
  revokeAccessKey(roomName: string, accessKey: string): Promise<void>;
  subscribeCommands(roomName: string): Promise<RpcSubscription<CasterCommandDto>>;
  subscribePanelState(roomName: string): Promise<RpcSubscription<CasterPanelStateDto>>;
}

export function createCasterRpc(client: RpcClient): CasterRpc {
  return {
    sendCommand(cmd) {
      return client.rpc('caster.send_command', { cmd }, buildSendCommand_Args);
    },
    publishPanelState(state) {
      return client.rpc('caster.publish_panel_state', { state }, buildPublishPanelState_Args);
    },
    getPanelState(roomName) {
      return client.rpc('caster.get_panel_state', { roomName }, buildGetPanelState_Args, (data) => decodeCasterPanelStateDto(new FlatBufferReader(data)));
    },
    clearPanelState(roomName) {
      return client.rpc('caster.clear_panel_state', { roomName }, buildClearPanelState_Args);
    },
    revokeAccessKey(roomName, accessKey) {
      return client.rpc('caster.revoke_access_key', { roomName, accessKey }, buildRevokeAccessKey_Args);
    },
    subscribeCommands(roomName) {
      return client.subscribe('caster.subscribe_commands', { roomName }, buildSubscribeCommands_Args, (data) => decodeCasterCommandDto(new FlatBufferReader(data)));
    },
    subscribePanelState(roomName) {
      return client.subscribe('caster.subscribe_panel_state', { roomName }, buildSubscribePanelState_Args, (data) => decodeCasterPanelStateDto(new FlatBufferReader(data)));
    },
  };
}

""";
}
