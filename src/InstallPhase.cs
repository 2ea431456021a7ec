/*
 * Phase chosen by Init; UNKNOWN, the default, makes Run do nothing.
 */
namespace BootstrapperUtilityApp
{
    public enum InstallPhase
    {
        UNKNOWN = 0,
        PRE_INSTALL = 1,
    }
}
