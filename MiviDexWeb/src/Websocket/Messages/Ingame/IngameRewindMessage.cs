/*
 * Relays a game rewind to websocket clients, from one game time to another; it reuses the rewind
 * event args as its base and adds the type tag.
 */
using MiviDex.GameLib.Ingame.State.Event;

namespace MiviDex.Web.Websocket.Messages.Ingame
{
    public class IngameRewindMessage : GameRewindEventArgs, Common.Http.WS.IWebsocketMessage
    {
        public IngameRewindMessage(float fromTime, float toTime) : base(fromTime, toTime)
        {
        }

        public IngameRewindMessage(GameRewindEventArgs args) : base(args.FromTime, args.ToTime)
        {
        }

        public string Type => "ingame-rewind";
    }
}
