using System;
using System.Collections.Generic;

namespace CyveTor.Client.Win.Migrator.CommandLineParsing
{
    /// <summary>Contains the result of parsing command-line arguments.</summary>
    public class CommandLineParserResult
    {
        /// <summary>
        /// This is args[0] exactly as given, even if it looks like an option name.
        /// </summary>
        private readonly string _command;
        private readonly IReadOnlyDictionary<string, string> _parameters;

        /// <summary>Gets the parsed command.</summary>
        public string Command => _command;

        /// <summary>Gets parsed parameters.</summary>
        public IReadOnlyDictionary<string, string> Parameters => _parameters;

        /// <summary>Gets or sets whether no known command was given.</summary>
        public bool HasError { get; set; }

        /// <summary>Gets or sets the startup service whose stop ends the command.</summary>
        public Type StartupServiceType { get; set; }

        /// <summary>
        /// Creates an new instance.
        /// </summary>
        /// <param name="command">The parsed command.</param>
        /// <param name="parameters">Parsed parameters.</param>
        public CommandLineParserResult(string command, IReadOnlyDictionary<string, string> parameters)
        {
            _command = command;
            // The dictionary is stored by reference, not copied. Later changes through another
            // reference show up here.
            _parameters = parameters;
        }
    }
}
