using System.Text;

namespace Renrelia.Hostpanel.Plugins.CentralNic.Infrastructure;

/// <summary>The CentralNic Reseller command.</summary>
/// <param name="Command">The command name.</param>
/// <param name="Parameters">The parameters, in order.</param>
internal sealed record CentralNicCall(string Command, IReadOnlyList<KeyValuePair<string, string>> Parameters)
{
    // The parameters can carry contact data and authorization codes, so only their number is printed.
    private bool PrintMembers(StringBuilder builder)
    {
        builder.Append("Command = ").Append(Command);
        // A call with three parameters prints as "CentralNicCall { Command = AddDomain, Parameters
        // = 3 }", so no values appear.
        builder.Append(", Parameters = ").Append(Parameters.Count);
        return true;
    }
}
