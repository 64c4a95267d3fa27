using Microsoft.Extensions.Logging.Abstractions;
using MiviDex.Common.Config;
using MiviDex.Common.Hotkey;
using MiviDex.Rpc.Contracts;
using MiviDex.Web.Services;

namespace MiviDex.Tests.Hotkey;

public class MirrorSyncHotkeyTests
{
    [Fact]
    public async Task Held_peek_hotkey_detaches_the_followed_camera_until_released()
    {
        var config = new MirrorSyncConfig
        {
            CameraPeekHotkey = new HotkeyBinding { Hotkey = "Space", HotkeyCode = "Space", Modifiers = ["Ctrl"] },
            CameraToggleFollowHotkey = new HotkeyBinding { Hotkey = "F", HotkeyCode = "KeyF" },
        };
        var source = new MirrorSyncHotkeySource(config);
        var status = new MirrorSyncStatus { IsReceiving = true, CameraFollowRequested = true };
        var camera = new RecordingCameraReceive(status);
        var handler = new CameraSyncHotkeyHandler(status, camera, NullLogger<CameraSyncHotkeyHandler>.Instance);
        await handler.StartAsync(CancellationToken.None);
        try
        {
            Assert.True(source.HasBindings);
            // The peek key without its modifier is not the binding.
            Assert.False(source.HandleKeyDown(new KeyWithModifiers("Space")));
            Assert.True(source.HandleKeyDown(new KeyWithModifiers("Space", Ctrl: true)));
            // Key repeat while held, then release after Ctrl was let go.
            Assert.True(source.HandleKeyDown(new KeyWithModifiers("Space", Ctrl: true)));
            // Key-up ends the peek even though Ctrl is no longer held. A second key-up is not
            // handled because the peek is already over.
            Assert.True(source.HandleKeyUp(new KeyWithModifiers("Space")));
            Assert.False(source.HandleKeyUp(new KeyWithModifiers("Space")));
            // The key code matches regardless of case: "keyf" hits the "KeyF" binding.
            Assert.True(source.HandleKeyDown(new KeyWithModifiers("keyf")));

            // The peek detaches the camera (false) and its release reattaches it (true). Key
            // repeat adds no call. The toggle then turns follow off (false).
            Assert.Equal([false, true, false], camera.FollowCalls);
        }
        finally
        {
            // Stopped in the finally block even when an assertion fails.
            await handler.StopAsync(CancellationToken.None);
        }
    }

    /// <summary>The follower's camera session: records what the hotkeys ask of it.</summary>
    private sealed class RecordingCameraReceive(MirrorSyncStatus status) : ICameraReceiveService
    {
        public List<bool> FollowCalls { get; } = [];

        public Task SetFollowEnabled(bool enabled)
        {
            FollowCalls.Add(enabled);
            // Copies the request into the shared status so later key handling sees the changed
            // follow state.
            status.CameraFollowRequested = enabled;
            return Task.CompletedTask;
        }

        public Task<bool> StartReceiving(string roomName) => Task.FromResult(true);
        public Task StopReceiving() => Task.CompletedTask;
        public Task SetHostCameraBroadcast(RoomCameraBroadcast state) => Task.CompletedTask;
    }
}
