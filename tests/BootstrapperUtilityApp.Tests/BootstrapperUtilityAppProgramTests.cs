/*
 * Runs BootstrapperUtilityAppProgram.Main end to end against a fresh temporary folder and checks
 * its exit codes, the files it copies, the INF cache XML it writes and its log. Each test builds a
 * small bundle folder inside that folder, passes paths under it on the command line, then reads
 * back what Main left there. xUnit makes a new instance for every test, so each test gets its own
 * folder, and Dispose removes that folder and clears the shared logger's file path.
 */
using System;
using System.IO;

using BootstrapperUtilityApp;
using CommonUtils.OsCommandLine;
using CommonUtils.OsDebugLog;
using Xunit;

namespace BootstrapperUtilityApp.Tests
{
    // One class, since Main sets the shared Logger.Instance.
    public class BootstrapperUtilityAppProgramTests : IDisposable
    {
        private string m_dir = Directory.CreateTempSubdirectory("bua-test-").FullName;

        public void Dispose()
        {
            // A run of its own starts with no log file, as a new process does.
            Logger.Instance.LogFilePath = null;
            Directory.Delete(m_dir, true);
        }

        /// <summary>
        /// Joins a relative name to this test's folder; names such as "inst/sub" keep their forward
        /// slash, which .NET accepts as a separator on Windows and on Unix.
        /// </summary>
        private string P(string name)
        {
            return Path.Combine(m_dir, name);
        }

        /// <summary>
        /// Builds a bundle with one file at the top and one in a subfolder, and returns the exe
        /// path that -b takes, so the copy test can show that the exe's whole folder, subfolders
        /// included, reaches the cache.
        /// </summary>
        private string MakeBundle()
        {
            Directory.CreateDirectory(P("inst/sub"));
            File.WriteAllText(P("inst/WirelessSetup.exe"), "exe");
            File.WriteAllText(P("inst/a.txt"), "a");
            File.WriteAllText(P("inst/sub/b.txt"), "b");
            return P("inst/WirelessSetup.exe");
        }

        [Fact]
        public void PreInstall_CopiesBundleFolderAndWritesInfCache()
        {
            string[] args = { "-preinstall", "-b", MakeBundle(), "-c", P("cache"), "-ic", P("inf.xml"), "-l", P("log.txt") };

            Assert.Equal(0, BootstrapperUtilityAppProgram.Main(args));
            Assert.Equal("exe", File.ReadAllText(P("cache/WirelessSetup.exe")));
            Assert.Equal("a", File.ReadAllText(P("cache/a.txt")));
            Assert.Equal("b", File.ReadAllText(P("cache/sub/b.txt")));
            string xml = File.ReadAllText(P("inf.xml"));
            Assert.Contains("<?xml version=\"1.0\" encoding=\"UTF-8\"?>", xml);
            // For this bundle the INF cache is expected to hold only an empty Infs root after the
            // declaration.
            Assert.EndsWith("<Infs />", xml.Trim());
            // "[INFO]" matches the level tag that Logger writes into each line.
            Assert.Contains("[INFO] Creating an INF cache file", File.ReadAllText(P("log.txt")));

            // A second run over the cache that the first one left overwrites it.
            Assert.Equal(0, BootstrapperUtilityAppProgram.Main(args));
        }

        [Fact]
        public void Help_PrintsUsage_AndNeedsLogPath()
        {
            // Help writes to Console.Out, so the test captures it, and the finally block restores
            // the real writer even when the assert fails, so that later tests do not write into
            // this StringWriter.
            TextWriter stdout = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                Assert.Equal(0, BootstrapperUtilityAppProgram.Main(new[] { "-h", "-l", P("log.txt") }));
            }
            finally
            {
                Console.SetOut(stdout);
            }
            Assert.Contains(BootstrapperUtilityAppDefs.PROGRAM_DESC, output.ToString());
            Assert.Contains("bundlecachepath", output.ToString());

            // Without -l the same help request is expected to fail with 1.
            Assert.Equal(1, BootstrapperUtilityAppProgram.Main(new[] { "-h" }));
        }

        [Fact]
        public void Mistakes_GiveError_AndNoPreInstallDoesNothing()
        {
            string bundle = MakeBundle();
            string log = P("log.txt");

            // Four bad command lines, each expected to give 1: an unknown switch, -b with no value
            // after it, no -b at all, and a bundle path whose folder does not exist.
            Assert.Equal(1, BootstrapperUtilityAppProgram.Main(new[] { "-preinstall", "-x", "-l", log }));
            Assert.Equal(1, BootstrapperUtilityAppProgram.Main(new[] { "-preinstall", "-l", log, "-b" }));
            Assert.Equal(1, BootstrapperUtilityAppProgram.Main(new[] { "-preinstall", "-c", P("cache"), "-ic", P("inf.xml"), "-l", log }));
            Assert.Equal(1, BootstrapperUtilityAppProgram.Main(new[] { "-preinstall", "-b", P("nope/WirelessSetup.exe"), "-c", P("cache"), "-ic", P("inf.xml"), "-l", log }));
            // None of the failed runs may have written the INF cache.
            Assert.False(File.Exists(P("inf.xml")));

            // Without -preinstall, Main still returns 0 but copies nothing.
            Assert.Equal(0, BootstrapperUtilityAppProgram.Main(new[] { "-b", bundle, "-c", P("cache"), "-ic", P("inf.xml"), "-l", log }));
            Assert.False(Directory.Exists(P("cache")));

            ICommandLineParser cmdParser = new CommandLineParser();
            // ParseCMD is expected to reject a null argument array with ReturnCode.ERROR.
            Assert.Equal(ReturnCode.ERROR, BootstrapperUtilityAppProgram.ParseCMD(null, Logger.Instance, ref cmdParser));
        }
    }
}
