/*
 * Connects the panel to the CentralNic registrar by implementing the registrar, DNS,
 * email-forwarding and status interfaces, and passing each call to one of five operations objects
 * built once in the constructor. All five share a single API client, so every request goes out
 * over the same panel transport with the same response deadline and clock. Whois privacy is
 * answered here with NotSupported and never reaches the registry. The status report reads its
 * credentials from configuration and runs the same connection test that TestConnectionAsync
 * exposes.
 */
using Hostpanel.Sdk.Base;
using Hostpanel.Sdk.Plugins.Enums;
using Hostpanel.Sdk.Plugins.Lifecycle;
using Hostpanel.Sdk.Plugins.Provisioning;
using Hostpanel.Sdk.Plugins.Registrar;
using Hostpanel.Sdk.Plugins.Results;
using Hostpanel.Sdk.Plugins.Store;
using Renrelia.Hostpanel.Plugins.CentralNic.Domain;
using Renrelia.Hostpanel.Plugins.CentralNic.Infrastructure;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

namespace Renrelia.Hostpanel.Plugins.CentralNic.Application;

/// <summary>Thin orchestrator; each operation delegates to a responsibility-shaped
/// operations class.</summary>
public sealed class CentralNicRegistrarPlugin : RegistrarProviderBase, IRegistrarOperationsPlugin, IRegistrarPlugin, IRegistrarDnsManagementPlugin, IRegistrarEmailForwardingPlugin, IPluginStatus
{
    /// <summary>
    /// Passed to the base constructor together with the configuration and logger.
    /// </summary>
    public const string PluginId = "centralnic-reseller";

    /// <summary>
    /// Assigned only in the constructor, so every call on one plugin instance goes through the same
    /// operations objects and the same API client.
    /// </summary>
    private readonly CentralNicOrderOperations _orders;
    private readonly CentralNicSettingsOperations _settings;
    private readonly CentralNicDnsOperations _dns;
    private readonly CentralNicMailForwardingOperations _forwarding;
    private readonly CentralNicAccountOperations _account;

    /// <summary>
    /// Uses CentralNicLimits.ResponseDeadline and the system clock; the internal overload below
    /// accepts any deadline and TimeProvider instead.
    /// </summary>
    public CentralNicRegistrarPlugin(IConfiguration configuration, ILogger<CentralNicRegistrarPlugin> logger, IPanelTransport transport, IPluginStore store)
        : this(configuration, logger, transport, store, CentralNicLimits.ResponseDeadline, TimeProvider.System) { }

    internal CentralNicRegistrarPlugin(IConfiguration configuration, ILogger<CentralNicRegistrarPlugin> logger, IPanelTransport transport, IPluginStore store, TimeSpan deadline, TimeProvider time)
        : base(PluginId, configuration, logger)
    {
        // The deadline and TimeProvider reach the HTTP layer only through this client, so they
        // apply to every operations class built below.
        var api = new CentralNicApiClient(new CentralNicHttp(transport, deadline, time), logger);
        // One domain loader and one contact-handle resolver, shared by every operations
        // class that needs them.
        var domains = new CentralNicDomainLoader(api);
        var handles = new CentralNicContactHandles(api);
        // Only the order operations get CentralNicCancelledTransfers, built on the plugin store
        // and the same TimeProvider as the HTTP layer.
        _orders = new CentralNicOrderOperations(api, domains, handles, new CentralNicCancelledTransfers(store, time));
        _settings = new CentralNicSettingsOperations(api, domains, handles);
        _dns = new CentralNicDnsOperations(api, domains);
        _forwarding = new CentralNicMailForwardingOperations(api, domains);
        // Receives the logger instead of the domain loader or handle resolver.
        _account = new CentralNicAccountOperations(api, logger);
    }

    // ---------------------------------------------------------------- orders ---

    public Task<ValueResult<RegistrarAvailability, RegistrarRefusalReason>> CheckAvailabilityAsync(RegistrarAvailabilityContext context, CancellationToken ct) => _orders.CheckAvailabilityAsync(context, ct);

    /// <summary>
    /// Order calls return the operations object's task unchanged, so any refusal mapping happens
    /// inside CentralNicOrderOperations.
    /// </summary>
    public Task<ValueResult<RegistrarOrder, RegistrarRefusalReason>> RegisterAsync(RegistrarRegisterContext context, CancellationToken ct) => _orders.RegisterAsync(context, ct);

    public Task<ValueResult<RegistrarOrder, RegistrarRefusalReason>> TransferAsync(RegistrarTransferContext context, CancellationToken ct) => _orders.TransferAsync(context, ct);

    public Task<ValueResult<RegistrarOrder, RegistrarRefusalReason>> RenewAsync(RegistrarRenewContext context, CancellationToken ct) => _orders.RenewAsync(context, ct);

    public Task<ValueResult<RegistrarOrder, RegistrarRefusalReason>> CheckDomainActiveAsync(RegistrarDomainContext context, CancellationToken ct) => _orders.CheckDomainActiveAsync(context, ct);

    public Task<OperationResult<RegistrarRefusalReason>> CancelTransferAsync(RegistrarDomainContext context, CancellationToken ct) => _orders.CancelTransferAsync(context, ct);

    // ---------------------------------------------------------------- settings ---

    public Task<OperationResult<RegistrarRefusalReason>> InitiateOutgoingTransferAsync(RegistrarDomainContext context, CancellationToken ct) => _settings.InitiateOutgoingTransferAsync(context, ct);

    /// <summary>
    /// EPP code retrieval is handled by the settings operations rather than the order operations.
    /// </summary>
    public Task<ValueResult<RegistrarEppCode, RegistrarRefusalReason>> GetEppCodeAsync(RegistrarDomainContext context, CancellationToken ct) => _settings.GetEppCodeAsync(context, ct);

