namespace CyveTor.Client.Win.Migrator.CommandLineParsing
{
    /// <summary>An option the parser looks for after the command.</summary>
    public class CommandLineParameter
    {
        /// <summary>Gets the option name, matched case-insensitively.</summary>
        public string Name { get; }

        /// <summary>Gets whether the next argument is the option's value.</summary>
        public bool RequireValue { get; }

        public CommandLineParameter(string name, bool requireValue)
        {
            Name = name;
            RequireValue = requireValue;
        }
    }
}
