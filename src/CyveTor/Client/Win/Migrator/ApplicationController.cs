/*
 * Runs the migrator and turns the outcome into a process exit code. A command-line parse error
 * shows help and returns 1. Otherwise the startup services are started, and success maps to 0
 * while any other start result maps to 1. In every case past the parse check, the service type
 * named on the command line is then stopped, and any failure during that stop is logged rather
 * than thrown.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Oblatix.ManicTime.Common.Logging;
using Oblatix.ManicTime.Shared.Helpers;
using Oblatix.ManicTime.Shared.StartupServices;
using CyveTor.Client.Win.Migrator.CommandLineParsing;

namespace CyveTor.Client.Win.Migrator
{
  public class ApplicationController
  {
    public ApplicationController(StartupServiceController startupServiceController, CommandLineParserResult commandLineParserResult, IStartupServiceRegistry startupServiceRegistry)
    {
      this.startupServiceController = startupServiceController;
      this.commandLineParserResult = commandLineParserResult;
      this.startupServiceRegistry = startupServiceRegistry;
    }


    public async Task<int> RunAsync(CancellationToken cancellationToken)
    {
      // This check sits before the try block, so when parsing fails nothing is started and no stop
      // is attempted.
      if (commandLineParserResult.HasError)
      {
        startupServiceRegistry.ShowHelp();
        return 1;
      }

      try
      {
        var result = await startupServiceController
          .StartAsync(cancellationToken)
          .ConfigureAwait(false);

        return result == StartupServiceStartResult.Success
          ? 0
          : 1;
      }
      finally
      {
        // Stop failures are caught and logged so they cannot replace the exit code from start or
        // an exception thrown by StartAsync.
        try
        {
          await startupServiceController
            .StopAsync(EnumerableHelper.Repeat(commandLineParserResult.StartupServiceType), cancellationToken)
            .ConfigureAwait(false);
        }
        catch (Exception ex)
        {
          TextLogSink.Log(LogSeverity.Error, ex);
        }
      }
    }


    private readonly StartupServiceController startupServiceController;
    private readonly CommandLineParserResult commandLineParserResult;
    private readonly IStartupServiceRegistry startupServiceRegistry;
  }
}
