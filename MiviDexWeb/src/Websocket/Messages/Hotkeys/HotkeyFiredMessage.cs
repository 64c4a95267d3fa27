/*
 * Turns an in-game hotkey trigger into a websocket message by subclassing the event args type, so
 * the message carries the same button, overlay and toggle fields plus a constant type tag.
 */
using System;
using MiviDex.Common.Http.WS;
using MiviDex.GameLib.Ingame;

namespace MiviDex.Web.Websocket.Messages.Hotkeys;

public class HotkeyFiredMessage : IngameHotkeyEventHandler.HotkeyTriggeredEventArgs, IWebsocketMessage
{
    public string Type => "hotkey-fired";

    public HotkeyFiredMessage(string? activatedButtonId, string? activatedOverlayName, int? activatedOverlayId, bool toggle) : base(activatedButtonId, activatedOverlayName, activatedOverlayId, toggle)
    {
    }

    /// <summary>
    /// Copies each field of an existing event args instance into the base, giving a message with
    /// equal values.
    /// </summary>
    public HotkeyFiredMessage(
        IngameHotkeyEventHandler.HotkeyTriggeredEventArgs eventArgs) : base(eventArgs.ActivatedButtonId, 
        eventArgs.ActivatedOverlayName, eventArgs.ActivatedOverlayId, eventArgs.Toggle)
    {
    }
}
