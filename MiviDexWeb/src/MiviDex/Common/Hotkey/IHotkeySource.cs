namespace MiviDex.Common.Hotkey;

/// <summary>
/// One set of hotkey bindings that GlobalHotKeyRegistration offers every key press and release to.
/// </summary>
public interface IHotkeySource
{
    /// <summary>False while the source's feature is off; it is then offered no keys.</summary>
    bool IsEnabled { get; }

    /// <summary>True when at least one of its bindings is bound to a key.</summary>
    bool HasBindings { get; }

    /// <summary>Raised when a binding changes, so the need for the hook is decided again.</summary>
    event EventHandler? BindingsChanged;

    /// <summary>Loads the bindings; called once before the first key.</summary>
    void Initialize();

    /// <summary>True when the key matched one of its bindings.</summary>
    bool HandleKeyDown(KeyWithModifiers key);

    bool HandleKeyUp(KeyWithModifiers key);

    /// <summary>Forgets held keys whose release will not arrive (the hook is going away).</summary>
    void Reset();
}
