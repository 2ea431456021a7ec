/*
 * Constants for the command line and the INF cache file. Each option has an ID used for lookups, a
 * PARAMS string of its names, and a help description.
 */
namespace BootstrapperUtilityApp
{
    public static class BootstrapperUtilityAppDefs
    {
        public const string PROGRAM_NAME = "BootstrapperUtilityApp";
        public const string PROGRAM_DESC = "This program provides a pre/post install actions for the INF installer.\nBootstrapperUtilityApp {-preinstall | -postinstall} -s SetupXml -a \"[file1] [file2]..\" -b BundlePath -c BundleCachePath -l LogPath [-h]";

        public const string CMD_PRE_INSTALL_ID = "pre_install";
        public const string CMD_BUNDLE_PATH_ID = "bundlePath";
        public const string CMD_BUNDLE_CACHE_PATH_ID = "bundleCachePath";
        public const string CMD_INF_CACHE_PATH_ID = "infCachePath";
        public const string CMD_LOG_PATH_ID = "logPath";
        public const string CMD_HELP_ID = "help";

        public const string CMD_PRE_INSTALL_PARAMS = "preinstall";
        /// <summary>
        /// Names are separated by '|', so this option can be written as b or bundlepath; GetValue
        /// and IsSwitchSet take the ID, not these names.
        /// </summary>
        public const string CMD_BUNDLE_PATH_PARAMS = "b|bundlepath";
        public const string CMD_BUNDLE_CACHE_PATH_PARAMS = "c|bundlecachepath";
        public const string CMD_INF_CACHE_PATH_PARAMS = "ic|infcachepath";
        public const string CMD_LOG_PATH_PARAMS = "l|logpath";
        public const string CMD_HELP_PARAMS = "h|help";

        public const string CMD_PRE_INSTALL_DESC = "Trigger pre install actions";
        public const string CMD_BUNDLE_PATH_DESC = "Path of WirelessSetup.exe file";
        public const string CMD_BUNDLE_CACHE_PATH_DESC = "Path of bundle cache directory";
        public const string CMD_INF_CACHE_PATH_DESC = "INF cache file path";
        public const string CMD_LOG_PATH_DESC = "Path of log file";
        public const string CMD_HELP_DESC = "Show this help message";

        /// <summary>
        /// Name of the element PreInstall writes into the INF cache file.
        /// </summary>
        public const string XML_INFS_TAG = "Infs";
    }
}
