// Stand-in for the hosting panel's SDK (Hostpanel.Sdk.Base): only the members the plug-in uses.
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

namespace Hostpanel.Sdk.Base;

/// <summary>The base the panel's registrar plug-ins derive from.</summary>
public abstract class RegistrarProviderBase(string pluginId, IConfiguration configuration, ILogger logger)
{
    /// <summary>The plug-in's own setting under <paramref name="key"/>, or null when it has none.</summary>
    protected string? GetConfig(string key) => configuration[key];
}
