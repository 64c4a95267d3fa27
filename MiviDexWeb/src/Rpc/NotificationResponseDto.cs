/*
 * Holds a notification id and whether that notification was accepted.
 */
using System;

namespace MiviDex.Web.Rpc;

public class NotificationResponseDto
{
    public Guid Id { get; set; }
    public bool Accepted { get; set; }
}
