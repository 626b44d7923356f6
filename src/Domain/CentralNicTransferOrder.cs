namespace Renrelia.Hostpanel.Plugins.CentralNic.Domain;

// Everything a transfer needs for ONE domain.
internal sealed record CentralNicTransferOrder(
    string Domain, string AuthCode, int Years, CentralNicRoleHandles Contacts)
{
    // `AuthCode` is a live KEY - whoever holds it can move the name - so it
    // must never reach a log line.
    private bool PrintMembers(System.Text.StringBuilder builder)
    {
        builder.Append("Domain = ").Append(Domain);
        builder.Append(", AuthCode = ").Append("***");
        builder.Append(", Years = ").Append(Years);

        // Contacts are left out of the printed form. Returning true tells the record's ToString
        // that members were written.
        return true;
    }
}
