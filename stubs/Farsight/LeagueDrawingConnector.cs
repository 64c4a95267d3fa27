// Stand-in for the maker's Farsight library (not served): the drawing (telestrator) side of the
// module injected into the League game. The game is a host and is not rebuilt here: the drawing
// connector is connected only while LeagueConnector is (a test connects it). While connected it keeps
// the drawing settings and strokes the game would hold and raises the events the game would raise;
// while not connected every command is refused (false).
using System.Drawing;
using NordeTecIPC.LeagueBroadcast.Common;
using NordeTecIPC.LeagueBroadcast.Snapshot;

namespace Farsight;

public static class LeagueDrawingConnector
{
    private static readonly Lock _lock = new();
    private static readonly StrokeProperties _properties = new() { Width = 10f, Color = new ColorRGBA { R = 255, A = 255 } };
    private static readonly List<StrokeData> _strokes = new();
    private static readonly Stack<List<StrokeData>> _undo = new();
    private static readonly Stack<List<StrokeData>> _redo = new();
    private static bool _syncEnabled;

    public static event EventHandler<StrokeSyncEventArgs>? LocalStrokeSyncEvent;
    public static event EventHandler<StrokeActionEventArgs>? StrokeActionPerformed;
    public static event EventHandler<PartialStrokeProperties>? StrokePropertiesChanged;

    public static bool IsConnected => LeagueConnector.IsConnected();

    public static Task<bool> SetSyncEnabledAsync(bool enabled) => Apply(() => _syncEnabled = enabled);

    public static Task<StrokeProperties?> GetCurrentStrokePropertiesAsync()
    {
        lock (_lock)
        {
            if (!IsConnected) return Task.FromResult<StrokeProperties?>(null);
            return Task.FromResult<StrokeProperties?>(new StrokeProperties
            {
                Enabled = _properties.Enabled,
                Color = _properties.Color,
                Layer = _properties.Layer,
                Width = _properties.Width,
                StartStyle = _properties.StartStyle,
                EndStyle = _properties.EndStyle,
                VanishTime = _properties.VanishTime,
                TimeMode = _properties.TimeMode,
                AnchorMode = _properties.AnchorMode,
                SelectedAnchorNetworkId = _properties.SelectedAnchorNetworkId,
                AnchorTargets = _properties.AnchorTargets?.ToList(),
                CameraLockNetworkId = _properties.CameraLockNetworkId
            });
        }
    }

    public static Task<bool> SetDrawingActiveAsync(bool active) =>
        Change(() => _properties.Enabled = active, new PartialStrokeProperties { Enabled = active });

    public static Task<bool> SetDrawingToolAsync(StrokeTool tool) =>
        Change(() => { }, new PartialStrokeProperties { Tool = tool });

    public static Task<bool> SetDrawingColorAsync(Color color)
    {
        var rgba = ToRgba(color);
        return Change(() => _properties.Color = rgba, new PartialStrokeProperties { Color = rgba });
    }

    public static Task<bool> SetDrawingFillColorAsync(Color color) =>
        Change(() => { }, new PartialStrokeProperties { FillColor = ToRgba(color) });

    public static Task<bool> SetDrawingHasOutlineAsync(bool hasOutline) =>
        Change(() => { }, new PartialStrokeProperties { HasOutline = hasOutline });

    public static Task<bool> SetDrawingAnchorModeAsync(bool enabled) => Apply(() => _properties.AnchorMode = enabled);

    public static Task<bool> SetDrawingAnchorTargetAsync(uint networkId) => Apply(() => _properties.SelectedAnchorNetworkId = networkId);

    public static Task<bool> SetDrawingCameraLockAsync(uint networkId) => Apply(() => _properties.CameraLockNetworkId = networkId);

    public static Task<bool> SetDrawingThicknessAsync(float thickness) =>
        Change(() => _properties.Width = thickness, new PartialStrokeProperties { Width = thickness });

    public static Task<bool> SetDrawingLayerAsync(StrokeLayer layer) =>
        Change(() => _properties.Layer = layer, new PartialStrokeProperties { Layer = layer });

    public static Task<bool> SetDrawingStartTip(StrokeTipStyle tip) =>
        Change(() => _properties.StartStyle = tip, new PartialStrokeProperties { StartStyle = tip });

    public static Task<bool> SetDrawingEndTip(StrokeTipStyle tip) =>
        Change(() => _properties.EndStyle = tip, new PartialStrokeProperties { EndStyle = tip });

    public static Task<bool> SetDrawingLineStyleAsync(StrokeLineStyle lineStyle) =>
        Change(() => { }, new PartialStrokeProperties { LineStyle = lineStyle });

    public static Task<bool> SetDrawingVanishTimeAsync(float seconds) =>
        Change(() => _properties.VanishTime = seconds, new PartialStrokeProperties { VanishTime = seconds });

    public static Task<bool> SetDrawingTimeModeAsync(StrokeTimeMode timeMode) =>
        Change(() => _properties.TimeMode = timeMode, new PartialStrokeProperties { TimeMode = timeMode });

    // Pen and touch handling happen inside the game window; the stand-in only accepts them.
    public static Task<bool> SetPenPressureAsync(bool enabled, float minScale, List<float> curveX, List<float> curveY) => Apply(() => { });

