namespace Renrelia.Hostpanel.Plugins.CentralNic.Domain;

/// <summary>
/// A registered domain as the registry describes it. Every field is nullable because the
/// checker cannot invent the ones the registry withheld — it reports what is there.
/// </summary>
internal sealed record CentralNicDomainInfo(
    string Name,
    IReadOnlyList<string> Statuses,
    DateTimeOffset? CreatedAt,
    DateTimeOffset? ExpiresAt,
    bool? TransferLocked,
    string? RenewalMode,
    string? AuthCode,
    IReadOnlyList<string> Nameservers,
    string? OwnerContact)
{
    /// <summary>The status the registry reports for an active domain.</summary>
    public const string ActiveStatus = "ACTIVE";

    /// <summary>
    /// Whether the registry says the domain is active. A case-sensitive scan of the
    /// status list; an empty list is a truthful "unknown", so it is inactive — never
    /// active.
    /// </summary>
    public bool IsActive => Statuses.Contains(ActiveStatus, StringComparer.Ordinal);

    /// <summary>The fields worth showing, with the authorisation code never shown.</summary>
    private bool PrintMembers(System.Text.StringBuilder builder)
    {
        // Replaces the record's generated member list, so ToString prints only these fields;
        // CreatedAt, Nameservers and OwnerContact never appear in it.
        builder.Append("Name = ").Append(Name);
        builder.Append(", Statuses = ").Append(string.Join(' ', Statuses));
        builder.Append(", ExpiresAt = ").Append(ExpiresAt);
        builder.Append(", TransferLocked = ").Append(TransferLocked);
        builder.Append(", RenewalMode = ").Append(RenewalMode);
        // Only whether a code exists is printed: "none" for null, "***" otherwise, so a logged
        // record never carries the authorisation code itself.
        builder.Append(", AuthCode = ").Append(AuthCode is null ? "none" : "***");
        return true;
    }
}
