/*
 * Builds the panel's status report from a connection test. Any outcome but Connected gives a
 * report flagged false that names the outcome. A connected test adds the account's domain count
 * when the test returned one.
 */
using Hostpanel.Sdk.Plugins.Enums;
using Hostpanel.Sdk.Plugins.Lifecycle;
using Hostpanel.Sdk.Plugins.Provisioning;

namespace Renrelia.Hostpanel.Plugins.CentralNic.Application;

/// <summary>Turns a connection test into the plugin's status for the panel.</summary>
internal static class CentralNicStatusReports
{
    public static PluginStatusReport From(PanelConnectionTestResult result, bool testMode)
    {
        string service = testMode ? "CentralNic Reseller OT&E" : "CentralNic Reseller (live)";
        if (result.Outcome != PanelConnectionOutcome.Connected)
            return new PluginStatusReport(false, $"{service} could not be used: {result.Outcome}.");

        return new PluginStatusReport(true, result.DomainCount is { } count
            ? $"Connected to {service}; the account holds {count} domains."
            : $"Connected to {service}.");
    }
}
