/*
 * Announces to websocket clients which caster page is now active, by the page id given at
 * construction; the id stays settable afterwards.
 */
using MiviDex.Common.Http.WS;
using Microsoft.AspNetCore.Mvc;

namespace MiviDex.Web.Websocket.Messages.Hotkeys
{
    public class CasterPageSwitchedMessage: IWebsocketMessage
    {
        public CasterPageSwitchedMessage(string pageId)
        {
            PageId = pageId;
        }

        public string Type => "caster-page-switched";

        public string PageId { get; set; }
    }
}
