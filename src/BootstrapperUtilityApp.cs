/*
 * Command-line entry point that parses arguments, sets the log file, and runs a pre-install step.
 * That step copies the installer's folder into a cache folder and writes an XML INF cache file.
 * Main builds the parser, ParseCMD registers every option and parses args, and
 * RunBootstrapperUtilityApp then either prints help or calls Init followed by Run on an
 * IBootstrapperUtilityApp. BootstrapperUtilityApp keeps the phase and paths read in Init as
 * fields, and Run acts on them, so Init must come first. Failures surface as ReturnCode values,
 * which Main turns into the process exit code.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Xml;

using CommonUtils.OsCommandLine;
using CommonUtils.OsDebugLog;
using CommonUtils.OsFiles;
using CommonUtils.OsFiles.XmlDocumentWrapper;

namespace BootstrapperUtilityApp
{
    // Define the functions that implement our program.
    public class BootstrapperUtilityAppProgram
    {
        /// <summary>
        /// Drives one run. The help switch short-circuits with SUCCESS and skips Init and Run
        /// entirely. Otherwise Init must succeed before Run is called, because Run only acts on the
        /// phase and paths Init stored. The first non-SUCCESS code is logged and returned
        /// unchanged.
        /// </summary>
        public static ReturnCode RunBootstrapperUtilityApp(IBootstrapperUtilityApp bootstrapperUtilityApp, ICommandLineParser cmdParser, ILogger logger)
        {
            ReturnCode returnCode;
            bool helpFlag;
            cmdParser.IsSwitchSet(BootstrapperUtilityAppDefs.CMD_HELP_ID, out helpFlag);
            if (helpFlag == true)
            {
                cmdParser.Help();
                return ReturnCode.SUCCESS;
            }

            logger.Log(LogLevel.INFO, "RunBootstrapperUtilityApp()");

            // Init program
            logger.Log(LogLevel.INFO, "Initializing bootstrapperUtilityApp");
            returnCode = bootstrapperUtilityApp.Init(cmdParser);
            if (returnCode != ReturnCode.SUCCESS)
            {
                logger.Log(LogLevel.ERROR, "Failed to initialize BootstrapperUtilityApp, error code: " + returnCode.ToString());
                return returnCode;
            }

            // Run program
            logger.Log(LogLevel.INFO, "Running bootstrapperUtilityApp");
            returnCode = bootstrapperUtilityApp.Run();
            if (returnCode != ReturnCode.SUCCESS)
            {
                logger.Log(LogLevel.ERROR, "Failed to run BootstrapperUtilityApp, error code: " + returnCode.ToString());
                return returnCode;
            }

            return ReturnCode.SUCCESS;
        }

        /// <summary>
        /// Registers the six options on the parser, then parses args; options must be added before
        /// Parse, so this order matters. A failed registration throws AddParameterException, which
        /// the catch below turns into ERROR, as it does any other exception. A failed Parse is
        /// logged with its code and also gives ERROR.
        /// </summary>
        public static ReturnCode ParseCMD(string[] args, ILogger logger, ref ICommandLineParser cmdParser)
        {
            ReturnCode ret = ReturnCode.SUCCESS;
            try
            {
                logger.Log(LogLevel.DEBUG, "args = " + String.Join(" ", args));
                // The executable's file version is handed to the parser along with the program
                // name and description.
                var fileVersionInfo = FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location);
                var version = fileVersionInfo.FileVersion;

                cmdParser.InitCommandLineParser(
                    BootstrapperUtilityAppDefs.PROGRAM_NAME,
                    BootstrapperUtilityAppDefs.PROGRAM_DESC,
                    version);

                // Required arguments
                if (cmdParser.AddSwitch(
                    BootstrapperUtilityAppDefs.CMD_PRE_INSTALL_ID,
                    BootstrapperUtilityAppDefs.CMD_PRE_INSTALL_PARAMS,
                    BootstrapperUtilityAppDefs.CMD_PRE_INSTALL_DESC) != CommandLineParserReturnCode.SUCCESS) throw new AddParameterException(BootstrapperUtilityAppDefs.CMD_PRE_INSTALL_ID);

                if (cmdParser.AddValue(
                    BootstrapperUtilityAppDefs.CMD_BUNDLE_PATH_ID,
                    BootstrapperUtilityAppDefs.CMD_BUNDLE_PATH_PARAMS,
                    BootstrapperUtilityAppDefs.CMD_BUNDLE_PATH_DESC) != CommandLineParserReturnCode.SUCCESS) throw new AddParameterException(BootstrapperUtilityAppDefs.CMD_BUNDLE_PATH_ID);

                if (cmdParser.AddValue(
                    BootstrapperUtilityAppDefs.CMD_BUNDLE_CACHE_PATH_ID,
                    BootstrapperUtilityAppDefs.CMD_BUNDLE_CACHE_PATH_PARAMS,
                    BootstrapperUtilityAppDefs.CMD_BUNDLE_CACHE_PATH_DESC) != CommandLineParserReturnCode.SUCCESS) throw new AddParameterException(BootstrapperUtilityAppDefs.CMD_BUNDLE_CACHE_PATH_ID);

                if (cmdParser.AddValue(
                    BootstrapperUtilityAppDefs.CMD_INF_CACHE_PATH_ID,
                    BootstrapperUtilityAppDefs.CMD_INF_CACHE_PATH_PARAMS,
                    BootstrapperUtilityAppDefs.CMD_INF_CACHE_PATH_DESC) != CommandLineParserReturnCode.SUCCESS) throw new AddParameterException(BootstrapperUtilityAppDefs.CMD_INF_CACHE_PATH_ID);

                // Logging arguments
                if (cmdParser.AddValue(
                    BootstrapperUtilityAppDefs.CMD_LOG_PATH_ID,
                    BootstrapperUtilityAppDefs.CMD_LOG_PATH_PARAMS,
                    BootstrapperUtilityAppDefs.CMD_LOG_PATH_DESC) != CommandLineParserReturnCode.SUCCESS) throw new AddParameterException(BootstrapperUtilityAppDefs.CMD_LOG_PATH_ID);

                // Add optional arguments
                if (cmdParser.AddSwitch(
                    BootstrapperUtilityAppDefs.CMD_HELP_ID,
                    BootstrapperUtilityAppDefs.CMD_HELP_PARAMS,
                    BootstrapperUtilityAppDefs.CMD_HELP_DESC) != CommandLineParserReturnCode.SUCCESS) throw new AddParameterException(BootstrapperUtilityAppDefs.CMD_HELP_ID);

                // Parse command line
                CommandLineParserReturnCode parseRetCode = cmdParser.Parse(args);
                if (parseRetCode != CommandLineParserReturnCode.SUCCESS)
                {
                    logger.Log(LogLevel.ERROR, "Failed to parse arguments, error code: " + parseRetCode.ToString());
                    ret = ReturnCode.ERROR;
                    return ret;
                }
            }
            catch (Exception ex)
            {
                logger.Log(LogLevel.ERROR, ex);
                ret = ReturnCode.ERROR;
            }
            return ret;
        }

        /// <summary>
        /// The exit code is the numeric ReturnCode: 0 on success, the failing code otherwise, and 1
        /// for any caught exception, including a missing log path.
        /// </summary>
        public static int Main(string[] args)
        {
            try
            {
                ICommandLineParser cmdParser = new CommandLineParser();

                // ParseCMD logs through the singleton logger before its file path has been set
                // below.
                ReturnCode returnCode = ParseCMD(args, Logger.Instance, ref cmdParser);
                if (returnCode != ReturnCode.SUCCESS)
                {
                    Logger.Instance.Log(LogLevel.ERROR, "Failed to parse command line");
                    return (int)returnCode;
                }

                string logPath;
                // The log path is checked before RunBootstrapperUtilityApp looks at the help
                // switch, so -l is needed on every run, even one that only shows help.
                cmdParser.GetValue(BootstrapperUtilityAppDefs.CMD_LOG_PATH_ID, out logPath);
                if (String.IsNullOrEmpty(logPath))
                {
                    throw new MissingArgumentException("LogPath argument is missing (-l)");
                }
                // From here on Logger.Instance writes to the given path; the driver and the app
                // share this same logger.
                Logger.Instance.LogFilePath = logPath;

                // The app receives the concrete file system and XML providers here; its
                // constructor takes them as interfaces, so other implementations can be passed in.
                returnCode = RunBootstrapperUtilityApp(new BootstrapperUtilityApp(
                    Logger.Instance,
                    new FileSystem(new DirectoryInfoWrapper()),
                    new XmlDocumentWrapperProvider()),
                    cmdParser, Logger.Instance);
                if (returnCode != ReturnCode.SUCCESS)
                {
                    Logger.Instance.Log(LogLevel.ERROR, "Failed to run BootstrapperUtilityApp");
                    return (int)returnCode;
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Log(LogLevel.ERROR, ex);
                return (int)ReturnCode.ERROR;
            }
            return (int)ReturnCode.SUCCESS;
        }
    }

    /// <summary>
    /// Pre-install implementation. Init reads the phase switch and, for pre-install, the three
    /// paths into fields; Run then uses those fields. With no pre-install switch the phase stays
    /// UNKNOWN and Run returns SUCCESS without doing anything.
    /// </summary>
    public class BootstrapperUtilityApp : IBootstrapperUtilityApp
    {
        private ILogger m_logger;

        private IFileSystem m_fileSystem;
        private IXmlDocumentWrapperProvider m_xmlDocumentWrapperProvider;

        /// <summary>
        /// Defaults to UNKNOWN (0) until InitPreInstall sets PRE_INSTALL.
        /// </summary>
        private InstallPhase m_installPhase;
        private string m_bundlePath;
        private string m_bundleCachePath;
        /// <summary>
        /// Filled by InitPreInstall and read directly by PreInstall, which takes no parameter for
        /// it.
        /// </summary>
        private string m_infCachePath;

        public BootstrapperUtilityApp(ILogger logger, IFileSystem fileSystem, IXmlDocumentWrapperProvider xmlDocumentWrapperProvider)
        {
            m_logger = logger;

            m_fileSystem = fileSystem;
            m_xmlDocumentWrapperProvider = xmlDocumentWrapperProvider;

            // Paths start empty rather than null.
            m_bundlePath = String.Empty;
            m_bundleCachePath = String.Empty;
        }

        /// <summary>
        /// Sets the phase first, then reads bundle path, bundle cache path and INF cache path in
        /// that order. The first GetValue that does not return SUCCESS is logged with its argument
        /// ID and ends the method with ERROR, leaving later paths unread. The phase is already
        /// PRE_INSTALL in that case, but Init passes the error on, so the driver never reaches Run.
        /// </summary>
        private ReturnCode InitPreInstall(ICommandLineParser cmdParser)
        {
            m_installPhase = InstallPhase.PRE_INSTALL;

            // Read bundle path
            CommandLineParserReturnCode cmdParserPathRetCode = cmdParser.GetValue(BootstrapperUtilityAppDefs.CMD_BUNDLE_PATH_ID, out m_bundlePath);
            if (cmdParserPathRetCode != CommandLineParserReturnCode.SUCCESS)
            {
                m_logger.Log(LogLevel.ERROR, String.Format("Failed to get argument \"{0}\", error code: {1}", BootstrapperUtilityAppDefs.CMD_BUNDLE_PATH_ID, cmdParserPathRetCode));
                return ReturnCode.ERROR;
            }
            m_logger.Log(LogLevel.DEBUG, "m_bundlePath = " + m_bundlePath);

            // Read bundle cache path
            cmdParserPathRetCode = cmdParser.GetValue(BootstrapperUtilityAppDefs.CMD_BUNDLE_CACHE_PATH_ID, out m_bundleCachePath);
            if (cmdParserPathRetCode != CommandLineParserReturnCode.SUCCESS)
            {
                m_logger.Log(LogLevel.ERROR, String.Format("Failed to get argument \"{0}\", error code: {1}", BootstrapperUtilityAppDefs.CMD_BUNDLE_CACHE_PATH_ID, cmdParserPathRetCode));
                return ReturnCode.ERROR;
            }
            m_logger.Log(LogLevel.DEBUG, "m_bundleCachePath = " + m_bundleCachePath);

            // Read inf cache path
            cmdParserPathRetCode = cmdParser.GetValue(BootstrapperUtilityAppDefs.CMD_INF_CACHE_PATH_ID, out m_infCachePath);
            if (cmdParserPathRetCode != CommandLineParserReturnCode.SUCCESS)
            {
                m_logger.Log(LogLevel.ERROR, String.Format("Failed to get argument \"{0}\", error code: {1}", BootstrapperUtilityAppDefs.CMD_INF_CACHE_PATH_ID, cmdParserPathRetCode));
                return ReturnCode.ERROR;
            }
            m_logger.Log(LogLevel.DEBUG, "m_infCachePath = " + m_infCachePath);

            return ReturnCode.SUCCESS;
        }

        /// <summary>
        /// Copies the folder that contains the bundle file into bundleCachePath, then writes the
        /// INF cache XML to m_infCachePath, so InitPreInstall must have run first. Any exception
        /// from either step is logged and reported as ERROR.
        /// </summary>
        private ReturnCode PreInstall(string bundlePath, string bundleCachePath)
        {
            try
            {
                // Copy the installer folder to the cache folder
                string installerFolder = Path.GetDirectoryName(bundlePath);
                m_logger.Log(LogLevel.INFO, "Copy installer folder \"" + installerFolder + "\" to cache folder: \"" + bundleCachePath + "\"");
                // The whole directory of the bundle path is the copy source: for C:\pkg\setup.exe
                // the folder C:\pkg is copied.
                m_fileSystem.DirectoryCopy(installerFolder, bundleCachePath, true);

                // Create cache INF file
                IXmlDocumentWrapper xmlInfCache = m_xmlDocumentWrapperProvider.GetXmlDocumentWrapper();

                m_logger.Log(LogLevel.INFO, "Creating an INF cache file");

                // Create XML declaration
                XmlDeclaration xmlDeclaration = xmlInfCache.CreateXmlDeclaration("1.0", "UTF-8", null);
                XmlElement root = xmlInfCache.GetDocumentElement();
                // Inserting the declaration before the root element places it at the top of the
                // saved document.
                xmlInfCache.InsertBefore(xmlDeclaration, root);

                // Create Infs tag
                XmlElement infsElement = xmlInfCache.CreateElement(BootstrapperUtilityAppDefs.XML_INFS_TAG);
                // The Infs element is added to the document itself and gets no children here.
                xmlInfCache.AppendChild(infsElement);

                // Save inf cache file
                xmlInfCache.Save(m_infCachePath);

            }
            catch (Exception ex)
            {
                m_logger.Log(LogLevel.ERROR, ex);
                return ReturnCode.ERROR;
            }
            return ReturnCode.SUCCESS;
        }

        /// <summary>
        /// Only the pre-install switch selects work. Both SUCCESS and NOT_APPEARED_IN_COMMAND_LINE
        /// fall through to the flag test, so an absent switch is not an error. Any other parser
        /// code is logged and returns ERROR.
        /// </summary>
        public ReturnCode Init(ICommandLineParser cmdParser)
        {
            m_logger.Log(LogLevel.INFO, "Init()");

            // Read commands
            CommandLineParserReturnCode cmdParserRetCode;
            bool preInstallFlag;

            cmdParserRetCode = cmdParser.IsSwitchSet(BootstrapperUtilityAppDefs.CMD_PRE_INSTALL_ID, out preInstallFlag);

            switch (cmdParserRetCode)
            {
                case CommandLineParserReturnCode.SUCCESS:
                case CommandLineParserReturnCode.NOT_APPEARED_IN_COMMAND_LINE:
                    {
                        // Without the flag no paths are read and the phase keeps its default.
                        if (preInstallFlag)
                        {
                            var retCode = InitPreInstall(cmdParser);
                            if (retCode != ReturnCode.SUCCESS)
                            {
                                m_logger.Log(LogLevel.ERROR, "Failed to initialize PreInstall, error code: " + retCode.ToString());
                                return retCode;
                            }
                        }
                        return ReturnCode.SUCCESS;
                    }
                default:
                    {
                        m_logger.Log(LogLevel.ERROR, String.Format("Failed to get argument \"{0}\", error code: {1}", BootstrapperUtilityAppDefs.CMD_PRE_INSTALL_ID, cmdParserRetCode));
                        return ReturnCode.ERROR;
                    }
            }
        }

        /// <summary>
        /// Dispatches on the phase set by Init; for UNKNOWN nothing runs and SUCCESS is returned.
        /// </summary>
        public ReturnCode Run()
        {
            m_logger.Log(LogLevel.INFO, "Run()");

            ReturnCode ret = ReturnCode.SUCCESS;
            if (m_installPhase == InstallPhase.PRE_INSTALL)
            {
                ret = PreInstall(m_bundlePath, m_bundleCachePath);
            }

            return ret;
        }
    }
}
