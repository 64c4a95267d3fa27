/*
 * Turns style-set update event args into a "style-set-update" websocket message, adding only the
 * Type tag.
 */
using MiviDex.Common.Http.WS;
using MiviDex.Common.Style;
using MiviDex.Common.Style.Set;

namespace MiviDex.Web.Websocket.Messages.Style
{
    public class StyleSetUpdatedMessage : StyleSetUpdatedEventArgs, IWebsocketMessage
    {
        public string Type => "style-set-update";
        public StyleSetUpdatedMessage(string name, string typeIdentifier, string variant, bool isActive) : base(name, typeIdentifier, variant, isActive)
        {
        }

        /// <summary>
        /// Arguments are positional: StyleSetName, VariantType, VariantName and VariantIsActive map
        /// to name, typeIdentifier, variant and isActive in that order.
        /// </summary>
        public StyleSetUpdatedMessage(StyleSetUpdatedEventArgs args) : base(args.StyleSetName, args.VariantType, args.VariantName, args.VariantIsActive)
        {

        }
    }
}