    public static Task<bool> SetTouchPanAsync(bool enabled, bool whileDrawingOff) => Apply(() => { });

    public static Task<bool> SetPenEraserAsync(bool enabled) => Apply(() => { });

    public static Task<bool> SetPenCursorHideAsync(bool enabled) => Apply(() => { });

    public static Task<bool> SetAnchorClickSettingsAsync(bool clickSelect, bool doubleClickCameraLock) => Apply(() => { });

    public static Task<bool> UndoLastStrokeAsync() => Action(StrokeActionType.Undo);

    public static Task<bool> RedoLastStrokeAsync() => Action(StrokeActionType.Redo);

    public static Task<bool> ClearAllDrawingsAsync() => Action(StrokeActionType.Clear);

    public static Task<bool> EraseRemoteStrokeAsync(string strokeId) =>
        Apply(() => _strokes.RemoveAll(stroke => stroke.StrokeId == strokeId));

    /// <summary>
    /// Applies a remote drawer's stroke step: an end adds the stroke, a cancel drops it.
    /// </summary>
    public static Task<bool> ApplyRemoteSyncEventAsync(StrokeSyncEventArgs args) => Apply(() =>
    {
        if (args.EventType == StrokeSyncEventType.End)
        {
            Remember();
            _strokes.RemoveAll(stroke => stroke.StrokeId == args.StrokeId);
            _strokes.Add(new CompletedStrokeData
            {
                StrokeId = args.StrokeId,
                Color = FromRgba(args.Color),
                IsArea = args.IsArea,
                HasOutline = args.HasOutline,
                FillColor = args.FillColor is null ? null : FromRgba(args.FillColor),
                AnchorNetworkId = args.AnchorNetworkId,
                Width = args.Width ?? _properties.Width,
                Layer = args.Layer ?? StrokeLayer.Drawing,
                StartTip = args.StartTip ?? StrokeTipStyle.None,
                EndTip = args.EndTip ?? StrokeTipStyle.None,
                LineStyle = args.LineStyle ?? StrokeLineStyle.Solid,
                VanishTime = args.VanishTime ?? 0f,
                TimeMode = args.TimeMode ?? StrokeTimeMode.WallClock,
                PointGameTimes = args.PointGameTimes,
                Points = args.Points?.ToList() ?? new List<Vector3>(),
                Pressures = args.Pressures
            });
        }
        else if (args.EventType == StrokeSyncEventType.Cancel)
        {
            _strokes.RemoveAll(stroke => stroke.StrokeId == args.StrokeId);
        }
    });

    /// <summary>
    /// Replaces every stroke with the given room state.
    /// </summary>
    public static Task<bool> ApplySyncStateAsync(StrokeSyncState state) => Apply(() =>
    {
        _strokes.Clear();
        _strokes.AddRange(state.CompletedStrokes);
        _strokes.AddRange(state.InProgressStrokes);
        _undo.Clear();
        _redo.Clear();
    });

    /// <summary>
    /// A stroke drawn in the game window: kept and reported to LocalStrokeSyncEvent, as the game does
    /// when its user draws.
    /// </summary>
    public static void DrawLocalStroke(StrokeSyncEventArgs args)
    {
        if (!IsConnected) return;
        if (_syncEnabled) LocalStrokeSyncEvent?.Invoke(null, args);
        ApplyRemoteSyncEventAsync(args);
    }

    private static Task<bool> Action(StrokeActionType action)
    {
        var applied = false;
        lock (_lock)
        {
            if (!IsConnected) return Task.FromResult(false);
            switch (action)
            {
                case StrokeActionType.Undo when _undo.Count > 0:
                    _redo.Push(_strokes.ToList());
                    Restore(_undo.Pop());
                    applied = true;
                    break;
                case StrokeActionType.Redo when _redo.Count > 0:
                    _undo.Push(_strokes.ToList());
                    Restore(_redo.Pop());
                    applied = true;
                    break;
                case StrokeActionType.Clear:
                    Remember();
                    _strokes.Clear();
                    applied = true;
                    break;
            }
        }
        if (applied) StrokeActionPerformed?.Invoke(null, new StrokeActionEventArgs { ActionType = action });
        return Task.FromResult(applied);
    }

    private static void Remember()
    {
        _undo.Push(_strokes.ToList());
        _redo.Clear();
    }

    private static void Restore(List<StrokeData> strokes)
    {
        _strokes.Clear();
        _strokes.AddRange(strokes);
    }

    private static Task<bool> Apply(Action change)
    {
        lock (_lock)
        {
            if (!IsConnected) return Task.FromResult(false);
            change();
            return Task.FromResult(true);
        }
    }

    private static async Task<bool> Change(Action change, PartialStrokeProperties changed)
    {
        if (!await Apply(change)) return false;
        StrokePropertiesChanged?.Invoke(null, changed);
        return true;
    }

    private static ColorRGBA ToRgba(Color color) => new() { R = color.R, G = color.G, B = color.B, A = color.A };

    private static Color FromRgba(ColorRGBA? color) =>
        color is null ? Color.White : Color.FromArgb(color.A, color.R, color.G, color.B);
}
