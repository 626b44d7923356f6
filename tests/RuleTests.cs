/*
 * Tests the plug-in's building blocks one at a time. These are the input checks and refusal
 * reasons of the ordering jobs, domain name normalization, and the parsing, formatting and
 * matching of zone lines. They also cover the reply parser, mail address rules, connection
 * validation, how the HTTP layer reads status and reply codes, the store of cancelled transfers,
 * and the mapping of failures to panel results. The HTTP tests drive CentralNicHttp through a
 * transport that returns whatever the test supplies, so no registry takes part.
 */
using System.Net;
using Hostpanel.Sdk.Plugins.Enums;
using Hostpanel.Sdk.Plugins.Provisioning;
using Hostpanel.Sdk.Plugins.Registrar;
using Hostpanel.Sdk.Plugins.Results;
using Hostpanel.Sdk.Plugins.Store;
using Microsoft.Extensions.Time.Testing;
using Renrelia.Hostpanel.Plugins.CentralNic.Application;
using Renrelia.Hostpanel.Plugins.CentralNic.Domain;
using Renrelia.Hostpanel.Plugins.CentralNic.Domain.Enums;
using Renrelia.Hostpanel.Plugins.CentralNic.Infrastructure;
using static Renrelia.Hostpanel.Plugins.CentralNic.Tests.Harness;

namespace Renrelia.Hostpanel.Plugins.CentralNic.Tests;

/// <summary>The rules, branches and error paths the jobs rest on.</summary>
public sealed class RuleTests
{
    [Fact]
    public async Task Register_refuses_bad_input_before_the_registry_and_a_name_held_elsewhere_after_it()
    {
        var h = new Harness();
        async Task<RegistrarRefusalReason?> Reason(RegistrarRegisterContext context) => (await h.Plugin.RegisterAsync(context, default)).Reason;
        await h.RegisterAsync("example.com");

        // Each line breaks one rule on a fresh name, so the reason shows which check fired. An
        // empty key here is reported as NotConfigured.
        Assert.Equal(RegistrarRefusalReason.NotConfigured, await Reason(Registration("other.com") with { Connection = One with { ApiKey = "" } }));
        Assert.Equal(RegistrarRefusalReason.InvalidDomain, await Reason(Registration("com")));
        // Periods must lie between 1 and 10 years; 0 and 11 are both Misconfigured.
        Assert.Equal(RegistrarRefusalReason.Misconfigured, await Reason(Registration("other.com", years: 0)));
        Assert.Equal(RegistrarRefusalReason.Misconfigured, await Reason(Registration("other.com", years: 11)));
        // The same host in another case and with a final dot counts as a duplicate nameserver.
        Assert.Equal(RegistrarRefusalReason.InvalidNameservers, await Reason(Registration("other.com", 1, "ns1.example.net", "NS1.example.net.")));
        // Fourteen nameservers are too many.
        Assert.Equal(RegistrarRefusalReason.InvalidNameservers,
            await Reason(Registration("other.com", 1, [.. Enumerable.Range(1, 14).Select(n => $"ns{n}.example.net")])));
        // A city of only whitespace fails the contact check.
        Assert.Equal(RegistrarRefusalReason.InvalidContact, await Reason(Registration("other.com") with { Contact = Ada with { City = " " } }));
        // A name that account one already holds is refused for account two as DuplicateOrder,
        // which per the test name happens only after the registry answers.
        Assert.Equal(RegistrarRefusalReason.DuplicateOrder, await Reason(Registration("example.com") with { Connection = Two }));
    }

