// Stands in for the registry's HTTP API (CentralNic Reseller): its state in memory and the commands the plug-in
// sends, answered in the API's line format. Written from the plug-in's calls; each kind of refusal has one code.
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace CentralNicReseller;

/// <summary>One answer: a return code and its properties, each a list of values.</summary>
public sealed class ResellerReply(int code, string description)
{
    public int Code { get; } = code;

    private readonly List<(string Name, List<string> Values)> _properties = [];

    public ResellerReply Add(string name, params IEnumerable<string> values)
    {
        _properties.Add((name, values.ToList()));
        return this;
    }

    public string ToText()
    {
        var text = new StringBuilder($"[RESPONSE]\ncode = {Code}\ndescription = {description}\n");
        foreach (var (name, values) in _properties)
            for (int index = 0; index < values.Count; index++)
                text.Append($"property[{name}][{index}] = {values[index]}\n");
        return text.Append("EOF\n").ToString();
    }
}

public sealed class ResellerRegistry(ResellerData data, TimeProvider time)
{
    private const int Ok = 200, Available = 210, Taken = 211;
    private const int Invalid = 505, LoginFailed = 530, TransferPending = 536, Exists = 540, NotFound = 545,
        Locked = 552, DomainTaken = 554, AlreadyRenewed = 555;

    private static readonly string[] RequiredContactFields = ["firstname", "lastname", "street0", "city", "zip", "country", "phone", "email"];
    private static readonly string[] Roles = ["ownercontact0", "admincontact0", "techcontact0", "billingcontact0"];

    private sealed record Contact(string Account, IReadOnlyDictionary<string, string> Fields);

    private sealed class Domain(string account, DateTime created, DateTime expires, List<string> nameservers, string[] contacts)
    {
        public string Account { get; } = account;
        public DateTime Created { get; } = created;
        public DateTime Expires { get; set; } = expires;
        public List<string> Nameservers { get; set; } = nameservers;
        public bool TransferLock { get; set; } = true;
        public string RenewalMode { get; set; } = "AUTOEXPIRE";
        public string? Auth { get; set; }
        public string[] Contacts { get; set; } = contacts;
    }

    private sealed record Forward(string Account, string To);

    private sealed record Request(string Account, IReadOnlyDictionary<string, string> Form)
    {
        public string? this[string name] => Form.TryGetValue(name, out string? value) && value.Trim().Length > 0 ? value.Trim() : null;

