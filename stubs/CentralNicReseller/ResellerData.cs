// Stands in for the registry's HTTP API (CentralNic Reseller): the accounts, zone catalogue and premium names
// it serves, read from reseller.json.
using System.Text.Json;

namespace CentralNicReseller;

public sealed record ResellerAccount(string Login, string Password);

public sealed record ResellerZone(string Zone, string Currency, string Setup, string Annual, string Transfer, string Active);

public sealed record ResellerPremium(string Domain, string Amount, string Currency);

public sealed record ResellerData(IReadOnlyList<ResellerAccount> Accounts, IReadOnlyList<ResellerZone> Zones, IReadOnlyList<ResellerPremium> Premium)
{
    public static ResellerData Load(string? path = null) =>
        JsonSerializer.Deserialize<ResellerData>(
            File.ReadAllText(path ?? Path.Combine(AppContext.BaseDirectory, "reseller.json")),
            new JsonSerializerOptions(JsonSerializerDefaults.Web))
        ?? throw new InvalidDataException("reseller.json holds no data.");
}
