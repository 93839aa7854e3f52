using System;
using System.Collections.Generic;
using System.Linq;

namespace CyveTor.Client.Win.Migrator.CommandLineParsing
{
    /// <summary>Provides methods to parse command-line parameters.</summary>
    public class CommandLineParser
    {
        /// <summary>Parses the command-line arguments to a dictionary.</summary>
        /// <param name="args">The command-line arguments.</param>
        /// <returns>Returns a <see cref="CommandLineParserResult"/> containing the parameters and their values as a <see cref="Dictionary{TKey,TValue}"/>, or null if no arguments are given.</returns>
        public static CommandLineParserResult Parse(string[] args, params CommandLineParameter[] commandLineParameters)
        {
            if (args.Length < 1)
                return null;

            var processedParameters = new Dictionary<string, string>();

            // Index 0 holds the command, so options are read from index 1.
            for (int argIndex = 1; argIndex < args.Length; argIndex++)
            {
                var commandLineParameter = commandLineParameters.FirstOrDefault(arg => arg.Name.Equals(args[argIndex], StringComparison.OrdinalIgnoreCase));

                if (commandLineParameter == null)
                    continue;

                string value = null;

                if (commandLineParameter.RequireValue)
                {
                    // The next argument is always taken as the value, even if it matches another
                    // option name. A value-requiring option given last has no value and is
                    // dropped.
                    if (++argIndex < args.Length)
                    {
                        value = args[argIndex];
                    }
                }
                else
                {
                    // An empty string marks a flag as present, because null means "no value".
                    value = string.Empty;
                }

                if (value == null)
                    continue;

                // Only the first occurrence is kept. Keys use the declared Name, so "-X" and "-x"
                // count as the same option.
                if (processedParameters.ContainsKey(commandLineParameter.Name))
                    continue;

                processedParameters.Add(commandLineParameter.Name, value);
            }

            return new CommandLineParserResult(args[0], processedParameters);
        }
    }
}