    [Fact]
    public async Task Transfer_refusals_name_the_code_the_lock_or_the_domain()
    {
        var h = new Harness();
        async Task<RegistrarRefusalReason?> Reason(RegistrarTransferContext context) => (await h.Plugin.TransferAsync(context, default)).Reason;
        await h.RegisterAsync("locked.com");
        // The code is read without releasing the domain, so the domain stays locked and a transfer
        // with this code is rejected.
        string lockedCode = (await h.Plugin.GetEppCodeAsync(DomainContext("locked.com"), default)).Value!.Code;
        string code = await h.ReleaseAsync("example.com");

        // A blank code, a code containing a tab and a code that differs from the released one are
        // all InvalidEppCode.
        Assert.Equal(RegistrarRefusalReason.InvalidEppCode, await Reason(Transfer("example.com", " ")));
        Assert.Equal(RegistrarRefusalReason.InvalidEppCode, await Reason(Transfer("example.com", "a\tb")));
        Assert.Equal(RegistrarRefusalReason.InvalidEppCode, await Reason(Transfer("example.com", code + "x")));
        Assert.Equal(RegistrarRefusalReason.Misconfigured, await Reason(Transfer("example.com", code) with { Years = 11 }));
        // A locked domain, an unregistered name and a name with a hyphen at the start and end of
        // its label all end as TransferRejected, not InvalidDomain.
        Assert.Equal(RegistrarRefusalReason.TransferRejected, await Reason(Transfer("locked.com", lockedCode)));
        Assert.Equal(RegistrarRefusalReason.TransferRejected, await Reason(Transfer("free.com", code)));
        Assert.Equal(RegistrarRefusalReason.TransferRejected, await Reason(Transfer("-bad-.com", code)));
    }

    [Fact]
    public async Task Renew_refuses_a_period_outside_one_to_ten_years_and_an_unknown_domain_is_not_found()
    {
        var h = new Harness();
        await h.RegisterAsync("example.com");

        // Zero years is refused as Misconfigured. Account two holds no such domain, so its renewal
        // is NotFound.
        var zero = await h.Plugin.RenewAsync(new RegistrarRenewContext(One, new("example.com", "order-1"), 0, null), default);
        var unknown = await h.Plugin.RenewAsync(new RegistrarRenewContext(Two, new("example.com", "order-1"), 1, null), default);

        Assert.Equal(RegistrarRefusalReason.Misconfigured, zero.Reason);
        Assert.Equal(ResultStatus.NotFound, unknown.Status);
    }

    /// <summary>
    /// Normalize trims, lowercases and drops trailing dots, and turns a non-ASCII label into its
    /// IDNA ASCII form. It returns null for a bare zone, an empty label, a leading hyphen, an
    /// underscore or an empty name.
    /// </summary>
    [Theory]
    [InlineData(" Example.COM.. ", "example.com")]
    [InlineData("bücher.de", "xn--bcher-kva.de")]
    [InlineData("com", null)]
    [InlineData("a..com", null)]
    [InlineData("-a.com", null)]
    [InlineData("a_b.com", null)]
    [InlineData("", null)]
    public void DomainName_normalizes_to_lower_case_ascii_or_refuses(string name, string? expected) =>
        Assert.Equal(expected, CentralNicDomainName.Normalize(name));

    [Fact]
    public void DomainName_refuses_a_label_past_63_characters_and_zone_is_after_the_first_dot()
    {
        // A label of 63 characters passes and one of 64 is refused.
        Assert.NotNull(CentralNicDomainName.Normalize(new string('a', 63) + ".com"));
        Assert.Null(CentralNicDomainName.Normalize(new string('a', 64) + ".com"));
        // The zone is everything after the first dot, so a two-part zone such as co.uk stays
        // whole.
        Assert.Equal("co.uk", CentralNicDomainName.ZoneOf("example.co.uk"));
    }

    [Fact]
    public void DnsRecords_parse_zone_lines_into_records()
    {
        // Parse takes the domain so that names under it can be made relative.
        RegistrarDnsRecord? Parse(string line) => CentralNicDnsRecords.Parse(line, "example.com")?.Record;

        // A line with no TTL and no class is accepted, and its TTL reads as 0.
        Assert.Equal(new RegistrarDnsRecord(null, RegistrarDnsRecordType.A, "www", "192.0.2.1", 0, null), Parse("www A 192.0.2.1"));
        // The domain's own name becomes @, and the MX preference moves into Priority.
        Assert.Equal(new RegistrarDnsRecord(null, RegistrarDnsRecordType.MX, "@", "mx.example.net.", 300, 10), Parse("example.com. 300 IN MX 10 mx.example.net."));
        Assert.Equal("mail", Parse("mail.example.com. 60 IN A 192.0.2.1")!.Host);
        // A name outside the domain is kept exactly as written, final dot included.
        Assert.Equal("other.org.", Parse("other.org. 60 IN A 192.0.2.1")!.Host);
        // The surrounding quotes of the text are removed, and escaped quotes inside it are
        // unescaped.
        Assert.Equal("v=spf1 -all \"x\"", Parse("@ 60 IN TXT \"v=spf1 -all \\\"x\\\"\"")!.Value);
        // For SRV, the first number is left out of the value.
        Assert.Equal("10 5060 sip.example.com.", Parse("_sip._tcp 60 IN SRV 5 10 5060 sip.example.com.")!.Value);
        // An unsupported type such as PTR, an MX without a number and a line without a value all
        // give null.
        Assert.Null(Parse("www 60 IN PTR host.example.com."));
        Assert.Null(Parse("www 60 IN MX mx.example.net."));
        Assert.Null(Parse("www A"));
    }

