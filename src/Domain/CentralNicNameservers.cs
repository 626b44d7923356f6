namespace Renrelia.Hostpanel.Plugins.CentralNic.Domain;

/// <summary>
/// Nameserver sets in the registry's form, for the places the service decides something
/// of its own off the back of a read.
/// </summary>
internal static class CentralNicNameservers
{
    /// <summary>
    /// Each host normalised to its registry form the way <see cref="CentralNicDomainName.Normalize"/>
    /// does, duplicates folded away — or <c>null</c> when a host is not syntactically one,
    /// or there are more of them than <see cref="CentralNicLimits.MaxNameservers"/>.
    /// </summary>
    public static IReadOnlyList<string>? Normalize(IReadOnlyList<string> nameservers)
    {
        var normalised = new List<string>();
        foreach (var host in nameservers)
        {
            var name = CentralNicDomainName.Normalize(host);
            // One host that does not normalise rejects the whole set, not just that entry.
            if (name is null) return null;
            // Duplicates are found after normalisation, so "NS1.Example.com." and
            // "ns1.example.com" fold to one, in first-seen order.
            if (!normalised.Contains(name, StringComparer.Ordinal)) normalised.Add(name);
        }

        // The cap is applied after folding, so fourteen entries with one duplicate pass. No
        // minimum is checked here; an empty list comes back empty.
        return normalised.Count <= CentralNicLimits.MaxNameservers ? normalised : null;
    }

    /// <summary>
    /// Whether two sets name the same hosts, order not mattering — which is all a
    /// reconciliation asks of them, since the registry does not promise to give one back
    /// in the order it was written.
    /// </summary>
    public static bool SameSet(IReadOnlyList<string> left, IReadOnlyList<string> right) =>
        left.Count == right.Count && left.All(host => right.Contains(host, StringComparer.Ordinal));
}
