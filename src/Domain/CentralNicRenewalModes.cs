namespace Renrelia.Hostpanel.Plugins.CentralNic.Domain;

/// <summary>
/// The two values a domain's automatic renewal may hold: a domain not set to renew
/// holds <c>AUTOEXPIRE</c>.
/// </summary>
internal static class CentralNicRenewalModes
{
    /// <summary>The registry renews the domain on expiry, at the normal price.</summary>
    public const string AutoRenew = "AUTORENEW";

    /// <summary>The registry lets the domain lapse — the default for a domain nobody asked renewed.</summary>
    public const string AutoExpire = "AUTOEXPIRE";

    /// <summary>The mode a boolean maps to for the write.</summary>
    public static string For(bool enabled) => enabled ? AutoRenew : AutoExpire;
}
