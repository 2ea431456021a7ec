// Stands in for the shared CommonUtils library (CommonUtils.OsCommandLine), which is not in this
// repository and which no registry serves. Only the members that the program calls are here; the
// parsing itself is handed on to Mono.Options.
using System;
using System.Collections.Generic;

using Mono.Options;

namespace CommonUtils.OsCommandLine
{
    public enum CommandLineParserReturnCode
    {
        SUCCESS = 0,
        NOT_APPEARED_IN_COMMAND_LINE = 1,
        UNKNOWN_ID = 2,
        ADD_FAILED = 3,
        PARSE_FAILED = 4,
    }

    public interface ICommandLineParser
    {
        void InitCommandLineParser(string programName, string programDesc, string programVersion);
        CommandLineParserReturnCode AddSwitch(string id, string parameters, string desc);
        CommandLineParserReturnCode AddValue(string id, string parameters, string desc);
        CommandLineParserReturnCode Parse(string[] args);
        CommandLineParserReturnCode IsSwitchSet(string id, out bool isSet);
        CommandLineParserReturnCode GetValue(string id, out string value);
        void Help();
    }

    /// <summary>
    /// Registers switches and values by ID; PARAMS is the Mono.Options prototype ("b|bundlepath"),
    /// to which a value adds "=". After Parse, the values are read back by ID.
    /// </summary>
    public class CommandLineParser : ICommandLineParser
    {
        private OptionSet m_options = new OptionSet();
        private HashSet<string> m_ids = new HashSet<string>();
        private Dictionary<string, string> m_appeared = new Dictionary<string, string>();

        private string m_programName;
        private string m_programDesc;
        private string m_programVersion;

        public void InitCommandLineParser(string programName, string programDesc, string programVersion)
        {
            m_programName = programName;
            m_programDesc = programDesc;
            m_programVersion = programVersion;
        }

        public CommandLineParserReturnCode AddSwitch(string id, string parameters, string desc)
        {
            return Add(id, parameters, desc);
        }

        public CommandLineParserReturnCode AddValue(string id, string parameters, string desc)
        {
            return Add(id, parameters + "=", desc);
        }

        private CommandLineParserReturnCode Add(string id, string prototype, string desc)
        {
            if (m_ids.Contains(id))
            {
                return CommandLineParserReturnCode.ADD_FAILED;
            }
            try
            {
                m_options.Add(prototype, desc, v => m_appeared[id] = v);
            }
            catch (ArgumentException)
            {
                return CommandLineParserReturnCode.ADD_FAILED;
            }
            m_ids.Add(id);
            return CommandLineParserReturnCode.SUCCESS;
        }

        /// <summary>
        /// Fails on an argument that no switch or value claims, and on a value with nothing after it.
        /// </summary>
        public CommandLineParserReturnCode Parse(string[] args)
        {
            try
            {
                List<string> unclaimed = m_options.Parse(args);
                return unclaimed.Count == 0 ? CommandLineParserReturnCode.SUCCESS : CommandLineParserReturnCode.PARSE_FAILED;
            }
            catch (OptionException)
            {
                return CommandLineParserReturnCode.PARSE_FAILED;
            }
        }

        public CommandLineParserReturnCode IsSwitchSet(string id, out bool isSet)
        {
            string value;
            CommandLineParserReturnCode ret = GetValue(id, out value);
            isSet = value != null;
            return ret;
        }

        public CommandLineParserReturnCode GetValue(string id, out string value)
        {
            value = null;
            if (!m_ids.Contains(id))
            {
                return CommandLineParserReturnCode.UNKNOWN_ID;
            }
            if (!m_appeared.TryGetValue(id, out value))
            {
                return CommandLineParserReturnCode.NOT_APPEARED_IN_COMMAND_LINE;
            }
            return CommandLineParserReturnCode.SUCCESS;
        }

        public void Help()
        {
            Console.Out.WriteLine(m_programName + " " + m_programVersion);
            Console.Out.WriteLine(m_programDesc);
            m_options.WriteOptionDescriptions(Console.Out);
        }
    }

    public class AddParameterException : Exception
    {
        public AddParameterException(string id) : base("Failed to add command line parameter: " + id)
        {
        }
    }

    public class MissingArgumentException : Exception
    {
        public MissingArgumentException(string message) : base(message)
        {
        }
    }
}