    public Task<OperationResult<RegistrarRefusalReason>> SetNameserversAsync(RegistrarNameserversContext context, CancellationToken ct) => _settings.SetNameserversAsync(context, ct);

    public Task<OperationResult<RegistrarRefusalReason>> SetAutoRenewAsync(RegistrarFlagContext context, CancellationToken ct) => _settings.SetAutoRenewAsync(context, ct);

    /// <summary>Refuse as not supported.</summary>
    public Task<OperationResult<RegistrarRefusalReason>> SetWhoisPrivacyAsync(RegistrarFlagContext context, CancellationToken ct) => Task.FromResult(OperationResult<RegistrarRefusalReason>.NotSupported());

    /// <summary>
    /// Unlike whois privacy, the registrar lock does reach the registry through the settings
    /// operations.
    /// </summary>
    public Task<OperationResult<RegistrarRefusalReason>> SetRegistrarLockAsync(RegistrarFlagContext context, CancellationToken ct) => _settings.SetRegistrarLockAsync(context, ct);

    public Task<ValueResult<RegistrarContact, RegistrarRefusalReason>> GetContactAsync(RegistrarDomainContext context, CancellationToken ct) => _settings.GetContactAsync(context, ct);

    public Task<OperationResult<RegistrarRefusalReason>> SetContactAsync(RegistrarContactContext context, CancellationToken ct) => _settings.SetContactAsync(context, ct);

    // --------------------------------------------------------------------- DNS ---

    public Task<ValueResult<IReadOnlyList<RegistrarDnsRecord>, RegistrarRefusalReason>> GetDnsRecordsAsync(RegistrarDomainContext context, CancellationToken ct) => _dns.GetDnsRecordsAsync(context, ct);

    /// <summary>
    /// Each DNS record change goes to the same DNS operations object, which shares the domain
    /// loader with the settings and forwarding objects.
    /// </summary>
    public Task<OperationResult<RegistrarRefusalReason>> AddDnsRecordAsync(RegistrarDnsRecordContext context, CancellationToken ct) => _dns.AddDnsRecordAsync(context, ct);

    public Task<OperationResult<RegistrarRefusalReason>> UpdateDnsRecordAsync(RegistrarDnsRecordUpdateContext context, CancellationToken ct) => _dns.UpdateDnsRecordAsync(context, ct);

    public Task<OperationResult<RegistrarRefusalReason>> DeleteDnsRecordAsync(RegistrarDnsRecordRemovalContext context, CancellationToken ct) => _dns.DeleteDnsRecordAsync(context, ct);

    /// <summary>
    /// Although it sits among the DNS members, pricing is served by the order operations.
    /// </summary>
    public Task<ValueResult<IReadOnlyList<RegistrarTldPricing>, RegistrarRefusalReason>> GetTldPricingAsync(RegistrarPricingContext context, CancellationToken ct) => _orders.GetTldPricingAsync(context, ct);

    /// <summary>
    /// GetStatusAsync also ends here, so a status check and an explicit connection test take the
    /// same path.
    /// </summary>
    public Task<PanelConnectionTestResult> TestConnectionAsync(RegistrarTestConnectionContext context, CancellationToken ct) => _account.TestConnectionAsync(context, ct);

    /// <summary>
    /// The DNS management flag goes to the DNS operations, not to the settings operations.
    /// </summary>
    public Task<OperationResult<RegistrarRefusalReason>> SetDnsManagementAsync(RegistrarFlagContext context, CancellationToken ct) => _dns.SetDnsManagementAsync(context, ct);

    // ----------------------------------------------------------- email forwarding ---

    public Task<OperationResult<RegistrarRefusalReason>> SetEmailForwardingAsync(RegistrarFlagContext context, CancellationToken ct) => _forwarding.SetEmailForwardingAsync(context, ct);

    /// <summary>
    /// Rule changes go to the same forwarding object that switches email forwarding on and off.
    /// </summary>
    public Task<OperationResult<RegistrarRefusalReason>> AddEmailForwardingRuleAsync(RegistrarEmailForwardingRuleContext context, CancellationToken ct) => _forwarding.AddEmailForwardingRuleAsync(context, ct);

    public Task<OperationResult<RegistrarRefusalReason>> UpdateEmailForwardingRuleAsync(RegistrarEmailForwardingRuleContext context, CancellationToken ct) => _forwarding.UpdateEmailForwardingRuleAsync(context, ct);

    public Task<OperationResult<RegistrarRefusalReason>> DeleteEmailForwardingRuleAsync(RegistrarEmailForwardingRemovalContext context, CancellationToken ct) => _forwarding.DeleteEmailForwardingRuleAsync(context, ct);

    /// <summary>
    /// Takes no context, so the credentials come from this plugin's own configuration instead of a
    /// caller-supplied connection.
    /// </summary>
    public async Task<PluginStatusReport> GetStatusAsync(CancellationToken ct)
    {
        // Test mode is on only when the setting parses as a boolean true; a missing value or one
        // such as "yes" fails the parse and leaves it off, while "True" parses as true because
        // bool.TryParse ignores case.
        var testMode = bool.TryParse(GetConfig("test_mode"), out var t) && t;
        // The two remaining connection values are passed as null; the login and password come from
        // the api_login and api_password settings.
        var connection = new RegistrarConnection(GetConfig("api_login"), GetConfig("api_password"), null, null, testMode);
        // The same testMode value is used both for the connection and for the report, so the
        // report describes the mode that was actually tested.
        return CentralNicStatusReports.From(await TestConnectionAsync(new RegistrarTestConnectionContext(connection), ct), testMode);
    }
}
