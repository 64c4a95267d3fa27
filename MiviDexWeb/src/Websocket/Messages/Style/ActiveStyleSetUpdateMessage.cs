/*
 * Reports the active style set name for one phase as an "update-active-style-set" message.
 */
using MiviDex.Common.Http.WS;
using MiviDex.Common.Style;
using MiviDex.Common.Style.Set;

namespace MiviDex.Web.Websocket.Messages.Style
{
    public class ActiveStyleSetUpdateMessage : IWebsocketMessage
    {
        private ActiveSet _activeSet;
        private SetPhaseType _phase;
        public ActiveStyleSetUpdateMessage(ActiveSet _activeSet, SetPhaseType phase)
        {
            this._activeSet = _activeSet;
            this._phase = phase;
        }

        public string Type => "update-active-style-set";
        /// <summary>
        /// Looked up by the stored phase on each read rather than at construction, so it reflects
        /// the set's contents at the moment it is read.
        /// </summary>
        public string ActiveSet => _activeSet.ActiveSets[this._phase];
    }
}
