using MiviDex.Common.Http.WS;

namespace MiviDex.Web.Websocket.Messages.UI
{
    /// <summary>
    /// Message sent to the script editor overlay to switch to a different script file
    /// or change the scene in preview.
    /// </summary>
    public class ScriptEditorSwitchMessage : IWebsocketMessage
    {
        /// <summary>
        /// With no arguments, both values are null and the editor keeps its current script and
        /// scene.
        /// </summary>
        public ScriptEditorSwitchMessage(string? scriptId = null, string? scene = null)
        {
            ScriptId = scriptId;
            Scene = scene;
        }

        public string Type => "script-editor-switch";
        /// <summary>
        /// The script/template file path. Null means keep current script.
        /// </summary>
        public string? ScriptId { get; set; }
        /// <summary>
        /// The scene to render in preview mode. Null means keep current scene.
        /// </summary>
        public string? Scene { get; set; }
    }
}
