using Hostpanel.Sdk.Plugins.Registrar;

namespace Renrelia.Hostpanel.Plugins.CentralNic.Domain;

// The prices of one zone. A one-year registration costs the setup fee plus the
// annual fee; a renewal costs the annual fee alone.
internal sealed record CentralNicZonePrice(
    string Zone, string Currency, decimal Setup, decimal Annual, decimal Transfer)
{
    /// <summary>
    /// Every map holds only a one-year entry. For example, Setup 5, Annual 10 and Transfer 8 give
    /// registration 15, transfer 8 and renewal 10.
    /// </summary>
    public RegistrarTldPricing ToPricing()
        => new(Zone, Currency,
               new Dictionary<int, decimal> { [CentralNicLimits.PriceYears] = Setup + Annual },
               new Dictionary<int, decimal> { [CentralNicLimits.PriceYears] = Transfer },
               new Dictionary<int, decimal> { [CentralNicLimits.PriceYears] = Annual });
}