    [Fact]
    public void DnsRecords_format_only_well_formed_records()
    {
        // Format writes host, TTL, class IN and type, then the priority for types that carry one,
        // then the value.
        var mx = new RegistrarDnsRecord(null, RegistrarDnsRecordType.MX, "@", "mx.example.net.", 3600, 10);
        var txt = new RegistrarDnsRecord(null, RegistrarDnsRecordType.TXT, "@", "say \"hi\"", 60, null);

        // TXT text is quoted with its inner quotes escaped, and parsing the result gives back the
        // original text.
        Assert.Equal("@ 3600 IN MX 10 mx.example.net.", CentralNicDnsRecords.Format(mx));
        Assert.Equal("@ 60 IN TXT \"say \\\"hi\\\"\"", CentralNicDnsRecords.Format(txt));
        Assert.Equal(txt.Value, CentralNicDnsRecords.Parse(CentralNicDnsRecords.Format(txt)!, "example.com")!.Record.Value);
        // Format returns null for an MX without a priority, a TXT with one, a negative TTL, a host
        // with a space and a blank value.
        Assert.Null(CentralNicDnsRecords.Format(mx with { Priority = null }));
        Assert.Null(CentralNicDnsRecords.Format(txt with { Priority = 1 }));
        Assert.Null(CentralNicDnsRecords.Format(mx with { Ttl = -1 }));
        Assert.Null(CentralNicDnsRecords.Format(mx with { Host = "a b" }));
        Assert.Null(CentralNicDnsRecords.Format(mx with { Value = " " }));
    }

    [Fact]
    public void DnsRecords_compare_host_and_value_without_case_or_final_dot_and_text_exactly()
    {
        var a = new RegistrarDnsRecord(null, RegistrarDnsRecordType.CNAME, "WWW", "Host.Example.net.", 60, null);
        var txt = new RegistrarDnsRecord(null, RegistrarDnsRecordType.TXT, "@", "Hello", 60, null);

        // SameRecord ignores TTL, host case, value case and the final dot. SameRecordAndTtl also
        // compares the TTL, and both require the same type.
        Assert.True(CentralNicDnsRecords.SameRecord(a, a with { Host = "www", Value = "host.example.net", Ttl = 0 }));
        Assert.False(CentralNicDnsRecords.SameRecordAndTtl(a, a with { Ttl = 0 }));
        Assert.False(CentralNicDnsRecords.SameRecord(a, a with { Type = RegistrarDnsRecordType.NS }));
        // TXT values compare after surrounding quotes are removed, but case is kept.
        Assert.True(CentralNicDnsRecords.SameRecord(txt, txt with { Value = "\"Hello\"" }));
        Assert.False(CentralNicDnsRecords.SameRecord(txt, txt with { Value = "hello" }));
    }

    [Fact]
    public void ReplyParser_reads_the_code_and_indexed_properties()
    {
        // The reply mixes CRLF and LF endings, writes property names in two cases, leaves gaps
        // between indexes, uses one index far beyond the rest and repeats index 0 for ZONE.
        var reply = CentralNicReplyParser.Parse(
            "[RESPONSE]\r\ncode = 200\ndescription = ok\nproperty[street][5] = second\nproperty[STREET][0] = first \n" +
            "property[X][100001] = far\nproperty[ZONE][0] = com\nproperty[ZONE][0] = net\nEOF\n")!;

        Assert.Equal(200, reply.Code);
        // Names match without case and values come back in index order. All keeps the trailing
        // space, while At returns the value trimmed.
        Assert.Equal(["first ", "second"], reply.All("Street"));
        Assert.Equal("first", reply.At("STREET", 0));
        // For a repeated index, the later line wins.
        Assert.Equal("net", reply.First("ZONE"));
        // The value at the far index is dropped, so All gives nothing for X.
        Assert.Empty(reply.All("X"));
        // A reply without a code parses to null, as does one that follows code 200 with a second
        // code of -1.
        Assert.Null(CentralNicReplyParser.Parse("property[A][0] = 1\n"));
        Assert.Null(CentralNicReplyParser.Parse("code = 200\ncode = -1\n"));
    }

