/*
 * Converts between the gateway's one-line zone records and the SDK's DNS record type, and compares
 * records. Parse splits a line into owner, optional TTL and IN class, a type word from the Types
 * table and the rest as RDATA, then Build and HostOf shape the record; Format writes the reverse
 * shape. Both directions share the Types table, and TXT values are unquoted on the way in and
 * quoted on the way out.
 */
namespace Renrelia.Hostpanel.Plugins.CentralNic.Domain;

using System.Globalization;
using global::Hostpanel.Sdk.Plugins.Enums;
using global::Hostpanel.Sdk.Plugins.Registrar;

internal static class CentralNicDnsRecords
{
    /// <summary>A record is "host [TTL] [CLASS] type [priority] RDATA". The one optional class is the Internet IN.</summary>
    private const string ClassIn = "IN";

    private const string Apex = "@";
    private const char Quote = '"';

    /// <summary>
    /// Lookups are ordinal, so only upper-case type words are recognised; Format finds the word by
    /// a reverse search of this table.
    /// </summary>
    private static readonly Dictionary<string, RegistrarDnsRecordType> Types = new(StringComparer.Ordinal)
    {
        ["A"] = RegistrarDnsRecordType.A,
        ["AAAA"] = RegistrarDnsRecordType.AAAA,
        ["CNAME"] = RegistrarDnsRecordType.CNAME,
        ["MX"] = RegistrarDnsRecordType.MX,
        ["TXT"] = RegistrarDnsRecordType.TXT,
        ["NS"] = RegistrarDnsRecordType.NS,
        ["SRV"] = RegistrarDnsRecordType.SRV,
        ["CAA"] = RegistrarDnsRecordType.CAA,
    };

    /// <summary>Null if the class and any priority leave nothing that has the shape of a record.</summary>
    public static CentralNicZoneRecord? Parse(string line, string zone)
    {
        // Splitting on any whitespace collapses runs of spaces, so a TXT value with two spaces in
        // a row comes back with one.
        string[] fields = line.Split((char[]?)null, StringSplitOptions.RemoveEmptyEntries);
        if (fields.Length < 3)
        {
            return null;
        }

        int index = 1;
        int ttl = 0;
        // NumberStyles.None accepts digits only, and a line without a TTL gets 0. Example: "www
        // 3600 IN TXT hello" gives TTL 3600, skips IN, finds TXT at index 3 and keeps hello as
        // RDATA.
        if (int.TryParse(fields[index], NumberStyles.None, CultureInfo.InvariantCulture, out int parsedTtl))
        {
            ttl = parsedTtl;
            index++;
        }

        if (index < fields.Length && string.Equals(fields[index], ClassIn, StringComparison.Ordinal))
        {
            index++;
        }

        // The type must leave at least one RDATA field, which is why Build can read rdata[0]
        // without its own length check.
        if (index >= fields.Length - 1 || !Types.TryGetValue(fields[index], out RegistrarDnsRecordType type))
        {
            return null;
        }

        string[] rdata = fields[(index + 1)..];
        RegistrarDnsRecord? record = Build(type, HostOf(fields[0], zone), rdata, ttl);
        return record == null ? null : new CentralNicZoneRecord(record, line.Trim());
    }

    public static string? Format(RegistrarDnsRecord record)
    {
        string? word = WordOf(record.Type);
        string host = record.Host.Trim();
        string value = record.Value.Trim();
        bool hasPriority = record.Type is RegistrarDnsRecordType.MX or RegistrarDnsRecordType.SRV;
        // Priority must be present exactly for MX and SRV; a null Priority makes the negative
        // check false instead of failing it.
        if (word == null || record.Ttl < 0 || host.Length == 0 || value.Length == 0 ||
            host.Any(char.IsWhiteSpace) || value.Any(char.IsControl) ||
            hasPriority != record.Priority.HasValue || record.Priority < 0)
        {
            return null;
        }

        string rdata = record.Type == RegistrarDnsRecordType.TXT ? QuoteText(value) : value;
        string priority = hasPriority ? record.Priority!.Value.ToString(CultureInfo.InvariantCulture) + " " : string.Empty;
        // An MX at host @ with TTL 3600, priority 10 and value mail.example.com. is written as "@
        // 3600 IN MX 10 mail.example.com.".
        return string.Join(' ', host, record.Ttl.ToString(CultureInfo.InvariantCulture), ClassIn, word, priority + rdata);
    }

    public static bool SameRecord(RegistrarDnsRecord left, RegistrarDnsRecord right) =>
        left.Type == right.Type && string.Equals(left.Host.Trim(), right.Host.Trim(), StringComparison.OrdinalIgnoreCase) &&
        SameValue(left.Type, left.Value, right.Value) && left.Priority == right.Priority;

    public static bool SameRecordAndTtl(RegistrarDnsRecord left, RegistrarDnsRecord right) =>
        SameRecord(left, right) && left.Ttl == right.Ttl;

    /// <summary>
    /// Non-TXT values ignore case and trailing dots, so EXAMPLE.com. matches example.com; TXT
    /// values compare by their unquoted text with case kept.
    /// </summary>
    private static bool SameValue(RegistrarDnsRecordType type, string left, string right) =>
        type != RegistrarDnsRecordType.TXT
            ? string.Equals(left.Trim().TrimEnd('.'), right.Trim().TrimEnd('.'), StringComparison.OrdinalIgnoreCase)
            : string.Equals(Unquote(left.Trim()), Unquote(right.Trim()), StringComparison.Ordinal);

    private static RegistrarDnsRecord? Build(RegistrarDnsRecordType type, string host, string[] rdata, int ttl)
    {
        if (type is RegistrarDnsRecordType.MX or RegistrarDnsRecordType.SRV)
        {
            // For SRV only the first number is the priority: "10 5 5060 sip.example.com." keeps "5
            // 5060 sip.example.com." as the value.
            return int.TryParse(rdata[0], NumberStyles.None, CultureInfo.InvariantCulture, out int priority) && rdata.Length >= 2
                ? new RegistrarDnsRecord(null, type, host, string.Join(' ', rdata[1..]), ttl, priority)
                : null;
        }

        string value = string.Join(' ', rdata);
        return new RegistrarDnsRecord(null, type, host, type == RegistrarDnsRecordType.TXT ? Unquote(value) : value, ttl, null);
    }

    /// <summary>A fully qualified owner becomes the apex at the zone root, a name in the zone loses the zone, and anything else stays unchanged.</summary>
    private static string HostOf(string owner, string zone)
    {
        if (!owner.EndsWith('.'))
        {
            return owner;
        }

        string name = owner.TrimEnd('.').ToLowerInvariant();
        if (name == zone)
        {
            return Apex;
        }

        string ending = "." + zone;
        return name.EndsWith(ending, StringComparison.Ordinal) ? name[..^ending.Length] : owner;
    }

    /// <summary>
    /// A value already wrapped in quotes is kept as it is; otherwise inner quotes are
    /// backslash-escaped before wrapping, and Unquote undoes exactly that.
    /// </summary>
    private static string QuoteText(string value) =>
        value.Length >= 2 && value[0] == Quote && value[^1] == Quote
            ? value
            : Quote + value.Replace("\"", "\\\"", StringComparison.Ordinal) + Quote;

    private static string Unquote(string value) =>
        value.Length >= 2 && value[0] == Quote && value[^1] == Quote
            ? value[1..^1].Replace("\\\"", "\"", StringComparison.Ordinal)
            : value;

    private static string? WordOf(RegistrarDnsRecordType type) =>
        Types.FirstOrDefault(pair => pair.Value == type).Key;
}
