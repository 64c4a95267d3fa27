namespace MiviDex.Web.Rpc.Generated;

public static class CompanionRpcTypeScript
{
    public const string Source = @"
// Auto-generated RPC client for companion
// DO NOT EDIT — regenerate from C# interface ICompanionRpc

import { RpcClient, FlatBufferReader, FlatBufferWriter } from '@nordetec/rpc';
import type { RpcSubscription } from '@nordetec/rpc';

/** Opaque FlatBuffer type — raw bytes from the server. Use domain-specific deserializer. */
export type CinematicPlayback = Uint8Array;

export interface CasterActiveOverlayDto {
  overlayName: string;
  buttonId: string;
  timePeriod: number;
  team: number;
  players: CasterPlayerPickDto[];
}

export interface CasterActiveOverlaysDto {
  overlays: (string | null)[];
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

export interface CasterCommandResultDto {
  ok: boolean;
  error: string;
  entryJson: string;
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

export interface CompanionSeriesSummaryDto {
  id: number;
  label: string;
  completed: boolean;
}

export interface CompanionSlowStateDto {
  currentSeriesId?: number;
  series: CompanionSeriesSummaryDto[];
  pregameStyleSets: (string | null)[];
  ingameStyleSets: (string | null)[];
  postgameStyleSets: (string | null)[];
}

export interface CompanionStatusDto {
  version: string;
  championSelectMock: boolean;
  ingameMock: boolean;
  postgameMock: boolean;
  postgameActiveComponent: string;
  hotkeysEnabled: boolean;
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

function decodeCasterActiveOverlaysDto(r: FlatBufferReader): CasterActiveOverlaysDto {
  return {
    overlays: r.readStringVector(0) ?? [],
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

function decodeCasterCommandResultDto(r: FlatBufferReader): CasterCommandResultDto {
  return {
    ok: r.readBool(0),
    error: r.readString(1) ?? '',
    entryJson: r.readString(2) ?? '',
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

function decodeCompanionSeriesSummaryDto(r: FlatBufferReader): CompanionSeriesSummaryDto {
  return {
    id: r.readUInt(0),
    label: r.readString(1) ?? '',
    completed: r.readBool(2),
  };
}

function decodeCompanionSlowStateDto(r: FlatBufferReader): CompanionSlowStateDto {
  return {
    currentSeriesId: r.readUInt(0),
    series: r.readTableVector(1, decodeCompanionSeriesSummaryDto) ?? [],
    pregameStyleSets: r.readStringVector(2) ?? [],
    ingameStyleSets: r.readStringVector(3) ?? [],
    postgameStyleSets: r.readStringVector(4) ?? [],
  };
}

function decodeCompanionStatusDto(r: FlatBufferReader): CompanionStatusDto {
  return {
    version: r.readString(0) ?? '',
    championSelectMock: r.readBool(1),
    ingameMock: r.readBool(2),
    postgameMock: r.readBool(3),
    postgameActiveComponent: r.readString(4) ?? '',
    hotkeysEnabled: r.readBool(5),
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

function buildCasterActiveOverlaysDto_Args(v: CasterActiveOverlaysDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeStringVector(0, v.overlays);
  return writer.finish(1);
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

function buildCasterCommandResultDto_Args(v: CasterCommandResultDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeBool(0, v.ok);
  writer.writeString(1, v.error);
  writer.writeString(2, v.entryJson);
  return writer.finish(3);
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

function buildCompanionSeriesSummaryDto_Args(v: CompanionSeriesSummaryDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeUInt(0, v.id);
  writer.writeString(1, v.label);
  writer.writeBool(2, v.completed);
  return writer.finish(3);
}

function buildCompanionSlowStateDto_Args(v: CompanionSlowStateDto): Uint8Array {
  const writer = new FlatBufferWriter();
  if (v.currentSeriesId != null) writer.writeUInt(0, v.currentSeriesId);
  writer.writeTableVector(1, v.series.map((e: any) => buildCompanionSeriesSummaryDto_Args(e)));
  writer.writeStringVector(2, v.pregameStyleSets);
  writer.writeStringVector(3, v.ingameStyleSets);
  writer.writeStringVector(4, v.postgameStyleSets);
  return writer.finish(5);
}

function buildCompanionStatusDto_Args(v: CompanionStatusDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.version);
  writer.writeBool(1, v.championSelectMock);
  writer.writeBool(2, v.ingameMock);
  writer.writeBool(3, v.postgameMock);
  writer.writeString(4, v.postgameActiveComponent);
  writer.writeBool(5, v.hotkeysEnabled);
  return writer.finish(6);
}

export interface ExecuteCasterCommandParams {
  cmd: CasterCommandDto;
}

export interface CinematicArmParams {
  id: string;
}

export interface CinematicPlayParams {
  id: string;
}

export interface SetMockParams {
  phase: string;
  enabled: boolean;
}

export interface ShowPostgameComponentParams {
  componentType: string;
  scope: string;
  teamSide: number;
  playerIndex: number;
}

export interface SetOverlayShowingParams {
  overlayName: string;
  show: boolean;
}

export interface SelectSeriesParams {
  seriesId: number;
}

export interface SetBestOfParams {
  bestOf: number;
}

export interface SetGameResultParams {
  selection: string;
  gameId: number;
}

export interface SwapSidesParams {
  seriesId: number;
}

export interface ActivateStyleSetParams {
  phase: string;
  name: string;
}

export interface SetHotkeysEnabledParams {
  enabled: boolean;
}

function buildExecuteCasterCommand_Args(v: ExecuteCasterCommandParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeTable(0, buildCasterCommandDto_Args(v.cmd));
  return writer.finish(1);
}

function buildCinematicArm_Args(v: CinematicArmParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.id);
  return writer.finish(1);
}

function buildCinematicPlay_Args(v: CinematicPlayParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.id);
  return writer.finish(1);
}

function buildSetMock_Args(v: SetMockParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.phase);
  writer.writeBool(1, v.enabled);
  return writer.finish(2);
}

function buildShowPostgameComponent_Args(v: ShowPostgameComponentParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.componentType);
  writer.writeString(1, v.scope);
  writer.writeInt(2, v.teamSide);
  writer.writeInt(3, v.playerIndex);
  return writer.finish(4);
}

function buildSetOverlayShowing_Args(v: SetOverlayShowingParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.overlayName);
  writer.writeBool(1, v.show);
  return writer.finish(2);
}

function buildSelectSeries_Args(v: SelectSeriesParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeUInt(0, v.seriesId);
  return writer.finish(1);
}

function buildSetBestOf_Args(v: SetBestOfParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeInt(0, v.bestOf);
  return writer.finish(1);
}

function buildSetGameResult_Args(v: SetGameResultParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.selection);
  writer.writeUInt(1, v.gameId);
  return writer.finish(2);
}

function buildSwapSides_Args(v: SwapSidesParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeUInt(0, v.seriesId);
  return writer.finish(1);
}

function buildActivateStyleSet_Args(v: ActivateStyleSetParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.phase);
  writer.writeString(1, v.name);
  return writer.finish(2);
}

function buildSetHotkeysEnabled_Args(v: SetHotkeysEnabledParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeBool(0, v.enabled);
  return writer.finish(1);
}

export interface CompanionRpc {
  executeCasterCommand(cmd: CasterCommandDto): Promise<CasterCommandResultDto>;
  getActiveOverlays(): Promise<CasterActiveOverlaysDto>;
  subscribePanelState(): Promise<RpcSubscription<CasterPanelStateDto>>;
  cinematicArm(id: string): Promise<void>;
  cinematicGo(): Promise<void>;
  cinematicPlay(id: string): Promise<void>;
  cinematicStop(): Promise<void>;
  subscribeCinematicPlayback(): Promise<RpcSubscription<CinematicPlayback>>;
  getStatus(): Promise<CompanionStatusDto>;
  getSlowState(): Promise<CompanionSlowStateDto>;
  setMock(phase: string, enabled: boolean): Promise<void>;
  showPostgameComponent(componentType: string, scope: string, teamSide: number, playerIndex: number): Promise<void>;
  clearPostgameComponent(): Promise<void>;
  setOverlayShowing(overlayName: string, show: boolean): Promise<void>;
  selectSeries(seriesId: number): Promise<void>;
  setBestOf(bestOf: number): Promise<void>;
  setGameResult(selection: string, gameId: number): Promise<void>;
  swapSides(seriesId: number): Promise<void>;
  activateStyleSet(phase: string, name: string): Promise<void>;
  setHotkeysEnabled(enabled: boolean): Promise<void>;
}

export function createCompanionRpc(client: RpcClient): CompanionRpc {
  return {
    executeCasterCommand(cmd) {
      return client.rpc('companion.execute_caster_command', { cmd }, buildExecuteCasterCommand_Args, (data) => decodeCasterCommandResultDto(new FlatBufferReader(data)));
    },
    getActiveOverlays() {
      return client.rpc('companion.get_active_overlays', {  }, undefined, (data) => decodeCasterActiveOverlaysDto(new FlatBufferReader(data)));
    },
    subscribePanelState() {
      return client.subscribe('companion.subscribe_panel_state', {  }, undefined, (data) => decodeCasterPanelStateDto(new FlatBufferReader(data)));
    },
    cinematicArm(id) {
      return client.rpc('companion.cinematic_arm', { id }, buildCinematicArm_Args);
    },
    cinematicGo() {
      return client.rpc('companion.cinematic_go', {  }, undefined);
    },
    cinematicPlay(id) {
      return client.rpc('companion.cinematic_play', { id }, buildCinematicPlay_Args);
    },
    cinematicStop() {
      return client.rpc('companion.cinematic_stop', {  }, undefined);
    },
    subscribeCinematicPlayback() {
      return client.subscribe('companion.subscribe_cinematic_playback', {  }, undefined);
    },
    getStatus() {
      return client.rpc('companion.get_status', {  }, undefined, (data) => decodeCompanionStatusDto(new FlatBufferReader(data)));
    },
    getSlowState() {
      return client.rpc('companion.get_slow_state', {  }, undefined, (data) => decodeCompanionSlowStateDto(new FlatBufferReader(data)));
    },
    setMock(phase, enabled) {
      return client.rpc('companion.set_mock', { phase, enabled }, buildSetMock_Args);
    },
    showPostgameComponent(componentType, scope, teamSide, playerIndex) {
      return client.rpc('companion.show_postgame_component', { componentType, scope, teamSide, playerIndex }, buildShowPostgameComponent_Args);
    },
    clearPostgameComponent() {
      return client.rpc('companion.clear_postgame_component', {  }, undefined);
    },
    setOverlayShowing(overlayName, show) {
      return client.rpc('companion.set_overlay_showing', { overlayName, show }, buildSetOverlayShowing_Args);
    },
    selectSeries(seriesId) {
      return client.rpc('companion.select_series', { seriesId }, buildSelectSeries_Args);
    },
    setBestOf(bestOf) {
      return client.rpc('companion.set_best_of', { bestOf }, buildSetBestOf_Args);
    },
    setGameResult(selection, gameId) {
      return client.rpc('companion.set_game_result', { selection, gameId }, buildSetGameResult_Args);
    },
    swapSides(seriesId) {
      return client.rpc('companion.swap_sides', { seriesId }, buildSwapSides_Args);
    },
    activateStyleSet(phase, name) {
      return client.rpc('companion.activate_style_set', { phase, name }, buildActivateStyleSet_Args);
    },
    setHotkeysEnabled(enabled) {
      return client.rpc('companion.set_hotkeys_enabled', { enabled }, buildSetHotkeysEnabled_Args);
    },
  };
}
";
}
