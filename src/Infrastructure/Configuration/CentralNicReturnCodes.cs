/*
 * Holds numeric CentralNic return codes: single codes with a meaning, and inclusive bounds for the
 * success range 200 to 299 and the temporary range 400 to 499.
 */
namespace Renrelia.Hostpanel.Plugins.CentralNic.Infrastructure.Configuration;

internal static class CentralNicReturnCodes
{
    public const int Success = 200;
    public const int DomainAvailable = 210;
    public const int DomainNotAvailable = 211;

    public const int FirstTemporary = 400;
    public const int LastTemporary = 499;
    /// <summary>
    /// At 422, AbuseDetected lies inside the temporary range, so a range check alone also matches
    /// it.
    /// </summary>
    public const int AbuseDetected = 422;
    public const int ServerClosing = 520;
    public const int TooManySessions = 521;

    public const int FirstSuccess = 200;
    public const int LastSuccess = 299;
}
