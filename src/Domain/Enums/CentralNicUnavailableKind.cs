/*
 * Kinds of CentralNic unavailability, such as Timeout or AbuseLock. An unset 0 matches none.
 */
namespace Renrelia.Hostpanel.Plugins.CentralNic.Domain.Enums;

public enum CentralNicUnavailableKind
{
    TemporaryFailure = 1,
    AbuseLock = 2,
    ServerError = 3,
    Timeout = 4,
    Unreachable = 5
}
