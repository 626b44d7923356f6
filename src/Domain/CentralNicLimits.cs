namespace Renrelia.Hostpanel.Plugins.CentralNic.Domain;

/// <summary>
/// What the panel accepts before a request leaves the module, so an impossible one is
/// refused there and not by the registry minutes later.
/// </summary>
internal static class CentralNicLimits
{
    /// <summary>The shortest registration period a <c>RegisterDomain</c> has.</summary>
    public const int MinYears = 1;

    /// <summary>The longest registration period a <c>RegisterDomain</c> has.</summary>
    public const int MaxYears = 10;

    /// <summary>The fewest hosts <c>RegisterDomain</c> accepts in <c>NAMESERVERn</c>.</summary>
    public const int MinNameservers = 2;

    /// <summary>The most nameservers a domain may carry.</summary>
    public const int MaxNameservers = 13;

    /// <summary>The longest a domain name may be.</summary>
    public const int MaxNameLength = 253;

    /// <summary>The longest a label of a domain name may be — RFC 1035.</summary>
    public const int MaxLabelLength = 63;

    /// <summary>The most a transfer authorisation code may run to.</summary>
    public const int MaxCredentialLength = 256;

    /// <summary>One is enough to prove the session works.</summary>
    public const int ConnectionProbeSize = 1;

    /// <summary>The period a price is read for.</summary>
    public const int PriceYears = 1;

    /// <summary>
    /// The most a response may run to before the transport gives up on it rather than
    /// filling memory with it; a response running past it is treated as no answer at all.
    /// </summary>
    public const int MaxResponseBytes = 8 * 1024 * 1024;

    /// <summary>How long a single command may take, connecting included.</summary>
    public static readonly TimeSpan ResponseDeadline = TimeSpan.FromSeconds(60);
}
