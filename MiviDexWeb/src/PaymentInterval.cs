/*
 * Lists the billing periods a payment can recur on: monthly or yearly.
 */
namespace MiviDex.Web;

public enum PaymentInterval
{
    Monthly,
    Yearly,
}
