/*
 * Wraps a style variant change as a "style-variant-update" message, filled either from separate
 * values or from existing event args.
 */
using MiviDex.Common.Http.WS;
using MiviDex.Common.Style;

namespace MiviDex.Web.Websocket.Messages.Style
{
    public class StyleVariantUpdateMessage : StyleVariantUpdatedEventArgs, IWebsocketMessage
    {
        /// <summary>
        /// Neither constructor passes arguments to the base; both assign the three base properties
        /// directly, and the style stays an untyped object.
        /// </summary>
        public StyleVariantUpdateMessage(string variantName, string variantType, object variantStyle)
        {
            base.VariantName = variantName;
            base.VariantType = variantType;
            base.VariantStyle = variantStyle;
        }

        public StyleVariantUpdateMessage(StyleVariantUpdatedEventArgs args)
        {
            base.VariantName = args.VariantName;
            base.VariantType = args.VariantType;
            base.VariantStyle = args.VariantStyle;
        }

        public string Type => "style-variant-update";

    }

}
