/*
 * Turns the SDK's registrar connection into checked CentralNic credentials, an environment and a
 * base address, or into null when any part fails a check. TryCreate checks the login and password,
 * picks OTE or live from the test-mode flag and asks ResolveBase for the origin. The custom
 * PrintMembers keeps both credentials out of the record's generated ToString.
 */
namespace Renrelia.Hostpanel.Plugins.CentralNic.Domain;

using Renrelia.Hostpanel.Plugins.CentralNic.Domain.Enums;
using global::Hostpanel.Sdk.Plugins.Registrar;

internal sealed record CentralNicConnection(
    string Login,
    string Password,
    CentralNicEnvironment Environment,
    Uri BaseUri)
{
    /// <summary>Reads the registration data across the SDK boundary, declining a malformed login or password.</summary>
    public static CentralNicConnection? TryCreate(RegistrarConnection connection)
    {
        // Only the login is trimmed; the password is used exactly as given, so leading or trailing
        // spaces in it count.
        string? login = connection.AccountName?.Trim();
        string? password = connection.ApiKey;
        // Both must be 1 to MaxCredentialLength characters with no control characters, and the
        // login may hold no whitespace anywhere.
        if (login == null || password == null || !IsCredential(login) || !IsCredential(password) ||
            login.Any(char.IsWhiteSpace))
        {
            return null;
        }

        CentralNicEnvironment environment = connection.TestMode ? CentralNicEnvironment.Ote : CentralNicEnvironment.Live;
        return ResolveBase(connection.ApiUrl, environment) is { } baseUri
            ? new CentralNicConnection(login, password, environment, baseUri)
            : null;
    }

    private static bool IsCredential(string text) => text.Length is >= 1 and <= CentralNicLimits.MaxCredentialLength && !text.Any(char.IsControl);

    /// <summary>The pinned secure origin, or an optional explicit origin that names the official CentralNic host.</summary>
    private static Uri? ResolveBase(string? apiUrl, CentralNicEnvironment environment)
    {
        string host = CentralNicEndpoints.HostOf(environment);
        Uri fallback = new($"{Uri.UriSchemeHttps}{Uri.SchemeDelimiter}{host}/");
        if (string.IsNullOrWhiteSpace(apiUrl))
        {
            return fallback;
        }

        // An explicit URL passes only as plain HTTPS on the default port, with no user info, path,
        // query or fragment, and the environment's host in any letter case. Even then the pinned
        // fallback is returned, so the result is that origin or null.
        return Uri.TryCreate(apiUrl.Trim(), UriKind.Absolute, out Uri? candidate) &&
               candidate.Scheme == Uri.UriSchemeHttps && candidate.IsDefaultPort && candidate.UserInfo.Length == 0 &&
               candidate.AbsolutePath == "/" && candidate.Query.Length == 0 && candidate.Fragment.Length == 0 &&
               string.Equals(candidate.Host, host, StringComparison.OrdinalIgnoreCase)
            ? fallback
            : null;
    }

    /// <summary>Keeps credentials out of diagnostics and the generated ToString.</summary>
    private bool PrintMembers(System.Text.StringBuilder builder)
    {
        // Login and Password always print as *** whatever their values.
        builder.Append("Login = ").Append("***");
        builder.Append(", Password = ").Append("***");
        builder.Append(", Environment = ").Append(Environment);
        builder.Append(", BaseUri = ").Append(BaseUri);
        return true;
    }
}
