namespace Renrelia.Hostpanel.Plugins.CentralNic.Domain;

/// <summary>
/// One forwarding rule the registry holds for a domain — a source address and the
/// destinations accepted on its behalf.
/// </summary>
internal sealed record CentralNicMailForward(string From, IReadOnlyList<string> To)
{
    /// <summary>
    /// Whether this rule forwards <paramref name="address"/> — the registry's form, the
    /// domain its right-hand side (<see cref="CentralNicMailAddresses"/>), compared
    /// without regard to case.
    /// </summary>
    public bool IsFrom(string address) => string.Equals(From, address, StringComparison.OrdinalIgnoreCase);

    /// <summary>Whether forwarding goes to a single destination, and to that one alone.</summary>
    public bool DeliversOnlyTo(string destination)
    {
        // A rule with two destinations is never "only to", even when one of them matches; the
        // whole address, local part included, is compared without case.
        return To.Count == 1 && string.Equals(To[0], destination, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>The addresses out of the line, with the rule's own never shown whole.</summary>
    private bool PrintMembers(System.Text.StringBuilder builder)
    {
        // The source is fully masked and only the destination count is printed, so a logged rule
        // carries no address.
        builder.Append("From = ").Append("***");
        builder.Append(", To = ").Append(To.Count).Append(" addresses");
        return true;
    }
}
