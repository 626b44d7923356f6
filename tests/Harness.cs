/*
 * Builds the plug-in under test over the registry replacement and an in-memory store, on a fake
 * clock that the transport and the plug-in share. It also offers two canned accounts, the Ada
 * contact and builders for the contexts the jobs take. Tests either call the plug-in directly or
 * chain these helpers. RegisterAsync fails the test unless registration is Done. ReleaseAsync goes
 * further: it registers, unlocks and reads the EPP code, so that account two can transfer the
 * domain.
 */
using CentralNicReseller;
using Hostpanel.Sdk.Plugins.Provisioning;
using Hostpanel.Sdk.Plugins.Registrar;
using Hostpanel.Sdk.Plugins.Results;
using Hostpanel.Sdk.Plugins.Store;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Time.Testing;
using Renrelia.Hostpanel.Plugins.CentralNic.Application;
using Renrelia.Hostpanel.Plugins.CentralNic.Domain;

namespace Renrelia.Hostpanel.Plugins.CentralNic.Tests;

/// <summary>The plug-in as the example builds it, over the registry replacement, on a clock the test holds.</summary>
internal sealed class Harness
{
    /// <summary>
    /// Account one runs in test mode and account two does not. Transfers always move a domain from
    /// one to two.
    /// </summary>
    public static readonly RegistrarConnection One = new("reseller-one", "secret-one", null, null, true);
    public static readonly RegistrarConnection Two = new("reseller-two", "secret-two", null, null, false);

    public static readonly RegistrarContact Ada =
        new("Ada", "Lovelace", null, "ada@example.org", "+44.2071234567", "1 Main St", null, "London", "", "N1 1AA", "GB");

    /// <summary>
    /// Expiry dates asserted in the tests are computed from this clock, which stays put unless a
    /// test advances it.
    /// </summary>
    public readonly FakeTimeProvider Clock = new(new DateTimeOffset(2026, 12, 15, 10, 0, 0, TimeSpan.Zero));
    public readonly CentralNicRegistrarPlugin Plugin;

    /// <summary>
    /// Null settings give an empty configuration. When wrap is given, the plug-in talks to the
    /// returned transport while that transport still reaches the replacement, so a test can alter
    /// replies without altering registry state.
    /// </summary>
    public Harness(Dictionary<string, string?>? settings = null, Func<IPanelTransport, IPanelTransport>? wrap = null)
    {
        var transport = new ResellerTransport(Clock);
        IConfiguration configuration = new ConfigurationBuilder().AddInMemoryCollection(settings ?? []).Build();
        Plugin = new CentralNicRegistrarPlugin(configuration, NullLogger<CentralNicRegistrarPlugin>.Instance,
            wrap?.Invoke(transport) ?? transport, new InMemoryPluginStore(), CentralNicLimits.ResponseDeadline, Clock);
    }

    public static RegistrarDomainContext DomainContext(string name, RegistrarConnection? connection = null, string reference = "order-1") =>
        new(connection ?? One, new RegistrarDomain(name, reference));

    /// <summary>
    /// When no nameservers are passed, two default hosts are used. All role contacts are null.
    /// </summary>
    public static RegistrarRegisterContext Registration(string name, int years = 1, params string[] nameservers) =>
        new(One, name, years, nameservers.Length == 0 ? ["ns1.example.net", "ns2.example.net"] : nameservers, Ada, new RegistrarRoleContacts(null, null, null));

    /// <summary>
    /// Transfers always target account two for one year, with a registrant that differs from Ada
    /// only in first name.
    /// </summary>
    public static RegistrarTransferContext Transfer(string name, string code) =>
        new(Two, name, code, 1, Ada with { FirstName = "Bob" }, new RegistrarRoleContacts(null, null, null));

    public async Task<RegistrarOrder> RegisterAsync(string name)
    {
        var result = await Plugin.RegisterAsync(Registration(name), default);
        Assert.Equal(ResultStatus.Done, result.Status);
        return result.Value!;
    }

    /// <summary>A domain of account one, unlocked, and its EPP code.</summary>
    public async Task<string> ReleaseAsync(string name)
    {
        // The order matters: the domain must be unlocked by InitiateOutgoingTransferAsync before
        // its code is read. RuleTests shows that the code of a locked domain is rejected for
        // transfer.
        await RegisterAsync(name);
        Assert.Equal(ResultStatus.Done, (await Plugin.InitiateOutgoingTransferAsync(DomainContext(name), default)).Status);
        return (await Plugin.GetEppCodeAsync(DomainContext(name), default)).Value!.Code;
    }
}
