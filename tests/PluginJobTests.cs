/*
 * Exercises each public job of the plug-in end to end against the registry replacement, one test
 * per job. Each test asserts the returned status or value, and where it matters the state read
 * back through another job. Most jobs are also checked for repeats: a second identical call must
 * answer AlreadyDone, not Done or a refusal. Several tests feed in inputs that differ only in
 * case, spacing, final dot, order or TTL, and expect them to count as the same.
 */
using Hostpanel.Sdk.Plugins.Enums;
using Hostpanel.Sdk.Plugins.Provisioning;
using Hostpanel.Sdk.Plugins.Registrar;
using Hostpanel.Sdk.Plugins.Results;
using static Renrelia.Hostpanel.Plugins.CentralNic.Tests.Harness;

namespace Renrelia.Hostpanel.Plugins.CentralNic.Tests;

/// <summary>One test a job, through the plug-in's public methods and the registry replacement's state.</summary>
public sealed class PluginJobTests
{
    /// <summary>
    /// xUnit creates a new instance for every test, so each test has its own harness, registry
    /// state, store and clock.
    /// </summary>
    private readonly Harness _h = new();

    /// <summary>
    /// Builds an A record with no id and no priority, with a default TTL of 3600. Records listed
    /// back compare equal to these only if the plug-in returns a null id and the TTL that was sent.
    /// </summary>
    private static RegistrarDnsRecord A(string host, string value, int ttl = 3600) => new(null, RegistrarDnsRecordType.A, host, value, ttl, null);

    /// <summary>
    /// Every rule targets example.com of account one under order-1.
    /// </summary>
    private static RegistrarEmailForwardingRuleContext Rule(string source, string destination) =>
        new(One, new RegistrarDomain("example.com", "order-1"), new RegistrarEmailForwardingRule(source, destination));

    [Fact]
    public async Task CheckAvailability_tells_free_premium_and_taken_names()
    {
        // The name is passed in mixed case to show that the availability check normalizes it
        // before asking.
        var free = await _h.Plugin.CheckAvailabilityAsync(new RegistrarAvailabilityContext(One, "Example.COM"), default);
        // The test expects this name to come back available with a premium price in USD.
        var premium = await _h.Plugin.CheckAvailabilityAsync(new RegistrarAvailabilityContext(One, "gold.com"), default);
        await _h.RegisterAsync("example.com");
        // Asked from account two after account one has registered the name, so the name is held by
        // another account.
        var taken = await _h.Plugin.CheckAvailabilityAsync(new RegistrarAvailabilityContext(Two, "example.com"), default);

        Assert.True(free.Value!.Available);
        Assert.Null(free.Value.Reason);
        Assert.Equal(new RegistrarPremiumPrice("USD", 2500.00m), premium.Value!.PremiumPrice);
        Assert.Equal(RegistrarAvailabilityReason.Taken, taken.Value!.Reason);
    }

    [Fact]
    public async Task GetTldPricing_lists_active_zones_with_setup_added_to_registration()
    {
        var prices = (await _h.Plugin.GetTldPricingAsync(new RegistrarPricingContext(One), default)).Value!;

        // Only these three zones are expected, in this order.
        Assert.Equal(["com", "net", "co.uk"], prices.Select(price => price.Tld));
        var uk = prices.Single(price => price.Tld == "co.uk");
        // Per the test name, the setup fee is added only to registration. That is why the co.uk
        // registration price is 8.00 while transfer and renewal are 6.00.
        Assert.Equal((8.00m, 6.00m, 6.00m, "GBP"), (uk.Registration[1], uk.Transfer[1], uk.Renewal[1], uk.Currency));
    }

