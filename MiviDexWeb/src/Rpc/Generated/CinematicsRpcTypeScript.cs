namespace MiviDex.Web.Rpc.Generated;

public static class CinematicsRpcTypeScript
{
    public const string Source =
        """

        // Auto-generated RPC client for cinematics
        // DO NOT EDIT — regenerate from C# interface ICinematicsRpc

        import { RpcClient, FlatBufferReader, FlatBufferWriter } from '@nordetec/rpc';
        import type { RpcSubscription } from '@nordetec/rpc';

        /** Opaque FlatBuffer type — raw bytes from the server. Use domain-specific deserializer. */
        export type Cinematic = Uint8Array;

        /** Opaque FlatBuffer type — raw bytes from the server. Use domain-specific deserializer. */
        export type CinematicList = Uint8Array;

        /** Opaque FlatBuffer type — raw bytes from the server. Use domain-specific deserializer. */
        export type CinematicPlayback = Uint8Array;

        /** Opaque FlatBuffer type — raw bytes from the server. Use domain-specific deserializer. */
        export type CinematicProp = Uint8Array;

        export interface CameraRenderSnapshotDto {
          cameraPositionX: number;
          cameraPositionY: number;
          cameraPositionZ: number;
          cameraRotationX: number;
          cameraRotationY: number;
          cameraRotationZ: number;
          fieldOfView: number;
          nearClip: number;
          farClip: number;
          playbackTime: number;
          playbackSpeed: number;
          navGridOffset: number;
          skyboxRotation: number;
          skyboxOffset: number;
          depthFogEnabled: boolean;
          depthFogStart: number;
          depthFogEnd: number;
          depthFogIntensity: number;
          depthFogColorR: number;
          depthFogColorG: number;
          depthFogColorB: number;
          depthFogColorA: number;
          heightFogEnabled: boolean;
          heightFogStart: number;
          heightFogEnd: number;
          heightFogIntensity: number;
          heightFogColorR: number;
          heightFogColorG: number;
          heightFogColorB: number;
          heightFogColorA: number;
          depthOfFieldEnabled: boolean;
          depthOfFieldCircle: number;
          depthOfFieldWidth: number;
          depthOfFieldNear: number;
          depthOfFieldMid: number;
          depthOfFieldFar: number;
        }

        export interface CameraSequenceDetailDto {
          name: string;
          sequenceJson: string;
          startTime: number;
          endTime: number;
          duration: number;
          skyboxRotation: number;
          skyboxOffset: number;
          tracks: CameraSequenceTrackSummaryDto[];
        }

        export interface CameraSequenceListDto {
          sequences: CameraSequenceSummaryDto[];
          currentSequence: string;
        }

        export interface CameraSequenceSummaryDto {
          name: string;
          startTime: number;
          endTime: number;
          duration: number;
          skyboxRotation: number;
          skyboxOffset: number;
          tracks: CameraSequenceTrackSummaryDto[];
        }

        export interface CameraSequenceTrackSummaryDto {
          name: string;
          displayName: string;
          valueType: string;
          keyTimes: number[];
        }

        export interface CinematicAuthoringEventDto {
          kind: string;
          delta: number;
        }

        export interface CinematicFontListDto {
          fonts: (string | null)[];
        }

        export interface CinematicPlaybackSettingsDto {
          autoStopOnComplete: boolean;
        }

        export interface CinematicStagingEventDto {
          kind: string;
          propId: string;
        }

        export interface CinematicStagingStateDto {
          active: boolean;
          cinematicId: string;
          time: number;
          autoKey: boolean;
          selectedPropId: string;
          sceneApplied: boolean;
        }

        function decodeCameraRenderSnapshotDto(r: FlatBufferReader): CameraRenderSnapshotDto {
          return {
            cameraPositionX: r.readFloat(0),
            cameraPositionY: r.readFloat(1),
            cameraPositionZ: r.readFloat(2),
            cameraRotationX: r.readFloat(3),
            cameraRotationY: r.readFloat(4),
            cameraRotationZ: r.readFloat(5),
            fieldOfView: r.readFloat(6),
            nearClip: r.readFloat(7),
            farClip: r.readFloat(8),
            playbackTime: r.readFloat(9),
            playbackSpeed: r.readFloat(10),
            navGridOffset: r.readFloat(11),
            skyboxRotation: r.readFloat(12),
            skyboxOffset: r.readFloat(13),
            depthFogEnabled: r.readBool(14),
            depthFogStart: r.readFloat(15),
            depthFogEnd: r.readFloat(16),
            depthFogIntensity: r.readFloat(17),
            depthFogColorR: r.readFloat(18),
            depthFogColorG: r.readFloat(19),
            depthFogColorB: r.readFloat(20),
            depthFogColorA: r.readFloat(21),
            heightFogEnabled: r.readBool(22),
            heightFogStart: r.readFloat(23),
            heightFogEnd: r.readFloat(24),
            heightFogIntensity: r.readFloat(25),
            heightFogColorR: r.readFloat(26),
            heightFogColorG: r.readFloat(27),
            heightFogColorB: r.readFloat(28),
            heightFogColorA: r.readFloat(29),
            depthOfFieldEnabled: r.readBool(30),
            depthOfFieldCircle: r.readFloat(31),
            depthOfFieldWidth: r.readFloat(32),
            depthOfFieldNear: r.readFloat(33),
            depthOfFieldMid: r.readFloat(34),
            depthOfFieldFar: r.readFloat(35),
          };
        }

        function decodeCameraSequenceDetailDto(r: FlatBufferReader): CameraSequenceDetailDto {
          return {
            name: r.readString(0) ?? '',
            sequenceJson: r.readString(1) ?? '',
            startTime: r.readFloat(2),
            endTime: r.readFloat(3),
            duration: r.readFloat(4),
            skyboxRotation: r.readFloat(5),
            skyboxOffset: r.readFloat(6),
            tracks: r.readTableVector(7, decodeCameraSequenceTrackSummaryDto) ?? [],
          };
        }

        function decodeCameraSequenceListDto(r: FlatBufferReader): CameraSequenceListDto {
          return {
            sequences: r.readTableVector(0, decodeCameraSequenceSummaryDto) ?? [],
            currentSequence: r.readString(1) ?? '',
          };
        }

        function decodeCameraSequenceSummaryDto(r: FlatBufferReader): CameraSequenceSummaryDto {
          return {
            name: r.readString(0) ?? '',
            startTime: r.readFloat(1),
            endTime: r.readFloat(2),
            duration: r.readFloat(3),
            skyboxRotation: r.readFloat(4),
            skyboxOffset: r.readFloat(5),
            tracks: r.readTableVector(6, decodeCameraSequenceTrackSummaryDto) ?? [],
          };
        }

        function decodeCameraSequenceTrackSummaryDto(r: FlatBufferReader): CameraSequenceTrackSummaryDto {
          return {
            name: r.readString(0) ?? '',
            displayName: r.readString(1) ?? '',
            valueType: r.readString(2) ?? '',
            keyTimes: r.readFloatVector(3) ?? [],
          };
        }

        function decodeCinematicAuthoringEventDto(r: FlatBufferReader): CinematicAuthoringEventDto {
          return {
            kind: r.readString(0) ?? '',
            delta: r.readFloat(1),
          };
        }

        function decodeCinematicFontListDto(r: FlatBufferReader): CinematicFontListDto {
          return {
            fonts: r.readStringVector(0) ?? [],
          };
        }

        function decodeCinematicPlaybackSettingsDto(r: FlatBufferReader): CinematicPlaybackSettingsDto {
          return {
            autoStopOnComplete: r.readBool(0),
          };
        }

        function decodeCinematicStagingEventDto(r: FlatBufferReader): CinematicStagingEventDto {
          return {
            kind: r.readString(0) ?? '',
            propId: r.readString(1) ?? '',
          };
        }

        function decodeCinematicStagingStateDto(r: FlatBufferReader): CinematicStagingStateDto {
          return {
            active: r.readBool(0),
            cinematicId: r.readString(1) ?? '',
            time: r.readFloat(2),
            autoKey: r.readBool(3),
            selectedPropId: r.readString(4) ?? '',
            sceneApplied: r.readBool(5),
          };
        }

        function buildCameraRenderSnapshotDto_Args(v: CameraRenderSnapshotDto): Uint8Array {
          const writer = new FlatBufferWriter();
          writer.writeFloat(0, v.cameraPositionX);
          writer.writeFloat(1, v.cameraPositionY);
          writer.writeFloat(2, v.cameraPositionZ);
          writer.writeFloat(3, v.cameraRotationX);
          writer.writeFloat(4, v.cameraRotationY);
          writer.writeFloat(5, v.cameraRotationZ);
          writer.writeFloat(6, v.fieldOfView);
          writer.writeFloat(7, v.nearClip);
          writer.writeFloat(8, v.farClip);
          writer.writeFloat(9, v.playbackTime);
          writer.writeFloat(10, v.playbackSpeed);
          writer.writeFloat(11, v.navGridOffset);
          writer.writeFloat(12, v.skyboxRotation);
          writer.writeFloat(13, v.skyboxOffset);
          writer.writeBool(14, v.depthFogEnabled);
          writer.writeFloat(15, v.depthFogStart);
          writer.writeFloat(16, v.depthFogEnd);
          writer.writeFloat(17, v.depthFogIntensity);
          writer.writeFloat(18, v.depthFogColorR);
          writer.writeFloat(19, v.depthFogColorG);
          writer.writeFloat(20, v.depthFogColorB);
          writer.writeFloat(21, v.depthFogColorA);
          writer.writeBool(22, v.heightFogEnabled);
          writer.writeFloat(23, v.heightFogStart);
          writer.writeFloat(24, v.heightFogEnd);
          writer.writeFloat(25, v.heightFogIntensity);
          writer.writeFloat(26, v.heightFogColorR);
          writer.writeFloat(27, v.heightFogColorG);
          writer.writeFloat(28, v.heightFogColorB);
          writer.writeFloat(29, v.heightFogColorA);
          writer.writeBool(30, v.depthOfFieldEnabled);
          writer.writeFloat(31, v.depthOfFieldCircle);
          writer.writeFloat(32, v.depthOfFieldWidth);
          writer.writeFloat(33, v.depthOfFieldNear);
          writer.writeFloat(34, v.depthOfFieldMid);
          writer.writeFloat(35, v.depthOfFieldFar);
          return writer.finish(36);
        }

        function buildCameraSequenceDetailDto_Args(v: CameraSequenceDetailDto): Uint8Array {
          const writer = new FlatBufferWriter();
          writer.writeString(0, v.name);
          writer.writeString(1, v.sequenceJson);
          writer.writeFloat(2, v.startTime);
          writer.writeFloat(3, v.endTime);
          writer.writeFloat(4, v.duration);
          writer.writeFloat(5, v.skyboxRotation);
          writer.writeFloat(6, v.skyboxOffset);
          writer.writeTableVector(7, v.tracks.map((e: any) => buildCameraSequenceTrackSummaryDto_Args(e)));
          return writer.finish(8);
        }

        function buildCameraSequenceListDto_Args(v: CameraSequenceListDto): Uint8Array {
          const writer = new FlatBufferWriter();
          writer.writeTableVector(0, v.sequences.map((e: any) => buildCameraSequenceSummaryDto_Args(e)));
          writer.writeString(1, v.currentSequence);
          return writer.finish(2);
        }

        function buildCameraSequenceSummaryDto_Args(v: CameraSequenceSummaryDto): Uint8Array {
          const writer = new FlatBufferWriter();
          writer.writeString(0, v.name);
          writer.writeFloat(1, v.startTime);
          writer.writeFloat(2, v.endTime);
          writer.writeFloat(3, v.duration);
          writer.writeFloat(4, v.skyboxRotation);
          writer.writeFloat(5, v.skyboxOffset);
          writer.writeTableVector(6, v.tracks.map((e: any) => buildCameraSequenceTrackSummaryDto_Args(e)));
          return writer.finish(7);
        }

        function buildCameraSequenceTrackSummaryDto_Args(v: CameraSequenceTrackSummaryDto): Uint8Array {
          const writer = new FlatBufferWriter();
          writer.writeString(0, v.name);
          writer.writeString(1, v.displayName);
          writer.writeString(2, v.valueType);
          writer.writeFloatVector(3, v.keyTimes);
          return writer.finish(4);
        }

        function buildCinematicAuthoringEventDto_Args(v: CinematicAuthoringEventDto): Uint8Array {
          const writer = new FlatBufferWriter();
          writer.writeString(0, v.kind);
          writer.writeFloat(1, v.delta);
          return writer.finish(2);
        }

        function buildCinematicFontListDto_Args(v: CinematicFontListDto): Uint8Array {
          const writer = new FlatBufferWriter();
          writer.writeStringVector(0, v.fonts);
          return writer.finish(1);
        }

        function buildCinematicPlaybackSettingsDto_Args(v: CinematicPlaybackSettingsDto): Uint8Array {
          const writer = new FlatBufferWriter();
          writer.writeBool(0, v.autoStopOnComplete);
          return writer.finish(1);
        }

        function buildCinematicStagingEventDto_Args(v: CinematicStagingEventDto): Uint8Array {
          const writer = new FlatBufferWriter();
          writer.writeString(0, v.kind);
          writer.writeString(1, v.propId);
          return writer.finish(2);
        }

        function buildCinematicStagingStateDto_Args(v: CinematicStagingStateDto): Uint8Array {
          const writer = new FlatBufferWriter();
          writer.writeBool(0, v.active);
          writer.writeString(1, v.cinematicId);
          writer.writeFloat(2, v.time);
          writer.writeBool(3, v.autoKey);
          writer.writeString(4, v.selectedPropId);
          writer.writeBool(5, v.sceneApplied);
          return writer.finish(6);
        }

        export interface GetCinematicParams {
          id: string;
        }

        export interface CreateCinematicParams {
          name: string;
        }

        export interface DuplicateCinematicParams {
          sourceId: string;
          targetName: string;
        }

        export interface DeleteCinematicParams {
          id: string;
        }

        export interface AddBoundTextParams {
          requestB64: string;
        }

        export interface AddLogoBillboardParams {
          requestB64: string;
        }

        export interface AddPlayerVideoParams {
          requestB64: string;
        }

        export interface RemovePropParams {
          id: string;
          propId: string;
        }

        export interface SetTrackParams {
          requestB64: string;
        }

        export interface SetPropStyleParams {
          requestB64: string;
        }

        export interface SetPlayerBindingParams {
          id: string;
          propId: string;
          teamSlot: number;
          playerSlot: number;
        }

        export interface SetCameraSequenceParams {
          id: string;
          sequenceName: string;
        }

        export interface GetSequenceParams {
          name: string;
        }

        export interface CreateSequenceParams {
          name: string;
        }

        export interface ImportSequenceParams {
          name: string;
          sequenceJson: string;
          skyboxRotation: number;
          skyboxOffset: number;
        }

        export interface DuplicateSequenceParams {
          sourceName: string;
          targetName: string;
        }

        export interface SaveSequenceParams {
          name: string;
          sequenceJson: string;
          skyboxRotation: number;
          skyboxOffset: number;
          applyIfActive: boolean;
        }

        export interface RenameSequenceParams {
          oldName: string;
          newName: string;
        }

        export interface DeleteSequenceParams {
          name: string;
        }

        export interface PreviewSequenceDraftParams {
          sequenceJson: string;
          skyboxRotation: number;
          skyboxOffset: number;
          preservePlaybackTime: boolean;
        }

        export interface SetSequenceAppliedParams {
          applied: boolean;
        }

        export interface ArmParams {
          id: string;
        }

        export interface PlayParams {
          id: string;
        }

        export interface PlayRelativeParams {
          id: string;
        }

        export interface SeekParams {
          time: number;
        }

        export interface SetAutoStopOnCompleteParams {
          enabled: boolean;
        }

        export interface BeginPropStagingParams {
          id: string;
          time: number;
        }

        export interface SetStagingTimeParams {
          time: number;
        }

        export interface SetStagingAutoKeyParams {
          enabled: boolean;
        }

        export interface SelectStagedPropParams {
          propId: string;
        }

        function buildGetCinematic_Args(v: GetCinematicParams): Uint8Array {
          const writer = new FlatBufferWriter();
          writer.writeString(0, v.id);
          return writer.finish(1);
        }

        function buildCreateCinematic_Args(v: CreateCinematicParams): Uint8Array {
          const writer = new FlatBufferWriter();
          writer.writeString(0, v.name);
          return writer.finish(1);
        }

        function buildDuplicateCinematic_Args(v: DuplicateCinematicParams): Uint8Array {
          const writer = new FlatBufferWriter();
          writer.writeString(0, v.sourceId);
          writer.writeString(1, v.targetName);
          return writer.finish(2);
        }

        function buildDeleteCinematic_Args(v: DeleteCinematicParams): Uint8Array {
          const writer = new FlatBufferWriter();
          writer.writeString(0, v.id);
          return writer.finish(1);
        }

        function buildAddBoundText_Args(v: AddBoundTextParams): Uint8Array {
          const writer = new FlatBufferWriter();
          writer.writeString(0, v.requestB64);
          return writer.finish(1);
        }

        function buildAddLogoBillboard_Args(v: AddLogoBillboardParams): Uint8Array {
          const writer = new FlatBufferWriter();
          writer.writeString(0, v.requestB64);
          return writer.finish(1);
        }

        function buildAddPlayerVideo_Args(v: AddPlayerVideoParams): Uint8Array {
          const writer = new FlatBufferWriter();
          writer.writeString(0, v.requestB64);
          return writer.finish(1);
        }

        function buildRemoveProp_Args(v: RemovePropParams): Uint8Array {
          const writer = new FlatBufferWriter();
          writer.writeString(0, v.id);
          writer.writeString(1, v.propId);
          return writer.finish(2);
        }

        function buildSetTrack_Args(v: SetTrackParams): Uint8Array {
          const writer = new FlatBufferWriter();
          writer.writeString(0, v.requestB64);
          return writer.finish(1);
        }

        function buildSetPropStyle_Args(v: SetPropStyleParams): Uint8Array {
          const writer = new FlatBufferWriter();
          writer.writeString(0, v.requestB64);
          return writer.finish(1);
        }

        function buildSetPlayerBinding_Args(v: SetPlayerBindingParams): Uint8Array {
          const writer = new FlatBufferWriter();
          writer.writeString(0, v.id);
          writer.writeString(1, v.propId);
          writer.writeByte(2, v.teamSlot);
          writer.writeByte(3, v.playerSlot);
          return writer.finish(4);
        }

        function buildSetCameraSequence_Args(v: SetCameraSequenceParams): Uint8Array {
          const writer = new FlatBufferWriter();
          writer.writeString(0, v.id);
          writer.writeString(1, v.sequenceName);
          return writer.finish(2);
        }

        function buildGetSequence_Args(v: GetSequenceParams): Uint8Array {
          const writer = new FlatBufferWriter();
          writer.writeString(0, v.name);
          return writer.finish(1);
        }

        function buildCreateSequence_Args(v: CreateSequenceParams): Uint8Array {
          const writer = new FlatBufferWriter();
          writer.writeString(0, v.name);
          return writer.finish(1);
        }

        function buildImportSequence_Args(v: ImportSequenceParams): Uint8Array {
          const writer = new FlatBufferWriter();
          writer.writeString(0, v.name);
          writer.writeString(1, v.sequenceJson);
          writer.writeFloat(2, v.skyboxRotation);
          writer.writeFloat(3, v.skyboxOffset);
          return writer.finish(4);
        }

        function buildDuplicateSequence_Args(v: DuplicateSequenceParams): Uint8Array {
          const writer = new FlatBufferWriter();
          writer.writeString(0, v.sourceName);
          writer.writeString(1, v.targetName);
          return writer.finish(2);
        }

        function buildSaveSequence_Args(v: SaveSequenceParams): Uint8Array {
          const writer = new FlatBufferWriter();
          writer.writeString(0, v.name);
          writer.writeString(1, v.sequenceJson);
          writer.writeFloat(2, v.skyboxRotation);
          writer.writeFloat(3, v.skyboxOffset);
          writer.writeBool(4, v.applyIfActive);
          return writer.finish(5);
        }

        function buildRenameSequence_Args(v: RenameSequenceParams): Uint8Array {
          const writer = new FlatBufferWriter();
          writer.writeString(0, v.oldName);
          writer.writeString(1, v.newName);
          return writer.finish(2);
        }

        function buildDeleteSequence_Args(v: DeleteSequenceParams): Uint8Array {
          const writer = new FlatBufferWriter();
          writer.writeString(0, v.name);
          return writer.finish(1);
        }

        function buildPreviewSequenceDraft_Args(v: PreviewSequenceDraftParams): Uint8Array {
          const writer = new FlatBufferWriter();
          writer.writeString(0, v.sequenceJson);
          writer.writeFloat(1, v.skyboxRotation);
          writer.writeFloat(2, v.skyboxOffset);
          writer.writeBool(3, v.preservePlaybackTime);
          return writer.finish(4);
        }

        function buildSetSequenceApplied_Args(v: SetSequenceAppliedParams): Uint8Array {
          const writer = new FlatBufferWriter();
          writer.writeBool(0, v.applied);
          return writer.finish(1);
        }

        function buildArm_Args(v: ArmParams): Uint8Array {
          const writer = new FlatBufferWriter();
          writer.writeString(0, v.id);
          return writer.finish(1);
        }

        function buildPlay_Args(v: PlayParams): Uint8Array {
          const writer = new FlatBufferWriter();
          writer.writeString(0, v.id);
          return writer.finish(1);
        }

        function buildPlayRelative_Args(v: PlayRelativeParams): Uint8Array {
          const writer = new FlatBufferWriter();
          writer.writeString(0, v.id);
          return writer.finish(1);
        }

        function buildSeek_Args(v: SeekParams): Uint8Array {
          const writer = new FlatBufferWriter();
          writer.writeFloat(0, v.time);
          return writer.finish(1);
        }

        function buildSetAutoStopOnComplete_Args(v: SetAutoStopOnCompleteParams): Uint8Array {
          const writer = new FlatBufferWriter();
          writer.writeBool(0, v.enabled);
          return writer.finish(1);
        }

        function buildBeginPropStaging_Args(v: BeginPropStagingParams): Uint8Array {
          const writer = new FlatBufferWriter();
          writer.writeString(0, v.id);
          writer.writeFloat(1, v.time);
          return writer.finish(2);
        }

        function buildSetStagingTime_Args(v: SetStagingTimeParams): Uint8Array {
          const writer = new FlatBufferWriter();
          writer.writeFloat(0, v.time);
          return writer.finish(1);
        }

        function buildSetStagingAutoKey_Args(v: SetStagingAutoKeyParams): Uint8Array {
          const writer = new FlatBufferWriter();
          writer.writeBool(0, v.enabled);
          return writer.finish(1);
        }

        function buildSelectStagedProp_Args(v: SelectStagedPropParams): Uint8Array {
          const writer = new FlatBufferWriter();
          writer.writeString(0, v.propId);
          return writer.finish(1);
        }

        export interface CinematicsRpc {
          listCinematics(): Promise<CinematicList>;
          getCinematic(id: string): Promise<Cinematic>;
          createCinematic(name: string): Promise<Cinematic>;
          duplicateCinematic(sourceId: string, targetName: string): Promise<Cinematic>;
          deleteCinematic(id: string): Promise<void>;
          addBoundText(requestB64: string): Promise<CinematicProp>;
          addLogoBillboard(requestB64: string): Promise<CinematicProp>;
          addPlayerVideo(requestB64: string): Promise<CinematicProp>;
          removeProp(id: string, propId: string): Promise<void>;
          setTrack(requestB64: string): Promise<void>;
          setPropStyle(requestB64: string): Promise<void>;
          setPlayerBinding(id: string, propId: string, teamSlot: number, playerSlot: number): Promise<void>;
          listFonts(): Promise<CinematicFontListDto>;
          setCameraSequence(id: string, sequenceName: string): Promise<void>;
          listSequences(): Promise<CameraSequenceListDto>;
          getSequence(name: string): Promise<CameraSequenceDetailDto>;
          createSequence(name: string): Promise<CameraSequenceDetailDto>;
          importSequence(name: string, sequenceJson: string, skyboxRotation: number, skyboxOffset: number): Promise<CameraSequenceDetailDto>;
          duplicateSequence(sourceName: string, targetName: string): Promise<CameraSequenceDetailDto>;
          saveSequence(name: string, sequenceJson: string, skyboxRotation: number, skyboxOffset: number, applyIfActive: boolean): Promise<CameraSequenceDetailDto>;
          renameSequence(oldName: string, newName: string): Promise<CameraSequenceDetailDto>;
          deleteSequence(name: string): Promise<void>;
          captureRenderState(): Promise<CameraRenderSnapshotDto>;
          previewSequenceDraft(sequenceJson: string, skyboxRotation: number, skyboxOffset: number, preservePlaybackTime: boolean): Promise<void>;
          subscribeAuthoring(): Promise<RpcSubscription<CinematicAuthoringEventDto>>;
          setSequenceApplied(applied: boolean): Promise<void>;
          arm(id: string): Promise<void>;
          go(): Promise<void>;
          play(id: string): Promise<void>;
          playRelative(id: string): Promise<void>;
          stop(): Promise<void>;
          seek(time: number): Promise<void>;
          getPlaybackStatus(): Promise<CinematicPlayback>;
          getPlaybackSettings(): Promise<CinematicPlaybackSettingsDto>;
          setAutoStopOnComplete(enabled: boolean): Promise<void>;
          subscribePlayback(): Promise<RpcSubscription<CinematicPlayback>>;
          beginPropStaging(id: string, time: number): Promise<CinematicStagingStateDto>;
          endPropStaging(): Promise<void>;
          setStagingTime(time: number): Promise<void>;
          setStagingAutoKey(enabled: boolean): Promise<void>;
          selectStagedProp(propId: string): Promise<void>;
          captureStagedPose(): Promise<boolean>;
          getStagingState(): Promise<CinematicStagingStateDto>;
          subscribeStaging(): Promise<RpcSubscription<CinematicStagingEventDto>>;
        }

        export function createCinematicsRpc(client: RpcClient): CinematicsRpc {
          return {
            listCinematics() {
              return client.rpc('cinematics.list_cinematics', {  }, undefined);
            },
            getCinematic(id) {
              return client.rpc('cinematics.get_cinematic', { id }, buildGetCinematic_Args);
            },
            createCinematic(name) {
              return client.rpc('cinematics.create_cinematic', { name }, buildCreateCinematic_Args);
            },
            duplicateCinematic(sourceId, targetName) {
              return client.rpc('cinematics.duplicate_cinematic', { sourceId, targetName }, buildDuplicateCinematic_Args);
            },
            deleteCinematic(id) {
              return client.rpc('cinematics.delete_cinematic', { id }, buildDeleteCinematic_Args);
            },
            addBoundText(requestB64) {
              return client.rpc('cinematics.add_bound_text', { requestB64 }, buildAddBoundText_Args);
            },
            addLogoBillboard(requestB64) {
              return client.rpc('cinematics.add_logo_billboard', { requestB64 }, buildAddLogoBillboard_Args);
            },
            addPlayerVideo(requestB64) {
              return client.rpc('cinematics.add_player_video', { requestB64 }, buildAddPlayerVideo_Args);
            },
            removeProp(id, propId) {
              return client.rpc('cinematics.remove_prop', { id, propId }, buildRemoveProp_Args);
            },
            setTrack(requestB64) {
              return client.rpc('cinematics.set_track', { requestB64 }, buildSetTrack_Args);
            },
            setPropStyle(requestB64) {
              return client.rpc('cinematics.set_prop_style', { requestB64 }, buildSetPropStyle_Args);
            },
            setPlayerBinding(id, propId, teamSlot, playerSlot) {
              return client.rpc('cinematics.set_player_binding', { id, propId, teamSlot, playerSlot }, buildSetPlayerBinding_Args);
            },
            listFonts() {
              return client.rpc('cinematics.list_fonts', {  }, undefined, (data) => decodeCinematicFontListDto(new FlatBufferReader(data)));
            },
            setCameraSequence(id, sequenceName) {
              return client.rpc('cinematics.set_camera_sequence', { id, sequenceName }, buildSetCameraSequence_Args);
            },
            listSequences() {
              return client.rpc('cinematics.list_sequences', {  }, undefined, (data) => decodeCameraSequenceListDto(new FlatBufferReader(data)));
            },
            getSequence(name) {
              return client.rpc('cinematics.get_sequence', { name }, buildGetSequence_Args, (data) => decodeCameraSequenceDetailDto(new FlatBufferReader(data)));
            },
            createSequence(name) {
              return client.rpc('cinematics.create_sequence', { name }, buildCreateSequence_Args, (data) => decodeCameraSequenceDetailDto(new FlatBufferReader(data)));
            },
            importSequence(name, sequenceJson, skyboxRotation, skyboxOffset) {
              return client.rpc('cinematics.import_sequence', { name, sequenceJson, skyboxRotation, skyboxOffset }, buildImportSequence_Args, (data) => decodeCameraSequenceDetailDto(new FlatBufferReader(data)));
            },
            duplicateSequence(sourceName, targetName) {
              return client.rpc('cinematics.duplicate_sequence', { sourceName, targetName }, buildDuplicateSequence_Args, (data) => decodeCameraSequenceDetailDto(new FlatBufferReader(data)));
            },
            saveSequence(name, sequenceJson, skyboxRotation, skyboxOffset, applyIfActive) {
              return client.rpc('cinematics.save_sequence', { name, sequenceJson, skyboxRotation, skyboxOffset, applyIfActive }, buildSaveSequence_Args, (data) => decodeCameraSequenceDetailDto(new FlatBufferReader(data)));
            },
            renameSequence(oldName, newName) {
              return client.rpc('cinematics.rename_sequence', { oldName, newName }, buildRenameSequence_Args, (data) => decodeCameraSequenceDetailDto(new FlatBufferReader(data)));
            },
            deleteSequence(name) {
              return client.rpc('cinematics.delete_sequence', { name }, buildDeleteSequence_Args);
            },
            captureRenderState() {
              return client.rpc('cinematics.capture_render_state', {  }, undefined, (data) => decodeCameraRenderSnapshotDto(new FlatBufferReader(data)));
            },
            previewSequenceDraft(sequenceJson, skyboxRotation, skyboxOffset, preservePlaybackTime) {
              return client.rpc('cinematics.preview_sequence_draft', { sequenceJson, skyboxRotation, skyboxOffset, preservePlaybackTime }, buildPreviewSequenceDraft_Args);
            },
            subscribeAuthoring() {
              return client.subscribe('cinematics.subscribe_authoring', {  }, undefined, (data) => decodeCinematicAuthoringEventDto(new FlatBufferReader(data)));
            },
            setSequenceApplied(applied) {
              return client.rpc('cinematics.set_sequence_applied', { applied }, buildSetSequenceApplied_Args);
            },
            arm(id) {
              return client.rpc('cinematics.arm', { id }, buildArm_Args);
            },
            go() {
              return client.rpc('cinematics.go', {  }, undefined);
            },
            play(id) {
              return client.rpc('cinematics.play', { id }, buildPlay_Args);
            },
            playRelative(id) {
              return client.rpc('cinematics.play_relative', { id }, buildPlayRelative_Args);
            },
            stop() {
              return client.rpc('cinematics.stop', {  }, undefined);
            },
            seek(time) {
              return client.rpc('cinematics.seek', { time }, buildSeek_Args);
            },
            getPlaybackStatus() {
              return client.rpc('cinematics.get_playback_status', {  }, undefined);
            },
            getPlaybackSettings() {
              return client.rpc('cinematics.get_playback_settings', {  }, undefined, (data) => decodeCinematicPlaybackSettingsDto(new FlatBufferReader(data)));
            },
            setAutoStopOnComplete(enabled) {
              return client.rpc('cinematics.set_auto_stop_on_complete', { enabled }, buildSetAutoStopOnComplete_Args);
            },
            subscribePlayback() {
              return client.subscribe('cinematics.subscribe_playback', {  }, undefined);
            },
            beginPropStaging(id, time) {
              return client.rpc('cinematics.begin_prop_staging', { id, time }, buildBeginPropStaging_Args, (data) => decodeCinematicStagingStateDto(new FlatBufferReader(data)));
            },
            endPropStaging() {
              return client.rpc('cinematics.end_prop_staging', {  }, undefined);
            },
            setStagingTime(time) {
              return client.rpc('cinematics.set_staging_time', { time }, buildSetStagingTime_Args);
            },
            setStagingAutoKey(enabled) {
              return client.rpc('cinematics.set_staging_auto_key', { enabled }, buildSetStagingAutoKey_Args);
            },
            selectStagedProp(propId) {
              return client.rpc('cinematics.select_staged_prop', { propId }, buildSelectStagedProp_Args);
            },
            captureStagedPose() {
              return client.rpc('cinematics.capture_staged_pose', {  }, undefined, (data) => new FlatBufferReader(data).readBool(0));
            },
            getStagingState() {
              return client.rpc('cinematics.get_staging_state', {  }, undefined, (data) => decodeCinematicStagingStateDto(new FlatBufferReader(data)));
            },
            subscribeStaging() {
              return client.subscribe('cinematics.subscribe_staging', {  }, undefined, (data) => decodeCinematicStagingEventDto(new FlatBufferReader(data)));
            },
          };
        }

        """;
}
