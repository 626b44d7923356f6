/*
 * Availability result plus an optional premium amount and its currency.
 */
namespace Renrelia.Hostpanel.Plugins.CentralNic.Domain;

internal sealed record CentralNicAvailability(
    bool IsAvailable,
    decimal? PremiumAmount,
    string? PremiumCurrency)
{
}
