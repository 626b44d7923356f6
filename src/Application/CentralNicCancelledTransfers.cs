using System.Globalization;
using System.Security.Cryptography;
using Renrelia.Hostpanel.Plugins.CentralNic.Domain;
using Hostpanel.Sdk.Plugins.Store;

namespace Renrelia.Hostpanel.Plugins.CentralNic.Application;

// Remembers, for a limited time, that a transfer cancel was recorded for an
// order, so a repeat for the SAME order can be recognised.
//
// A lifetime rather than a permanent entry is used so per-order entries do not
// pile up in the plugin store.
internal sealed class CentralNicCancelledTransfers
{
    // The longest lifetime the plugin store allows.
    public static readonly TimeSpan Retention = PluginStoreLimits.MaxTimeToLive;

    private const string KeyPrefix = "centralnic:transfer-cancel:";

    private readonly IPluginStore _store;
    private readonly TimeProvider _time;

    public CentralNicCancelledTransfers(IPluginStore store, TimeProvider time)
    {
        _store = store;
        _time = time;
    }

    public async Task RecordAsync(CentralNicConnection connection, string domain, string orderReference, CancellationToken ct)
    {
        var key = KeyOf(connection, domain, orderReference);
        // The stamp is whole Unix seconds written in invariant digits. The read side parses it
        // with NumberStyles.None, which allows no sign and no spaces.
        var recorded = _time.GetUtcNow().ToUnixTimeSeconds().ToString(CultureInfo.InvariantCulture);

        // A store that supports expiry gets the entry with `Retention` as its
        // lifetime; any other store gets a plain write, and the stored stamp
        // still ages the entry out on read.
        if (_store is IPluginStoreAdvanced advanced)
        {
            // The read check uses the same Retention, so both kinds of store stop honouring an
            // entry after the same span.
            await advanced.SetAsync(key, recorded, ttl: Retention, ct);
            return;
        }

        await _store.SetAsync(key, recorded, ct);
    }

    public async Task<bool> WasRecordedAsync(CentralNicConnection connection, string domain, string orderReference, CancellationToken ct)
    {
        var key = KeyOf(connection, domain, orderReference);
        var recorded = await _store.GetAsync(key, ct);
        if (recorded is null)
        {
            return false;
        }

        // A stamp that cannot be read, lies in the future or is older than
        // `Retention` counts as stale.
        var fresh = long.TryParse(recorded, NumberStyles.None, CultureInfo.InvariantCulture, out var stamp)
            && _time.GetUtcNow().ToUnixTimeSeconds() - stamp is >= 0 and var age
            && age < (long)Retention.TotalSeconds;
        if (fresh)
        {
            return true;
        }

        // Drop a stale entry now rather than leaving it in the store.
        await _store.RemoveAsync(key, ct);

        // A stale entry yields false, just as a missing one does.
        return false;
    }

    public async Task ForgetAsync(CentralNicConnection connection, string domain, string orderReference, CancellationToken ct)
    {
        await _store.RemoveAsync(KeyOf(connection, domain, orderReference), ct);
    }

    // The key is partitioned by the reseller login, the lowercased domain and
    // the order reference, so two accounts presenting the same order id do not
    // share an entry. The parts are newline-separated, a character none of
    // them can contain, so distinct triples cannot collide; the result is
    // hashed so no login reaches the store in clear.
    internal static string KeyOf(CentralNicConnection connection, string domain, string orderReference)
    {
        // Only the domain is lowercased, so the login and order stay case-sensitive. For example,
        // login a, domain Ex.org and order 7 give a\nex.org\n7\n.
        var material = connection.Login + "\n" + domain.ToLowerInvariant() + "\n" + orderReference + "\n";
        var hash = SHA256.HashData(System.Text.Encoding.UTF8.GetBytes(material));

        // The result is the prefix plus 64 lowercase hex characters, two for each of the 32 hash
        // bytes.
        return KeyPrefix + Convert.ToHexString(hash).ToLowerInvariant();
    }
}
