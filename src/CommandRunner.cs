using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using CyveTor.Client.Win.Migrator;
using CyveTor.Client.Win.Migrator.CommandLineParsing;
using CyveTor.Client.Win.Migrator.Commands.Migrate;
using CyveTor.Client.Win.Migrator.Infrastructure;
using CyveTor.Client.Win.Migrator.Infrastructure.ConsoleWriting;
using Oblatix.ManicTime.Common.Logging;
using Oblatix.ManicTime.Shared.StartupServices;

/// <summary>
/// Starts the command given on the command line: registers its startup services, builds the
/// container and runs the application controller. A missing or unknown command leaves the
/// registry empty and marks the result as an error, so the controller shows help.
/// </summary>
internal static class CommandRunner
{
    private const string MigrateCommand = "migrate";

    public static async Task<int> Run(string[] args, CancellationToken cancellationToken)
    {
        try
        {
            var registry = new StartupServiceRegistry(MigrateCommand);
            var commandLineParserResult = CommandLineParser.Parse(args)
                ?? new CommandLineParserResult(null, new Dictionary<string, string>());

            if (string.Equals(commandLineParserResult.Command, MigrateCommand, StringComparison.OrdinalIgnoreCase))
            {
                registry.AddMigrateCommandStartupServices();
                // Its stop copies the migrated store into place.
                commandLineParserResult.StartupServiceType = typeof(MigrateConfigurationStartupService);
            }
            else
            {
                commandLineParserResult.HasError = true;
            }

            var configurator = new ApplicationConfigurator()
                .WithAssembly(typeof(MigratorModule).Assembly)
                // The libraries' modules register their services.
                .WithAssembly(typeof(StartupServiceController).Assembly);

            var serviceLocator = configurator
                .WithInstance(commandLineParserResult)
                .WithInstance<IStartupServiceRegistry>(registry)
                .Configure();

            return await serviceLocator.Resolve<ApplicationController>().RunAsync(cancellationToken).ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            // A failed or cancelled (Ctrl+C) run ends with exit code 1.
            TextLogSink.Log(LogSeverity.Error, ex);
            MigratorConsoleWriter.Write(new ConsoleEntry.Error(ex.Message));
            return 1;
        }
    }
}
