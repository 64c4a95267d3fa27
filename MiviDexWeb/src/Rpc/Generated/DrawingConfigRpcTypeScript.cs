namespace MiviDex.Web.Rpc.Generated;

public static class DrawingConfigRpcTypeScript
{
    public const string Source = """

// Auto-generated RPC client for drawing_config
// DO NOT EDIT — regenerate from C# interface IDrawingConfigRpc

import { RpcClient, FlatBufferReader, FlatBufferWriter } from '@nordetec/rpc';
import type { RpcSubscription } from '@nordetec/rpc';

export interface BrushPresetDto {
  id: string;
  name: string;
  color?: string | null;
  width: number;
  layer?: string | null;
  startTip?: string | null;
  endTip?: string | null;
  lineStyle?: string | null;
  vanishTime: number;
  timeMode?: string | null;
  areaMode?: string | null;
  outlineColor?: string | null;
  hasOutline: number;
  fillColor?: string | null;
  fillOpacity: number;
}

export interface BrushPresetListDto {
  presets: BrushPresetDto[];
}

export interface PenInputSettingsDto {
  penPressureEnabled: boolean;
  penPressureMinScale: number;
  penPressureCurve: PressureCurvePointDto[];
  touchPanEnabled: boolean;
  touchPanWhileDrawingOff: boolean;
  penEraserEnabled: boolean;
  penCursorHideEnabled: boolean;
  anchorClickSelectEnabled: boolean;
  anchorDoubleClickCameraLockEnabled: boolean;
}

export interface PressureCurvePointDto {
  x: number;
  y: number;
}

export interface TelestratorDrawSettingsDto {
  colors: (string | null)[];
  thicknessPresets: (string | null)[];
  hotkeys: TelestratorHotkeyBindingDto[];
  presetHotkeys: TelestratorPresetHotkeyBindingDto[];
  defaultVanishTime: number;
  defaultTimeMode: string;
  vanishPresets: (string | null)[];
  autoActivateDrawingOnToolSelection: number;
}

export interface TelestratorHotkeyBindingDto {
  action: number;
  hotkey: string;
  hotkeyCode: string;
  modifiers: (string | null)[];
}

export interface TelestratorPresetHotkeyBindingDto {
  presetId: string;
  hotkey: string;
  hotkeyCode: string;
  modifiers: (string | null)[];
}

function decodeBrushPresetDto(r: FlatBufferReader): BrushPresetDto {
  return {
    id: r.readString(0) ?? '',
    name: r.readString(1) ?? '',
    color: r.readString(2),
    width: r.readFloat(3),
    layer: r.readString(4),
    startTip: r.readString(5),
    endTip: r.readString(6),
    lineStyle: r.readString(7),
    vanishTime: r.readFloat(8),
    timeMode: r.readString(9),
    areaMode: r.readString(10),
    outlineColor: r.readString(11),
    hasOutline: r.readInt(12),
    fillColor: r.readString(13),
    fillOpacity: r.readFloat(14),
  };
}

function decodeBrushPresetListDto(r: FlatBufferReader): BrushPresetListDto {
  return {
    presets: r.readTableVector(0, decodeBrushPresetDto) ?? [],
  };
}

function decodePenInputSettingsDto(r: FlatBufferReader): PenInputSettingsDto {
  return {
    penPressureEnabled: r.readBool(0),
    penPressureMinScale: r.readFloat(1),
    penPressureCurve: r.readTableVector(2, decodePressureCurvePointDto) ?? [],
    touchPanEnabled: r.readBool(3),
    touchPanWhileDrawingOff: r.readBool(4),
    penEraserEnabled: r.readBool(5),
    penCursorHideEnabled: r.readBool(6),
    anchorClickSelectEnabled: r.readBool(7),
    anchorDoubleClickCameraLockEnabled: r.readBool(8),
  };
}

function decodePressureCurvePointDto(r: FlatBufferReader): PressureCurvePointDto {
  return {
    x: r.readFloat(0),
    y: r.readFloat(1),
  };
}

function decodeTelestratorDrawSettingsDto(r: FlatBufferReader): TelestratorDrawSettingsDto {
  return {
    colors: r.readStringVector(0) ?? [],
    thicknessPresets: r.readStringVector(1) ?? [],
    hotkeys: r.readTableVector(2, decodeTelestratorHotkeyBindingDto) ?? [],
    presetHotkeys: r.readTableVector(3, decodeTelestratorPresetHotkeyBindingDto) ?? [],
    defaultVanishTime: r.readFloat(4),
    defaultTimeMode: r.readString(5) ?? '',
    vanishPresets: r.readStringVector(6) ?? [],
    autoActivateDrawingOnToolSelection: r.readInt(7),
  };
}

function decodeTelestratorHotkeyBindingDto(r: FlatBufferReader): TelestratorHotkeyBindingDto {
  return {
    action: r.readInt(0),
    hotkey: r.readString(1) ?? '',
    hotkeyCode: r.readString(2) ?? '',
    modifiers: r.readStringVector(3) ?? [],
  };
}

function decodeTelestratorPresetHotkeyBindingDto(r: FlatBufferReader): TelestratorPresetHotkeyBindingDto {
  return {
    presetId: r.readString(0) ?? '',
    hotkey: r.readString(1) ?? '',
    hotkeyCode: r.readString(2) ?? '',
    modifiers: r.readStringVector(3) ?? [],
  };
}

function buildBrushPresetDto_Args(v: BrushPresetDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.id);
  writer.writeString(1, v.name);
  writer.writeString(2, v.color);
  writer.writeFloat(3, v.width);
  writer.writeString(4, v.layer);
  writer.writeString(5, v.startTip);
  writer.writeString(6, v.endTip);
  writer.writeString(7, v.lineStyle);
  writer.writeFloat(8, v.vanishTime);
  writer.writeString(9, v.timeMode);
  writer.writeString(10, v.areaMode);
  writer.writeString(11, v.outlineColor);
  writer.writeInt(12, v.hasOutline);
  writer.writeString(13, v.fillColor);
  writer.writeFloat(14, v.fillOpacity);
  return writer.finish(15);
}

function buildBrushPresetListDto_Args(v: BrushPresetListDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeTableVector(0, v.presets.map((e: any) => buildBrushPresetDto_Args(e)));
  return writer.finish(1);
}

function buildPenInputSettingsDto_Args(v: PenInputSettingsDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeBool(0, v.penPressureEnabled);
  writer.writeFloat(1, v.penPressureMinScale);
  writer.writeTableVector(2, v.penPressureCurve.map((e: any) => buildPressureCurvePointDto_Args(e)));
  writer.writeBool(3, v.touchPanEnabled);
  writer.writeBool(4, v.touchPanWhileDrawingOff);
  writer.writeBool(5, v.penEraserEnabled);
  writer.writeBool(6, v.penCursorHideEnabled);
  writer.writeBool(7, v.anchorClickSelectEnabled);
  writer.writeBool(8, v.anchorDoubleClickCameraLockEnabled);
  return writer.finish(9);
}

function buildPressureCurvePointDto_Args(v: PressureCurvePointDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeFloat(0, v.x);
  writer.writeFloat(1, v.y);
  return writer.finish(2);
}

function buildTelestratorDrawSettingsDto_Args(v: TelestratorDrawSettingsDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeStringVector(0, v.colors);
  writer.writeStringVector(1, v.thicknessPresets);
  writer.writeTableVector(2, v.hotkeys.map((e: any) => buildTelestratorHotkeyBindingDto_Args(e)));
  writer.writeTableVector(3, v.presetHotkeys.map((e: any) => buildTelestratorPresetHotkeyBindingDto_Args(e)));
  writer.writeFloat(4, v.defaultVanishTime);
  writer.writeString(5, v.defaultTimeMode);
  writer.writeStringVector(6, v.vanishPresets);
  writer.writeInt(7, v.autoActivateDrawingOnToolSelection);
  return writer.finish(8);
}

function buildTelestratorHotkeyBindingDto_Args(v: TelestratorHotkeyBindingDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeInt(0, v.action);
  writer.writeString(1, v.hotkey);
  writer.writeString(2, v.hotkeyCode);
  writer.writeStringVector(3, v.modifiers);
  return writer.finish(4);
}

function buildTelestratorPresetHotkeyBindingDto_Args(v: TelestratorPresetHotkeyBindingDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.presetId);
  writer.writeString(1, v.hotkey);
  writer.writeString(2, v.hotkeyCode);
  writer.writeStringVector(3, v.modifiers);
  return writer.finish(4);
}

export interface SaveBrushPresetParams {
  preset: BrushPresetDto;
}

export interface DeleteBrushPresetParams {
  id: string;
}

export interface ApplyBrushPresetParams {
  id: string;
}

export interface SetTelestratorDrawSettingsParams {
  settings: TelestratorDrawSettingsDto;
}

export interface SetPenInputSettingsParams {
  settings: PenInputSettingsDto;
}

function buildSaveBrushPreset_Args(v: SaveBrushPresetParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeTable(0, buildBrushPresetDto_Args(v.preset));
  return writer.finish(1);
}

function buildDeleteBrushPreset_Args(v: DeleteBrushPresetParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.id);
  return writer.finish(1);
}

function buildApplyBrushPreset_Args(v: ApplyBrushPresetParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.id);
  return writer.finish(1);
}

function buildSetTelestratorDrawSettings_Args(v: SetTelestratorDrawSettingsParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeTable(0, buildTelestratorDrawSettingsDto_Args(v.settings));
  return writer.finish(1);
}

function buildSetPenInputSettings_Args(v: SetPenInputSettingsParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeTable(0, buildPenInputSettingsDto_Args(v.settings));
  return writer.finish(1);
}

export interface Drawing_configRpc {
  getBrushPresets(): Promise<BrushPresetListDto>;
  saveBrushPreset(preset: BrushPresetDto): Promise<BrushPresetDto>;
  deleteBrushPreset(id: string): Promise<boolean>;
  applyBrushPreset(id: string): Promise<boolean>;
  getTelestratorDrawSettings(): Promise<TelestratorDrawSettingsDto>;
  setTelestratorDrawSettings(settings: TelestratorDrawSettingsDto): Promise<void>;
  getPenInputSettings(): Promise<PenInputSettingsDto>;
  setPenInputSettings(settings: PenInputSettingsDto): Promise<void>;
}

export function createDrawing_configRpc(client: RpcClient): Drawing_configRpc {
  return {
    getBrushPresets() {
      return client.rpc('drawing_config.get_brush_presets', {  }, undefined, (data) => decodeBrushPresetListDto(new FlatBufferReader(data)));
    },
    saveBrushPreset(preset) {
      return client.rpc('drawing_config.save_brush_preset', { preset }, buildSaveBrushPreset_Args, (data) => decodeBrushPresetDto(new FlatBufferReader(data)));
    },
    deleteBrushPreset(id) {
      return client.rpc('drawing_config.delete_brush_preset', { id }, buildDeleteBrushPreset_Args, (data) => new FlatBufferReader(data).readBool(0));
    },
    applyBrushPreset(id) {
      return client.rpc('drawing_config.apply_brush_preset', { id }, buildApplyBrushPreset_Args, (data) => new FlatBufferReader(data).readBool(0));
    },
    getTelestratorDrawSettings() {
      return client.rpc('drawing_config.get_telestrator_draw_settings', {  }, undefined, (data) => decodeTelestratorDrawSettingsDto(new FlatBufferReader(data)));
    },
    setTelestratorDrawSettings(settings) {
      return client.rpc('drawing_config.set_telestrator_draw_settings', { settings }, buildSetTelestratorDrawSettings_Args);
    },
    getPenInputSettings() {
      return client.rpc('drawing_config.get_pen_input_settings', {  }, undefined, (data) => decodePenInputSettingsDto(new FlatBufferReader(data)));
    },
    setPenInputSettings(settings) {
      return client.rpc('drawing_config.set_pen_input_settings', { settings }, buildSetPenInputSettings_Args);
    },
  };
}

""";
}
