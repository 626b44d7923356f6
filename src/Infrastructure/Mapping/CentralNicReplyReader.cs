/*
 * Maps a parsed gateway reply's named values into domain details, availability, a count, zone
 * prices, zone records and mail forwards. Single values come from First and repeated ones from
 * All, while tables come as parallel columns read by position with At, the first column deciding
 * how many rows there are. Rows or fields that fail to parse are dropped or left null.
 */
namespace Renrelia.Hostpanel.Plugins.CentralNic.Infrastructure.Mapping;

using System.Collections.Generic;
using System.Globalization;
using Renrelia.Hostpanel.Plugins.CentralNic.Domain;
using Renrelia.Hostpanel.Plugins.CentralNic.Infrastructure.Configuration;

internal static class CentralNicReplyReader
{
    private const char ListSeparator = ',';

    public static CentralNicDomainInfo Domain(string domain, CentralNicReply reply)
    {
        List<string> statuses = reply.All("STATUS").Select(status => status.Trim()).Where(status => status.Length > 0).ToList();
        List<string> hosts = reply.All("NAMESERVER").Select(host => host.Trim().TrimEnd('.').ToLowerInvariant())
            .Where(host => host.Length > 0).ToList();
        // Only the exact strings 1 and 0 give a lock state; anything else, including a missing
        // value, leaves it unknown.
        string? transferLock = reply.First("TRANSFER_LOCK");
        return new CentralNicDomainInfo(
            domain,
            statuses,
            CentralNicDates.Parse(reply.First("CREATED_DATE")),
            CentralNicDates.Parse(reply.First("REGISTRATION_EXPIRATION_DATE")),
            transferLock switch
            {
                "1" => true,
                "0" => false,
                _ => null,
            },
            reply.First("RENEWALMODE"),
            reply.First("AUTH"),
            hosts,
            reply.First("OWNER_CONTACT"));
    }

    public static CentralNicAvailability Availability(CentralNicReply reply)
    {
        // Availability comes from the return code alone; the fee fields only decide whether a
        // premium price is reported.
        bool available = reply.Code == CentralNicReturnCodes.DomainAvailable;
        bool premium = string.Equals(reply.First("X-FEE-CLASS"), "Premium", StringComparison.OrdinalIgnoreCase);
        string? currency = reply.First("X-FEE-CURRENCY");
        decimal? amount = CentralNicMoney.Parse(reply.First("X-FEE-AMOUNT"));
        // A price is kept only when the class is Premium in any case, the amount parses and the
        // currency passes IsCurrency; otherwise both premium fields are null.
        return !premium || amount == null || !CentralNicMoney.IsCurrency(currency)
            ? new CentralNicAvailability(available, null, null)
            : new CentralNicAvailability(available, amount, currency);
    }

    /// <summary>
    /// TOTAL must be plain digits with no sign or spaces, or the count is null.
    /// </summary>
    public static CentralNicDomainCount Count(CentralNicReply reply) =>
        new(int.TryParse(reply.First("TOTAL"), NumberStyles.None,
            CultureInfo.InvariantCulture, out int total) ? total : null);

    public static IReadOnlyList<CentralNicZonePrice> ZonePrices(CentralNicReply reply)
    {
        List<CentralNicZonePrice> prices = new();
        IReadOnlyList<string> zones = reply.All("ZONE");
        for (int index = 0; index < zones.Count; index++)
        {
            // Prefixing a label turns the bare zone into a name Normalize can check, and the price
            // is stored under ZoneOf of the normalized name.
            string? normalized = CentralNicDomainName.Normalize("x." + zones[index].Trim());
            string? currency = reply.At("CURRENCY", index);
            decimal? setup = CentralNicMoney.Parse(reply.At("SETUP", index));
            decimal? renew = CentralNicMoney.Parse(reply.At("ANNUAL", index));
            decimal? transfer = CentralNicMoney.Parse(reply.At("TRANSFER", index));
            // A zone the registry has withdrawn stays in this catalogue but declines every command thereafter.
            if (reply.At("ACTIVE", index) == "1" && normalized != null && CentralNicMoney.IsCurrency(currency) &&
                setup.HasValue && renew.HasValue && transfer.HasValue)
            {
                prices.Add(new CentralNicZonePrice(CentralNicDomainName.ZoneOf(normalized), currency ?? string.Empty, setup.Value, renew.Value, transfer.Value));
            }
        }

        return prices;
    }

    /// <summary>
    /// Lines that do not parse as records are dropped, so the list can be shorter than the RR
    /// values.
    /// </summary>
    public static IReadOnlyList<CentralNicZoneRecord> Records(string zone, CentralNicReply reply) =>
        reply.All("RR").Select(line => CentralNicDnsRecords.Parse(line, zone)).OfType<CentralNicZoneRecord>().ToList();

    public static IReadOnlyList<CentralNicMailForward> MailForwards(CentralNicReply reply)
    {
        List<CentralNicMailForward> forwards = new();
        IReadOnlyList<string> senders = reply.All("FROM");
        for (int index = 0; index < senders.Count; index++)
        {
            // The TO value at the same position is a comma-separated list, so "a, b,," yields two
            // targets; a row with no sender or no targets is skipped.
            string[] targets = (reply.At("TO", index) ?? string.Empty).Split(
                ListSeparator, StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries);
            string sender = senders[index].Trim();
            if (sender.Length > 0 && targets.Length > 0)
            {
                forwards.Add(new CentralNicMailForward(sender, targets));
            }
        }

        return forwards;
    }
}
