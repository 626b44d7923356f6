/*
 * Names the CentralNic environment a connection targets, Live or Ote. Numbering starts at 1, so an
 * unset 0 is neither.
 */
namespace Renrelia.Hostpanel.Plugins.CentralNic.Domain.Enums;

public enum CentralNicEnvironment
{
    Live = 1,
    Ote = 2
}
