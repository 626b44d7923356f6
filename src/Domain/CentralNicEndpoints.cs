using Renrelia.Hostpanel.Plugins.CentralNic.Domain.Enums;

namespace Renrelia.Hostpanel.Plugins.CentralNic.Domain;

/// <summary>
/// The RRPproxy endpoints. The API is one path on the server's host; every command is
/// sent to it.
/// </summary>
internal static class CentralNicEndpoints
{
    /// <summary>The live service — where real domains are registered and billed.</summary>
    public const string LiveHost = "api.rrpproxy.net";

    /// <summary>The Operational Test and Evaluation service — no billing, no real registrations.</summary>
    public const string OteHost = "api-ote.rrpproxy.net";

    /// <summary>The one path, on either host, every command rides.</summary>
    public const string CallPath = "/api/call";

    /// <summary>The <c>OperationMode</c> value for the OT&amp;E service.</summary>
    public const string OteOperationMode = "OTE";

    /// <summary>The host the caller points a client at — they are two services, not one with two names.</summary>
    public static string HostOf(CentralNicEnvironment environment)
    {
        // An undefined value, such as a cast integer, lands on the discard arm and throws, so no
        // unknown environment is pointed at either host; a new member needs its own arm.
        return environment switch
        {
            CentralNicEnvironment.Live => LiveHost,
            CentralNicEnvironment.Ote => OteHost,
            _ => throw new ArgumentOutOfRangeException(nameof(environment), environment, "Not an environment."),
        };
    }
}
