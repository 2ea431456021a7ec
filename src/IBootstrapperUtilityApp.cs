/*
 * Contract the driver calls: Init with parsed arguments, then Run.
 */
using CommonUtils.OsCommandLine;

namespace BootstrapperUtilityApp
{
    public interface IBootstrapperUtilityApp
    {
        ReturnCode Init(ICommandLineParser cmdParser);
        ReturnCode Run();
    }
}