    [Fact]
    public void MailAddresses_complete_sources_on_the_domain_and_take_one_destination()
    {
        // SourceOf trims and lowercases, and completes a bare local part on the domain. It refuses
        // another domain, an empty local part and a space.
        Assert.Equal("info@example.com", CentralNicMailAddresses.SourceOf(" Info ", "example.com"));
        Assert.Equal("info@example.com", CentralNicMailAddresses.SourceOf("INFO@Example.com", "example.com"));
        Assert.Null(CentralNicMailAddresses.SourceOf("info@example.net", "example.com"));
        Assert.Null(CentralNicMailAddresses.SourceOf("@example.com", "example.com"));
        Assert.Null(CentralNicMailAddresses.SourceOf("in fo", "example.com"));
        // DestinationOf trims but keeps case. It refuses a list, a second @ and a single-label
        // host.
        Assert.Equal("Ada@Example.org", CentralNicMailAddresses.DestinationOf(" Ada@Example.org "));
        Assert.Null(CentralNicMailAddresses.DestinationOf("a@example.org,b@example.org"));
        Assert.Null(CentralNicMailAddresses.DestinationOf("a@b@example.org"));
        Assert.Null(CentralNicMailAddresses.DestinationOf("ada@localhost"));
    }

    /// <summary>
    /// The base address follows test mode alone. A given URL is accepted only if, after trimming
    /// and case folding, it equals that environment's base with https, default port and root path.
    /// Any other URL gives no connection.
    /// </summary>
    [Theory]
    [InlineData(false, null, "https://api.rrpproxy.net/")]
    [InlineData(true, null, "https://api-ote.rrpproxy.net/")]
    [InlineData(false, " HTTPS://API.rrpproxy.net/ ", "https://api.rrpproxy.net/")]
    [InlineData(true, "https://api.rrpproxy.net/", null)]
    [InlineData(false, "http://api.rrpproxy.net/", null)]
    [InlineData(false, "https://api.rrpproxy.net:8443/", null)]
    [InlineData(false, "https://api.rrpproxy.net/v2", null)]
    [InlineData(false, "https://example.net/", null)]
    public void Connection_is_pinned_to_the_environment_host(bool testMode, string? apiUrl, string? expected) =>
        Assert.Equal(expected, CentralNicConnection.TryCreate(new RegistrarConnection("login", "secret", null, apiUrl, testMode))?.BaseUri.ToString());

    [Fact]
    public void Connection_refuses_blank_spaced_or_control_credentials()
    {
        // Login and key are trimmed. They are refused when null, when they contain a space or a
        // control character, or at 257 characters.
        Assert.Equal("login", CentralNicConnection.TryCreate(new RegistrarConnection(" login ", " pw ", null, null, false))!.Login);
        Assert.Null(CentralNicConnection.TryCreate(new RegistrarConnection("log in", "pw", null, null, false)));
        Assert.Null(CentralNicConnection.TryCreate(new RegistrarConnection("login", "p\nw", null, null, false)));
        Assert.Null(CentralNicConnection.TryCreate(new RegistrarConnection("login", new string('p', 257), null, null, false)));
        Assert.Null(CentralNicConnection.TryCreate(new RegistrarConnection(null, "pw", null, null, false)));
    }