        /// <summary>The values of prefix0, prefix1, … in index order.</summary>
        public List<string> Numbered(string prefix) => Form
            .Where(pair => pair.Key.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) && pair.Key.Length > prefix.Length
                           && pair.Key[prefix.Length..].All(char.IsAsciiDigit) && pair.Value.Trim().Length > 0)
            .OrderBy(pair => int.Parse(pair.Key[prefix.Length..], CultureInfo.InvariantCulture))
            .Select(pair => pair.Value.Trim()).ToList();
    }

    private readonly object _sync = new();
    private readonly Dictionary<string, Contact> _contacts = new(StringComparer.Ordinal);
    private readonly Dictionary<string, Domain> _domains = new(StringComparer.OrdinalIgnoreCase);
    private readonly Dictionary<string, string> _transfers = new(StringComparer.OrdinalIgnoreCase);
    private readonly Dictionary<string, List<string>> _zones = new(StringComparer.OrdinalIgnoreCase);
    private readonly Dictionary<string, Forward> _forwards = new(StringComparer.OrdinalIgnoreCase);
    private int _handles;

    public ResellerReply Execute(IReadOnlyDictionary<string, string> form)
    {
        lock (_sync)
        {
            form.TryGetValue("s_login", out string? login);
            form.TryGetValue("s_pw", out string? password);
            if (!data.Accounts.Any(account => account.Login == login && account.Password == password))
                return Refuse(LoginFailed, "Authentication failed");

            var request = new Request(login!, form);
            // This stub serves only the commands listed; any other command, including ones the
            // CentralNic Reseller API itself offers, is refused here with code 505.
            return request["command"] switch
            {
                "CheckDomain" => CheckDomain(request),
                "AddDomain" => AddDomain(request),
                "StatusDomain" => WithDomain(request, StatusDomain),
                "RenewDomain" => WithDomain(request, RenewDomain),
                "ModifyDomain" => WithDomain(request, ModifyDomain),
                "SetAuthCode" => WithDomain(request, SetAuthCode),
                "SetDomainRenewalMode" => WithDomain(request, SetRenewalMode),
                "AddContact" => AddContact(request),
                "StatusContact" => StatusContact(request),
                "TransferDomain" => TransferDomain(request),
                "StatusDomainTransfer" => _transfers.GetValueOrDefault(request["domain"] ?? "") == request.Account
                    ? Answer() : Refuse(NotFound, "No transfer pending"),
                "QueryDomainList" => Answer().Add("TOTAL", _domains.Values.Count(domain => domain.Account == request.Account).ToString(CultureInfo.InvariantCulture)),
                "QueryZoneList" => QueryZoneList(),
                "AddDNSZone" => AddDnsZone(request),
                "StatusDNSZone" => WithZone(request, _ => Answer()),
                "QueryDNSZoneRRList" => WithZone(request, lines => Answer().Add("RR", lines)),
                "ModifyDNSZone" => WithZone(request, lines => ModifyDnsZone(request, lines)),
                "DeleteDNSZone" => WithZone(request, _ => { _zones.Remove(request["dnszone"]!); return Answer(); }),
                "QueryMailFwdList" => QueryMailForwards(request),
                "AddMailFwd" => AddMailForward(request),
                "DeleteMailFwd" => DeleteMailForward(request),
                _ => Refuse(Invalid, "Unknown command"),
            };
        }
    }

    private ResellerReply CheckDomain(Request request)
    {
        string? name = request["domain"]?.ToLowerInvariant();
        if (name is null || ActiveZone(name) is null) return Refuse(Invalid, "Zone not offered");
        if (_domains.ContainsKey(name)) return new ResellerReply(Taken, "Domain name not available");

        var reply = new ResellerReply(Available, "Domain name available");
        return data.Premium.FirstOrDefault(premium => string.Equals(premium.Domain, name, StringComparison.OrdinalIgnoreCase)) is { } fee
            ? reply.Add("X-FEE-CLASS", "Premium").Add("X-FEE-AMOUNT", fee.Amount).Add("X-FEE-CURRENCY", fee.Currency)
            : reply;
    }

    private ResellerReply AddDomain(Request request)
    {
        string? name = request["domain"]?.ToLowerInvariant();
        if (name is null || ActiveZone(name) is null) return Refuse(Invalid, "Zone not offered");
        if (Period(request) is not { } years) return Refuse(Invalid, "Period out of range");
        if (RoleHandles(request) is not { Length: 4 } contacts) return Refuse(Invalid, "Contact handles missing or not yours");
        if (_domains.ContainsKey(name)) return Refuse(DomainTaken, "Domain name not available");

        DateTime now = Now();
        _domains[name] = new Domain(request.Account, now, now.AddYears(years), request.Numbered("nameserver"), contacts);
        return Answer();
    }

    private ResellerReply StatusDomain(Request request, Domain domain)
    {
        ResellerReply reply = Answer()
            .Add("STATUS", "ACTIVE")
            .Add("CREATED_DATE", Date(domain.Created))
            .Add("REGISTRATION_EXPIRATION_DATE", Date(domain.Expires))
            .Add("TRANSFER_LOCK", domain.TransferLock ? "1" : "0")
            .Add("RENEWALMODE", domain.RenewalMode)
            .Add("NAMESERVER", domain.Nameservers)
            .Add("OWNER_CONTACT", domain.Contacts[0]);
        return domain.Auth is null ? reply : reply.Add("AUTH", domain.Auth);
    }

    /// <summary>Renews from the expiry year the caller names, so a repeated renewal is told apart.</summary>
    private ResellerReply RenewDomain(Request request, Domain domain)
    {
        if (Period(request) is not { } years || !int.TryParse(request["expiration"], NumberStyles.None, CultureInfo.InvariantCulture, out int year))
            return Refuse(Invalid, "Period or expiration missing");
        if (year != domain.Expires.Year) return Refuse(AlreadyRenewed, "Domain already renewed");

        domain.Expires = domain.Expires.AddYears(years);
        return Answer().Add("REGISTRATION_EXPIRATION_DATE", Date(domain.Expires));
    }

    /// <summary>Replaces what was sent: nameservers, transfer lock or the four contact handles.</summary>
    private ResellerReply ModifyDomain(Request request, Domain domain)
    {
        string? transferLock = request["transferlock"];
        if (transferLock is not (null or "0" or "1")) return Refuse(Invalid, "Transfer lock must be 0 or 1");
        string[]? contacts = Roles.Any(role => request[role] is not null) ? RoleHandles(request) : null;
        if (contacts is { Length: not 4 }) return Refuse(Invalid, "Contact handles missing or not yours");

        List<string> nameservers = request.Numbered("nameserver");
        if (nameservers.Count > 0) domain.Nameservers = nameservers;
        if (transferLock is not null) domain.TransferLock = transferLock == "1";
        if (contacts is not null) domain.Contacts = contacts;
        return Answer();
    }

    private ResellerReply SetAuthCode(Request request, Domain domain)
    {
        if (request["action"] != "SET") return Refuse(Invalid, "Action must be SET");
        domain.Auth = RandomNumberGenerator.GetString("ABCDEFGHJKLMNPQRSTUVWXYZabcdefghijkmnopqrstuvwxyz23456789", 16);
        return Answer().Add("AUTH", domain.Auth);
    }

    private ResellerReply SetRenewalMode(Request request, Domain domain)
    {
        if (request["renewalmode"] is not { } mode || mode is not ("AUTORENEW" or "AUTOEXPIRE"))
            return Refuse(Invalid, "Renewal mode must be AUTORENEW or AUTOEXPIRE");
        domain.RenewalMode = mode;
        return Answer();
    }

    private ResellerReply AddContact(Request request)
    {
        if (RequiredContactFields.Any(field => request[field] is null)) return Refuse(Invalid, "A required contact field is blank");

        string handle = "CNR-" + (++_handles).ToString("D6", CultureInfo.InvariantCulture);
        _contacts[handle] = new Contact(request.Account, request.Form
            .Where(pair => !pair.Key.StartsWith("s_", StringComparison.Ordinal) && pair.Key != "command")
            .ToDictionary(pair => pair.Key.ToLowerInvariant(), pair => pair.Value.Trim()));
        return Answer().Add("CONTACT", handle);
    }

    private ResellerReply StatusContact(Request request)
    {
        if (!_contacts.TryGetValue(request["contact"] ?? "", out Contact? contact) || contact.Account != request.Account)
            return Refuse(NotFound, "Contact not found");

        ResellerReply reply = Answer();
        (string Property, string[] Fields)[] table =
        [
            ("FIRST_NAME", ["firstname"]), ("LAST_NAME", ["lastname"]), ("ORGANIZATION", ["organization"]),
            ("STREET", ["street0", "street1"]), ("CITY", ["city"]), ("STATE", ["state"]), ("ZIP", ["zip"]),
            ("COUNTRY", ["country"]), ("PHONE", ["phone"]), ("FAX", ["fax"]), ("EMAIL", ["email"]),
        ];
        foreach (var (property, fields) in table)
        {
            List<string> values = fields.Select(contact.Fields.GetValueOrDefault).OfType<string>().ToList();
            if (values.Count > 0) reply.Add(property, values);
        }
        return reply;
    }

    /// <summary>A requested transfer stays pending: nothing here completes it.</summary>
    private ResellerReply TransferDomain(Request request)
    {
        string name = request["domain"]?.ToLowerInvariant() ?? "";
        if (request["action"] == "CANCEL")
            return _transfers.GetValueOrDefault(name) == request.Account && _transfers.Remove(name)
                ? Answer() : Refuse(NotFound, "No transfer pending");
        if (request["action"] != "REQUEST") return Refuse(Invalid, "Action must be REQUEST or CANCEL");

        if (!_domains.TryGetValue(name, out Domain? domain)) return Refuse(NotFound, "Domain not registered");
        if (_transfers.ContainsKey(name)) return Refuse(TransferPending, "A transfer is already pending");
        if (domain.Account == request.Account || domain.Auth is null || request["auth"] != domain.Auth)
            return Refuse(Invalid, "Authorization code is wrong");
        if (domain.TransferLock) return Refuse(Locked, "Domain is locked");
        if (Period(request) is null || RoleHandles(request) is not { Length: 4 })
            return Refuse(Invalid, "Period or contact handles wrong");

        _transfers[name] = request.Account;
        return Answer();
    }

    private ResellerReply QueryZoneList()
    {
        return Answer()
            .Add("ZONE", data.Zones.Select(zone => zone.Zone))
            .Add("CURRENCY", data.Zones.Select(zone => zone.Currency))
            .Add("SETUP", data.Zones.Select(zone => zone.Setup))
            .Add("ANNUAL", data.Zones.Select(zone => zone.Annual))
            .Add("TRANSFER", data.Zones.Select(zone => zone.Transfer))
            .Add("ACTIVE", data.Zones.Select(zone => zone.Active));
    }

    private ResellerReply AddDnsZone(Request request)
    {
        string name = request["dnszone"]?.ToLowerInvariant() ?? "";
        if (Owned(request, name) is null) return Refuse(NotFound, "Domain not found");
        if (_zones.ContainsKey(name)) return Refuse(Exists, "Zone already exists");

        _zones[name] = request.Numbered("rr");
        return Answer();
    }

    private ResellerReply ModifyDnsZone(Request request, List<string> lines)
    {
        foreach (string line in request.Numbered("delrr")) lines.Remove(line);
        lines.AddRange(request.Numbered("addrr"));
        return Answer();
    }

    private ResellerReply QueryMailForwards(Request request)
    {
        string name = request["dnszone"]?.ToLowerInvariant() ?? "";
        if (Owned(request, name) is null) return Refuse(NotFound, "Domain not found");

        var forwards = _forwards.Where(pair => pair.Key.EndsWith("@" + name, StringComparison.OrdinalIgnoreCase)).ToList();
        return Answer().Add("FROM", forwards.Select(pair => pair.Key)).Add("TO", forwards.Select(pair => pair.Value.To));
    }

    private ResellerReply AddMailForward(Request request)
    {
        if (request["from"]?.ToLowerInvariant() is not { } from || request["to"] is not { } to || !from.Contains('@'))
            return Refuse(Invalid, "Source and destination are required");
        if (Owned(request, from[(from.IndexOf('@') + 1)..]) is null) return Refuse(NotFound, "Domain not found");
        if (_forwards.ContainsKey(from)) return Refuse(Exists, "The source already forwards");

        _forwards[from] = new Forward(request.Account, to);
        return Answer();
    }

    private ResellerReply DeleteMailForward(Request request)
    {
        string from = request["from"] ?? "";
        return _forwards.TryGetValue(from, out Forward? forward) && forward.Account == request.Account && _forwards.Remove(from)
            ? Answer() : Refuse(NotFound, "No such forward");
    }

    private ResellerReply WithDomain(Request request, Func<Request, Domain, ResellerReply> command) =>
        Owned(request, request["domain"] ?? "") is { } domain ? command(request, domain) : Refuse(NotFound, "Domain not found");

    private ResellerReply WithZone(Request request, Func<List<string>, ResellerReply> command) =>
        _zones.TryGetValue(request["dnszone"] ?? "", out List<string>? lines) && Owned(request, request["dnszone"]!) is not null
            ? command(lines) : Refuse(NotFound, "Zone not found");

    private Domain? Owned(Request request, string name) =>
        _domains.TryGetValue(name, out Domain? domain) && domain.Account == request.Account ? domain : null;

    /// <summary>The active catalogue row of the zone under the name's first label.</summary>
    private ResellerZone? ActiveZone(string name) =>
        data.Zones.FirstOrDefault(zone => zone.Active == "1" && name.IndexOf('.') is > 0 and var dot
                                          && string.Equals(name[(dot + 1)..], zone.Zone, StringComparison.OrdinalIgnoreCase));

    private static int? Period(Request request) =>
        int.TryParse(request["period"], NumberStyles.None, CultureInfo.InvariantCulture, out int years) && years is >= 1 and <= 10 ? years : null;

    /// <summary>The four role handles, or fewer when one is missing or not the caller's.</summary>
    private string[] RoleHandles(Request request) =>
        [.. Roles.Select(role => request[role]).OfType<string>()
            .Where(handle => _contacts.TryGetValue(handle, out Contact? contact) && contact.Account == request.Account)];

    private DateTime Now()
    {
        DateTime now = time.GetUtcNow().UtcDateTime;
        return now.AddTicks(-(now.Ticks % TimeSpan.TicksPerSecond));
    }

    private static string Date(DateTime value) => value.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);

    private static ResellerReply Answer() => new(Ok, "Command completed successfully");

    private static ResellerReply Refuse(int code, string description) => new(code, description);
}
