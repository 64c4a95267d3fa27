namespace MiviDex.Common.Hotkey;

/// <summary>
/// Whether a cinematic editor is open: counted from the editors listening on the cinematics
/// authoring channel. The gizmo hotkeys are taken from the keyboard only while one is.
/// </summary>
public sealed class CinematicEditorPresence
{
    private int _editors;

    public bool IsPresent => Volatile.Read(ref _editors) > 0;

    /// <summary>Raised when the first editor opens and when the last one closes.</summary>
    public event EventHandler? Changed;

    public void Enter()
    {
        if (Interlocked.Increment(ref _editors) == 1)
            Changed?.Invoke(this, EventArgs.Empty);
    }

    public void Leave()
    {
        if (Interlocked.Decrement(ref _editors) == 0)
            Changed?.Invoke(this, EventArgs.Empty);
    }
}
