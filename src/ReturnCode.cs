/*
 * Program results; Main returns the numeric value as the exit code.
 */
namespace BootstrapperUtilityApp
{
    public enum ReturnCode
    {
        SUCCESS = 0,
        ERROR = 1,
        MISSING_ARG = 2,
    }
}
