namespace Renrelia.Hostpanel.Plugins.CentralNic.Domain;

/// <summary>
/// The checks on a mail-forwarding address the panel is about to hand to the registry —
/// pure, so the rules are pinned without a network in sight, and the one error this
/// provisioning service introduces is told apart from the registry's.
/// </summary>
internal static class CentralNicMailAddresses
{
    private const char At = '@';

    /// <summary>
    /// The registry's form of the forwarding <i>source</i> — lower-cased, and carrying
    /// the domain on the right-hand side.
    /// <para>
    /// A bare local part is taken as an omission and completed with
    /// <paramref name="domain"/>; an address written out is accepted only where that
    /// domain already is its right-hand side and the local part is not empty, and any
    /// other domain is refused.
    /// </para>
    /// </summary>
    /// <returns>
    /// The full source address, or <c>null</c> when <paramref name="source"/> is blank or
    /// a different domain's address, or carries whitespace the line format cannot hold —
    /// all of which the service would refuse anyway, and better by name than by a wrapped
    /// failure from the registry.
    /// </returns>
    public static string? SourceOf(string source, string domain)
    {
        // The address is lower-cased but the domain is not, and the comparison below is ordinal,
        // so the domain must already be in its lower-case registry form.
        var address = source.Trim().ToLowerInvariant();
        // The check runs after trimming, so only inner whitespace or control characters refuse an
        // address: "info mail" gives null.
        if (address.Length == 0 || address.Any(character => char.IsWhiteSpace(character) || char.IsControl(character)))
        {
            return null;
        }

        var at = address.IndexOf(At, StringComparison.Ordinal);
        return at < 0
            ? address + At + domain
            : address[..at].Length > 0 && address[(at + 1)..] == domain
                ? address
                : null;
    }

    /// <summary>
    /// The registry's form of a forwarding <i>destination</i> — whitespace trimmed, and
    /// nothing normalised.
    /// </summary>
    /// <returns>
    /// The destination, or <c>null</c> when it is not a single address with a valid
    /// domain, or carries whitespace, control characters or commas.
    /// </returns>
    public static string? DestinationOf(string destination)
    {
        var address = destination.Trim();
        var at = address.IndexOf(At, StringComparison.Ordinal);
        // The local part must be non-empty and the @ unique; the domain is checked through
        // Normalize but returned in the caller's spelling. A comma is refused so one value cannot
        // name several destinations.
        var valid = at > 0 && at == address.LastIndexOf(At)
                    && CentralNicDomainName.Normalize(address[(at + 1)..]) is not null
                    && !address.Any(character =>
                        char.IsWhiteSpace(character) || char.IsControl(character) || character == ',');
        return valid ? address : null;
    }
}