    /// <summary>A transport answering every request with the one response the test sets.</summary>
    private sealed class Answering(Func<HttpRequestMessage, HttpResponseMessage> answer) : HttpMessageHandler, IPanelTransport
    {
        /// <summary>
        /// With disposeHandler set to false, the handler outlives every client created from it.
        /// </summary>
        public HttpClient CreateClient() => new(this, disposeHandler: false);

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken ct)
        {
            var response = answer(request);
            // A response built by a test has no RequestMessage. Filling it with the sent request
            // lets the origin check pass, while a test can set another request to make that check
            // fail.
            response.RequestMessage ??= request;
            return Task.FromResult(response);
        }
    }

    /// <summary>
    /// Sends one StatusDomain call for account one, with a five-second deadline, on the system
    /// clock.
    /// </summary>
    private static Task<CentralNicReply> SendAsync(Func<HttpRequestMessage, HttpResponseMessage> answer) =>
        new CentralNicHttp(new Answering(answer), TimeSpan.FromSeconds(5), TimeProvider.System).SendAsync(
            CentralNicConnection.TryCreate(One)!, new CentralNicCall("StatusDomain", []), default);

    private static Task<CentralNicReply> SendAsync(string body) => SendAsync(_ => new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent(body) });

    [Fact]
    public async Task Http_passes_answers_and_documented_refusals()
    {
        // These two codes come back as replies rather than exceptions, so callers can interpret
        // them.
        Assert.Equal(211, (await SendAsync("code = 211\n")).Code);
        Assert.Equal(545, (await SendAsync("code = 545\n")).Code);
    }

    /// <summary>
    /// As the data shows, 421, 520 and 521 are temporary failures and 422 is an abuse lock. Each is
    /// thrown with its own code.
    /// </summary>
    [Theory]
    [InlineData(421, CentralNicUnavailableKind.TemporaryFailure)]
    [InlineData(422, CentralNicUnavailableKind.AbuseLock)]
    [InlineData(520, CentralNicUnavailableKind.TemporaryFailure)]
    [InlineData(521, CentralNicUnavailableKind.TemporaryFailure)]
    public async Task Http_reads_4xx_and_520_521_as_unavailable(int code, CentralNicUnavailableKind kind)
    {
        var thrown = await Assert.ThrowsAsync<CentralNicUnavailableException>(() => SendAsync($"code = {code}\n"));

        Assert.Equal((kind, code), (thrown.Kind, thrown.Code));
    }

    [Fact]
    public async Task Http_reads_server_trouble_and_no_route_as_unavailable()
    {
        // An HTTP 429 status is a server error carrying 429. A transport exception is Unreachable
        // and carries no code.
        var busy = await Assert.ThrowsAsync<CentralNicUnavailableException>(() => SendAsync(_ => new HttpResponseMessage(HttpStatusCode.TooManyRequests)));
        var down = await Assert.ThrowsAsync<CentralNicUnavailableException>(() => SendAsync(_ => throw new HttpRequestException("down")));

        Assert.Equal((CentralNicUnavailableKind.ServerError, 429), (busy.Kind, busy.Code));
        Assert.Equal((CentralNicUnavailableKind.Unreachable, (int?)null), (down.Kind, down.Code));
    }

    [Fact]
    public async Task Http_refuses_undocumented_codes_missing_codes_and_answers_from_elsewhere()
    {
        // An undocumented code, a reply with no code and an HTTP 202 status are all unexpected
        // replies.
        await Assert.ThrowsAsync<CentralNicUnexpectedReplyException>(() => SendAsync("code = 599\n"));
        await Assert.ThrowsAsync<CentralNicUnexpectedReplyException>(() => SendAsync("description = none\n"));
        await Assert.ThrowsAsync<CentralNicUnexpectedReplyException>(() => SendAsync(_ => new HttpResponseMessage(HttpStatusCode.Accepted)));
        // A reply whose request message points at another host is rejected even though it carries
        // code 200.
        await Assert.ThrowsAsync<CentralNicUnexpectedReplyException>(() => SendAsync(_ => new HttpResponseMessage(HttpStatusCode.OK)
        {
            RequestMessage = new HttpRequestMessage(HttpMethod.Post, "https://example.net/api/call"),
            Content = new StringContent("code = 200\n"),
        }));
    }

    [Fact]
    public async Task CancelledTransfers_are_remembered_until_the_retention_runs_out()
    {
        // Uses its own clock and store so that the retention limit can be crossed to the second.
        var clock = new FakeTimeProvider(new DateTimeOffset(2026, 12, 15, 0, 0, 0, TimeSpan.Zero));
        var store = new InMemoryPluginStore();
        var cancelled = new CentralNicCancelledTransfers(store, clock);
        var connection = CentralNicConnection.TryCreate(One)!;

        // Recorded with a mixed-case domain name.
        await cancelled.RecordAsync(connection, "Example.com", "order-1", default);
        clock.Advance(CentralNicCancelledTransfers.Retention - TimeSpan.FromSeconds(1));
        Assert.True(await cancelled.WasRecordedAsync(connection, "example.COM", "order-1", default));
        // Domain names match without case, but order references must match exactly.
        Assert.False(await cancelled.WasRecordedAsync(connection, "example.com", "Order-1", default));
        // At exactly the retention limit the entry no longer counts.
        clock.Advance(TimeSpan.FromSeconds(1));
        Assert.False(await cancelled.WasRecordedAsync(connection, "example.com", "order-1", default));
        // Once the entry has expired, its key is absent from the store.
        Assert.Null(await store.GetAsync(CentralNicCancelledTransfers.KeyOf(connection, "example.com", "order-1"), default));

        // An entry written by an instance whose clock runs a minute ahead is not seen by the first
        // instance.
        var ahead = new CentralNicCancelledTransfers(store, new FakeTimeProvider(clock.GetUtcNow().AddMinutes(1)));
        await ahead.RecordAsync(connection, "example.com", "order-2", default);
        Assert.False(await cancelled.WasRecordedAsync(connection, "example.com", "order-2", default));
    }

    [Fact]
    public void Outcomes_map_each_failure_to_the_panel_reason()
    {
        const RegistrarRefusalReason invalid = RegistrarRefusalReason.InvalidRecord;

        // Each failure maps to one panel reason. InvalidRequest takes whichever reason the caller
        // passes in.
        Assert.Equal(RegistrarRefusalReason.DuplicateOrder, CentralNicOutcomes.ReasonOf(CentralNicFailure.DomainUnavailable, invalid));
        Assert.Equal(RegistrarRefusalReason.InsufficientBalance, CentralNicOutcomes.ReasonOf(CentralNicFailure.InsufficientFunds, invalid));
        Assert.Equal(RegistrarRefusalReason.Unauthorized, CentralNicOutcomes.ReasonOf(CentralNicFailure.AuthenticationFailed, invalid));
        Assert.Equal(RegistrarRefusalReason.Unauthorized, CentralNicOutcomes.ReasonOf(CentralNicFailure.AccessDenied, invalid));
        Assert.Equal(invalid, CentralNicOutcomes.ReasonOf(CentralNicFailure.InvalidRequest, invalid));
        Assert.Equal(RegistrarRefusalReason.TransferAlreadyInitiated, CentralNicOutcomes.ReasonOf(CentralNicFailure.TransferPending, invalid));
        // These six failures all become RegistrarRejectedRequest.
        Assert.All([CentralNicFailure.NotFound, CentralNicFailure.AlreadyRenewed, CentralNicFailure.Duplicate, CentralNicFailure.NotDueForRenewal,
                    CentralNicFailure.StateConflict, CentralNicFailure.Other],
            failure => Assert.Equal(RegistrarRefusalReason.RegistrarRejectedRequest, CentralNicOutcomes.ReasonOf(failure, invalid)));
        // A value outside the enum throws rather than mapping to a default.
        Assert.Throws<ArgumentOutOfRangeException>(() => CentralNicOutcomes.ReasonOf((CentralNicFailure)0, invalid));
    }

    [Fact]
    public void Outcomes_answer_not_found_as_its_own_state_for_reads_and_actions()
    {
        // NotFound becomes a NotFound status for both value results and action results.
        Assert.Equal(ResultStatus.NotFound, CentralNicOutcomes.ValueFailure<RegistrarOrder>(CentralNicFailure.NotFound, RegistrarRefusalReason.Misconfigured).Status);
        Assert.Equal(ResultStatus.NotFound, CentralNicOutcomes.ActionFailure(CentralNicFailure.NotFound, RegistrarRefusalReason.Misconfigured).Status);
        // Refused always refuses, so NotFound becomes RegistrarRejectedRequest there, and a reply
        // that was not read (null) is likewise a rejected request.
        Assert.Equal(RegistrarRefusalReason.RegistrarRejectedRequest, CentralNicOutcomes.Refused<RegistrarOrder>(CentralNicFailure.NotFound, RegistrarRefusalReason.Misconfigured).Reason);
        Assert.Equal(RegistrarRefusalReason.RegistrarRejectedRequest, CentralNicOutcomes.NotRead(null).Reason);
    }
}