    [Fact]
    public async Task Register_creates_the_domain_for_its_period_and_a_repeat_is_already_done()
    {
        var order = await _h.RegisterAsync("example.com");
        // The same account registering the same name again gets AlreadyDone. RuleTests shows that
        // DuplicateOrder is given only when another account asks.
        var again = await _h.Plugin.RegisterAsync(Registration("example.com"), default);

        // The clock does not move during the test, so the expiry is exactly one year after the
        // harness time.
        Assert.Equal(new RegistrarOrder("example.com", _h.Clock.GetUtcNow().AddYears(1), false), order);
        Assert.Equal(ResultStatus.AlreadyDone, again.Status);
    }

    [Fact]
    public async Task Transfer_with_the_released_code_is_pending_in_the_second_account()
    {
        string code = await _h.ReleaseAsync("example.com");

        // The code is padded with spaces, so the plug-in must trim it. The unpadded repeat must
        // then match the transfer already pending.
        var transfer = await _h.Plugin.TransferAsync(Transfer("example.com", " " + code + " "), default);
        var repeat = await _h.Plugin.TransferAsync(Transfer("example.com", code), default);

        // A transfer request is pending and carries no expiry yet.
        Assert.Equal((ResultStatus.Done, new RegistrarOrder("example.com", null, true)), (transfer.Status, transfer.Value));
        Assert.Equal(ResultStatus.AlreadyDone, repeat.Status);
    }

    [Fact]
    public async Task Renew_extends_from_the_registry_expiry_once()
    {
        var order = await _h.RegisterAsync("example.com");

        // Both calls pass the same current expiry. The retry must be recognized as already
        // applied, so the expiry becomes expiry plus 2 years and not plus 4.
        var renewed = await _h.Plugin.RenewAsync(new RegistrarRenewContext(One, new("example.com", "order-1"), 2, order.ExpiresAt), default);
        var retried = await _h.Plugin.RenewAsync(new RegistrarRenewContext(One, new("example.com", "order-1"), 2, order.ExpiresAt), default);

        Assert.Equal((ResultStatus.Done, order.ExpiresAt!.Value.AddYears(2)), (renewed.Status, renewed.Value!.ExpiresAt));
        Assert.Equal((ResultStatus.AlreadyDone, renewed.Value.ExpiresAt), (retried.Status, retried.Value!.ExpiresAt));
    }

    [Fact]
    public async Task CheckDomainActive_reports_registered_pending_and_unknown_domains()
    {
        // After the transfer request, account one still holds the domain as active and account two
        // sees it as pending.
        string code = await _h.ReleaseAsync("example.com");
        await _h.Plugin.TransferAsync(Transfer("example.com", code), default);

        Assert.False((await _h.Plugin.CheckDomainActiveAsync(DomainContext("example.com"), default)).Value!.Pending);
        Assert.True((await _h.Plugin.CheckDomainActiveAsync(DomainContext("example.com", Two), default)).Value!.Pending);
        // A name that neither account holds gives NotFound, not a refusal.
        Assert.Equal(ResultStatus.NotFound, (await _h.Plugin.CheckDomainActiveAsync(DomainContext("other.com"), default)).Status);
    }

    [Fact]
    public async Task CancelTransfer_cancels_then_remembers_the_order_it_cancelled()
    {
        string code = await _h.ReleaseAsync("example.com");
        await _h.Plugin.TransferAsync(Transfer("example.com", code), default);

        // The cancel uses order reference order-9, not the harness default. The plug-in remembers
        // the cancel under this reference, so only a call with the same reference counts as a
        // repeat.
        var cancelled = await _h.Plugin.CancelTransferAsync(DomainContext("example.com", Two, "order-9"), default);
        var repeated = await _h.Plugin.CancelTransferAsync(DomainContext("example.com", Two, "order-9"), default);
        // A different reference finds nothing remembered and no pending transfer left, so it is
        // NotFound.
        var otherOrder = await _h.Plugin.CancelTransferAsync(DomainContext("example.com", Two, "order-10"), default);

        Assert.Equal([ResultStatus.Done, ResultStatus.AlreadyDone, ResultStatus.NotFound], [cancelled.Status, repeated.Status, otherOrder.Status]);
        // Once cancelled, the transfer no longer shows as pending for account two.
        Assert.Equal(ResultStatus.NotFound, (await _h.Plugin.CheckDomainActiveAsync(DomainContext("example.com", Two), default)).Status);
    }

    /// <summary>Hands each call on to the replacement, and answers a cancel that took effect there with a refusal.</summary>
    private sealed class CancelAnsweredRefused(IPanelTransport registry) : HttpMessageHandler, IPanelTransport
    {
        /// <summary>
        /// With disposeHandler set to false, this handler survives when the plug-in disposes each
        /// client it creates.
        /// </summary>
        public HttpClient CreateClient() => new(this, disposeHandler: false);

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken ct)
        {
            // A fresh message is built because HttpClient will not send the same request message
            // twice.
            var response = await registry.CreateClient().SendAsync(new HttpRequestMessage(request.Method, request.RequestUri) { Content = request.Content }, ct);
            // By this point the registry has already applied the cancel. Only the answer is
            // replaced, with a refusal code, so the plug-in sees a failure for an action that took
            // effect.
            if ((await request.Content!.ReadAsStringAsync(ct)).Contains("action=CANCEL"))
                response.Content = new StringContent("code = 552\n");
            return response;
        }
    }

    [Fact]
    public async Task CancelTransfer_that_took_effect_but_was_answered_refused_is_already_done_on_retry()
    {
        // The wrapper sits between the plug-in and the replacement, so registry state still
        // changes normally.
        var h = new Harness(wrap: registry => new CancelAnsweredRefused(registry));
        string code = await h.ReleaseAsync("example.com");
        await h.Plugin.TransferAsync(Transfer("example.com", code), default);

        // The first cancel comes back Refused although it took effect. On retry the plug-in must
        // find the cancel it made and answer AlreadyDone rather than NotFound.
        var refused = await h.Plugin.CancelTransferAsync(DomainContext("example.com", Two, "order-9"), default);
        var retried = await h.Plugin.CancelTransferAsync(DomainContext("example.com", Two, "order-9"), default);

        Assert.Equal([ResultStatus.Refused, ResultStatus.AlreadyDone], [refused.Status, retried.Status]);
    }

    [Fact]
    public async Task InitiateOutgoingTransfer_lifts_the_lock_once()
    {
        await _h.RegisterAsync("example.com");

        // A new registration is locked, so the first release lifts the lock and the second finds
        // nothing left to do.
        var first = await _h.Plugin.InitiateOutgoingTransferAsync(DomainContext("example.com"), default);
        var second = await _h.Plugin.InitiateOutgoingTransferAsync(DomainContext("example.com"), default);

        Assert.Equal([ResultStatus.Done, ResultStatus.AlreadyDone], [first.Status, second.Status]);
    }

    [Fact]
    public async Task GetEppCode_sets_a_code_once_and_reads_it_back()
    {
        await _h.RegisterAsync("example.com");

        // The first call sets a code. The second must read the same code back rather than create a
        // new one.
        var first = await _h.Plugin.GetEppCodeAsync(DomainContext("example.com"), default);
        var second = await _h.Plugin.GetEppCodeAsync(DomainContext("example.com"), default);

        Assert.NotEmpty(first.Value!.Code);
        Assert.Equal(first.Value, second.Value);
        // Account two does not hold the domain, so its request is NotFound.
        Assert.Equal(ResultStatus.NotFound, (await _h.Plugin.GetEppCodeAsync(DomainContext("example.com", Two), default)).Status);
    }

    [Fact]
    public async Task SetNameservers_replaces_the_set_and_a_reordered_repeat_is_already_done()
    {
        await _h.RegisterAsync("example.com");
        RegistrarNameserversContext Set(params string[] hosts) => new(One, new("example.com", "order-1"), hosts);

        // Upper case and a final dot are accepted here.
        var set = await _h.Plugin.SetNameserversAsync(Set("NS3.example.net.", "ns4.example.net"), default);
        // The same two hosts in another order, in lower case and without the final dot, must
        // compare as the same set.
        var repeat = await _h.Plugin.SetNameserversAsync(Set("ns4.example.net", "ns3.example.net"), default);
        // A single nameserver is refused with InvalidNameservers.
        var single = await _h.Plugin.SetNameserversAsync(Set("ns5.example.net"), default);

        Assert.Equal([ResultStatus.Done, ResultStatus.AlreadyDone], [set.Status, repeat.Status]);
        Assert.Equal(RegistrarRefusalReason.InvalidNameservers, single.Reason);
    }

    [Fact]
    public async Task SetAutoRenew_switches_the_renewal_mode()
    {
        await _h.RegisterAsync("example.com");
        RegistrarFlagContext Flag(bool on) => new(One, new("example.com", "order-1"), on);

        // A new registration starts with auto-renew off, so turning it off first is AlreadyDone.
        // Turning it on is Done, and turning it on again is AlreadyDone.
        var off = await _h.Plugin.SetAutoRenewAsync(Flag(false), default);
        var on = await _h.Plugin.SetAutoRenewAsync(Flag(true), default);
        var onAgain = await _h.Plugin.SetAutoRenewAsync(Flag(true), default);

        Assert.Equal([ResultStatus.AlreadyDone, ResultStatus.Done, ResultStatus.AlreadyDone], [off.Status, on.Status, onAgain.Status]);
    }

    [Fact]
    public async Task SetWhoisPrivacy_is_not_supported()
    {
        // Answered NotSupported even though the domain was never registered.
        var result = await _h.Plugin.SetWhoisPrivacyAsync(new RegistrarFlagContext(One, new("example.com", "order-1"), true), default);

        Assert.Equal(ResultStatus.NotSupported, result.Status);
    }

    [Fact]
    public async Task SetRegistrarLock_follows_the_transfer_lock()
    {
        await _h.RegisterAsync("example.com");
        RegistrarFlagContext Flag(bool on) => new(One, new("example.com", "order-1"), on);

        // A new registration is already locked, so locking it is AlreadyDone.
        var locked = await _h.Plugin.SetRegistrarLockAsync(Flag(true), default);
        var unlocked = await _h.Plugin.SetRegistrarLockAsync(Flag(false), default);
        // After unlocking through SetRegistrarLockAsync, the outgoing transfer finds nothing to
        // lift. This shows that both jobs drive the same lock.
        var release = await _h.Plugin.InitiateOutgoingTransferAsync(DomainContext("example.com"), default);

        Assert.Equal([ResultStatus.AlreadyDone, ResultStatus.Done, ResultStatus.AlreadyDone], [locked.Status, unlocked.Status, release.Status]);
    }

    [Fact]
    public async Task GetContact_reads_the_registrant()
    {
        await _h.RegisterAsync("example.com");

        // The contact read back must equal the registered one field for field, including the empty
        // State and the null optional fields.
        var contact = await _h.Plugin.GetContactAsync(DomainContext("example.com"), default);

        Assert.Equal(Ada, contact.Value);
    }

    [Fact]
    public async Task SetContact_replaces_the_registrant_and_a_repeat_is_already_done()
    {
        await _h.RegisterAsync("example.com");
        // Changes fields that were null or empty as well as filled ones, so the read-back shows
        // that every field is written.
        var grace = Ada with { FirstName = "Grace", LastName = "Hopper", Address2 = "Floor 2", State = "VA", Organization = "Navy" };
        var context = new RegistrarContactContext(One, new("example.com", "order-1"), grace);

        // The repeat sends an identical contact, so the plug-in must find no difference and answer
        // AlreadyDone.
        var set = await _h.Plugin.SetContactAsync(context, default);
        var repeat = await _h.Plugin.SetContactAsync(context, default);

        Assert.Equal([ResultStatus.Done, ResultStatus.AlreadyDone], [set.Status, repeat.Status]);
        Assert.Equal(grace, (await _h.Plugin.GetContactAsync(DomainContext("example.com"), default)).Value);
    }

    [Fact]
    public async Task GetDnsRecords_lists_the_zone_and_an_unserved_zone_as_empty()
    {
        await _h.RegisterAsync("example.com");
        // Read before any record exists. A zone the registry does not serve yet lists as empty
        // rather than failing.
        var empty = await _h.Plugin.GetDnsRecordsAsync(DomainContext("example.com"), default);
        await _h.Plugin.AddDnsRecordAsync(new RegistrarDnsRecordContext(One, new("example.com", "order-1"), A("www", "192.0.2.1")), default);

        var records = await _h.Plugin.GetDnsRecordsAsync(DomainContext("example.com"), default);

        Assert.Empty(empty.Value!);
        // The listed record has a null id and the TTL that was sent, so it equals the record built
        // by A.
        Assert.Equal([A("www", "192.0.2.1")], records.Value!);
    }

    [Fact]
    public async Task AddDnsRecord_adds_once_and_refuses_an_unformattable_record()
    {
        await _h.RegisterAsync("example.com");
        RegistrarDnsRecordContext Add(RegistrarDnsRecord record) => new(One, new("example.com", "order-1"), record);
        var mx = new RegistrarDnsRecord(null, RegistrarDnsRecordType.MX, "@", "mx.example.net.", 600, 10);

        var first = await _h.Plugin.AddDnsRecordAsync(Add(A("www", "192.0.2.1")), default);
        var second = await _h.Plugin.AddDnsRecordAsync(Add(mx), default);
        // This differs from the MX already added only in value case, final dot and TTL. None of
        // these makes it a new record, so it is AlreadyDone.
        var repeat = await _h.Plugin.AddDnsRecordAsync(Add(mx with { Value = "MX.example.net", Ttl = 60 }), default);
        // An MX without a priority cannot be written as a zone line, so it is refused with
        // InvalidRecord.
        var invalid = await _h.Plugin.AddDnsRecordAsync(Add(mx with { Priority = null }), default);

        Assert.Equal([ResultStatus.Done, ResultStatus.Done, ResultStatus.AlreadyDone], [first.Status, second.Status, repeat.Status]);
        Assert.Equal(RegistrarRefusalReason.InvalidRecord, invalid.Reason);
        // Only the A record and the first MX exist, because the repeat added nothing.
        Assert.Equal(2, (await _h.Plugin.GetDnsRecordsAsync(DomainContext("example.com"), default)).Value!.Count);
    }

    [Fact]
    public async Task UpdateDnsRecord_replaces_the_line_and_tells_repeats_from_missing_records()
    {
        await _h.RegisterAsync("example.com");
        await _h.Plugin.AddDnsRecordAsync(new RegistrarDnsRecordContext(One, new("example.com", "order-1"), A("www", "192.0.2.1")), default);
        RegistrarDnsRecordUpdateContext Update(RegistrarDnsRecord current, RegistrarDnsRecord updated) => new(One, new("example.com", "order-1"), current, updated);

        // The current record names the line to replace, and the updated record gives the new host,
        // value and TTL.
        var updated = await _h.Plugin.UpdateDnsRecordAsync(Update(A("www", "192.0.2.1"), A("www", "192.0.2.2", 600)), default);
        // The repeat still names the old value, which is now gone. It must answer AlreadyDone
        // because the updated record is already there.
        var repeat = await _h.Plugin.UpdateDnsRecordAsync(Update(A("www", "192.0.2.1"), A("www", "192.0.2.2", 600)), default);
        // A current record that never existed, with no updated record present either, is NotFound.
        var missing = await _h.Plugin.UpdateDnsRecordAsync(Update(A("ftp", "192.0.2.1"), A("ftp", "192.0.2.2")), default);

        Assert.Equal([ResultStatus.Done, ResultStatus.AlreadyDone, ResultStatus.NotFound], [updated.Status, repeat.Status, missing.Status]);
        Assert.Equal([A("www", "192.0.2.2", 600)], (await _h.Plugin.GetDnsRecordsAsync(DomainContext("example.com"), default)).Value!);
    }

    [Fact]
    public async Task DeleteDnsRecord_removes_the_record_and_a_repeat_is_already_done()
    {
        await _h.RegisterAsync("example.com");
        // The removal names the host in upper case with TTL 0, so matching ignores host case and
        // TTL.
        var context = new RegistrarDnsRecordRemovalContext(One, new("example.com", "order-1"), A("WWW", "192.0.2.1", 0));
        await _h.Plugin.AddDnsRecordAsync(new RegistrarDnsRecordContext(One, new("example.com", "order-1"), A("www", "192.0.2.1")), default);

        var deleted = await _h.Plugin.DeleteDnsRecordAsync(context, default);
        var repeat = await _h.Plugin.DeleteDnsRecordAsync(context, default);

        Assert.Equal([ResultStatus.Done, ResultStatus.AlreadyDone], [deleted.Status, repeat.Status]);
        Assert.Empty((await _h.Plugin.GetDnsRecordsAsync(DomainContext("example.com"), default)).Value!);
    }

    [Fact]
    public async Task SetDnsManagement_attaches_and_removes_the_zone()
    {
        await _h.RegisterAsync("example.com");
        RegistrarFlagContext Flag(bool on) => new(One, new("example.com", "order-1"), on);

        // Turning DNS management on attaches a zone and turning it off removes it. Each direction
        // repeated is AlreadyDone.
        var on = await _h.Plugin.SetDnsManagementAsync(Flag(true), default);
        var onAgain = await _h.Plugin.SetDnsManagementAsync(Flag(true), default);
        var off = await _h.Plugin.SetDnsManagementAsync(Flag(false), default);
        var offAgain = await _h.Plugin.SetDnsManagementAsync(Flag(false), default);

        Assert.Equal([ResultStatus.Done, ResultStatus.AlreadyDone, ResultStatus.Done, ResultStatus.AlreadyDone],
            [on.Status, onAgain.Status, off.Status, offAgain.Status]);
    }

    [Fact]
    public async Task TestConnection_counts_domains_and_tells_a_wrong_login_from_an_unusable_one()
    {
        await _h.RegisterAsync("example.com");

        // The count of 1 is the one domain registered above.
        var connected = await _h.Plugin.TestConnectionAsync(new RegistrarTestConnectionContext(One), default);
        // A wrong key is answered as Forbidden.
        var wrong = await _h.Plugin.TestConnectionAsync(new RegistrarTestConnectionContext(One with { ApiKey = "nope" }), default);
        // A login containing a space is reported as BadRequest, in line with RuleTests, where the
        // connection rejects spaced credentials.
        var unusable = await _h.Plugin.TestConnectionAsync(new RegistrarTestConnectionContext(One with { AccountName = "a b" }), default);

        Assert.Equal((PanelConnectionOutcome.Connected, 1), (connected.Outcome, connected.DomainCount));
        Assert.Equal(PanelConnectionOutcome.Forbidden, wrong.Outcome);
        Assert.Equal(PanelConnectionOutcome.BadRequest, unusable.Outcome);
    }

    [Fact]
    public async Task GetStatus_tests_the_configured_login()
    {
        // GetStatusAsync takes its login from the configuration keys api_login, api_password and
        // test_mode, not from a connection record.
        var healthy = await new Harness(new() { ["api_login"] = "reseller-two", ["api_password"] = "secret-two", ["test_mode"] = "True" })
            .Plugin.GetStatusAsync(default);
        // The password is account one's, so account two's login is refused and the message names
        // Forbidden.
        var refused = await new Harness(new() { ["api_login"] = "reseller-two", ["api_password"] = "secret-one" }).Plugin.GetStatusAsync(default);

        // Account two holds no domains in a fresh harness, hence the zero count. The test-mode
        // setting adds its marker to the message.
        Assert.True(healthy.Healthy);
        Assert.Contains("OT&E", healthy.Message);
        Assert.Contains("0 domains", healthy.Message);
        Assert.False(refused.Healthy);
        Assert.Contains("Forbidden", refused.Message);
    }

    [Fact]
    public async Task SetEmailForwarding_is_not_supported()
    {
        var result = await _h.Plugin.SetEmailForwardingAsync(new RegistrarFlagContext(One, new("example.com", "order-1"), true), default);

        Assert.Equal(ResultStatus.NotSupported, result.Status);
    }

    [Fact]
    public async Task AddEmailForwardingRule_adds_once_and_refuses_another_destination_or_source()
    {
        await _h.RegisterAsync("example.com");

        // A bare local part is completed on the domain and compared without case.
        var added = await _h.Plugin.AddEmailForwardingRuleAsync(Rule("Info", "ada@example.org"), default);
        // The same source written in full and a destination in another case count as the rule
        // already added.
        var repeat = await _h.Plugin.AddEmailForwardingRuleAsync(Rule("info@example.com", "ADA@example.org"), default);
        // The same source with another destination, a blank source and a source on another domain
        // are all refused as InvalidValue, not replaced.
        var other = await _h.Plugin.AddEmailForwardingRuleAsync(Rule("info", "bob@example.org"), default);
        var blank = await _h.Plugin.AddEmailForwardingRuleAsync(Rule(" ", "bob@example.org"), default);
        var foreign = await _h.Plugin.AddEmailForwardingRuleAsync(Rule("info@example.net", "bob@example.org"), default);

        Assert.Equal([ResultStatus.Done, ResultStatus.AlreadyDone], [added.Status, repeat.Status]);
        Assert.All([other, blank, foreign], result => Assert.Equal(RegistrarRefusalReason.InvalidValue, result.Reason));
    }

    [Fact]
    public async Task UpdateEmailForwardingRule_redirects_an_existing_rule_only()
    {
        await _h.RegisterAsync("example.com");
        await _h.Plugin.AddEmailForwardingRuleAsync(Rule("info", "ada@example.org"), default);

        // Update only redirects a rule that exists. Repeating it is AlreadyDone, and a source with
        // no rule is NotFound.
        var updated = await _h.Plugin.UpdateEmailForwardingRuleAsync(Rule("info", "bob@example.org"), default);
        var repeat = await _h.Plugin.UpdateEmailForwardingRuleAsync(Rule("info", "bob@example.org"), default);
        var missing = await _h.Plugin.UpdateEmailForwardingRuleAsync(Rule("sales", "bob@example.org"), default);

        Assert.Equal([ResultStatus.Done, ResultStatus.AlreadyDone, ResultStatus.NotFound], [updated.Status, repeat.Status, missing.Status]);
    }

    [Fact]
    public async Task DeleteEmailForwardingRule_removes_the_rule_and_a_repeat_is_already_done()
    {
        await _h.RegisterAsync("example.com");
        await _h.Plugin.AddEmailForwardingRuleAsync(Rule("info", "ada@example.org"), default);
        var context = new RegistrarEmailForwardingRemovalContext(One, new("example.com", "order-1"), "info");

        var deleted = await _h.Plugin.DeleteEmailForwardingRuleAsync(context, default);
        var repeat = await _h.Plugin.DeleteEmailForwardingRuleAsync(context, default);

        Assert.Equal([ResultStatus.Done, ResultStatus.AlreadyDone], [deleted.Status, repeat.Status]);
        // Adding the same source with another destination now succeeds. This proves the rule is
        // gone, since an existing rule with another destination is refused.
        Assert.Equal(ResultStatus.Done, (await _h.Plugin.AddEmailForwardingRuleAsync(Rule("info", "bob@example.org"), default)).Status);
    }
}
