// Stand-in for the maker's startup-service library: services run in registry order and stopped in reverse.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Autofac;

namespace Oblatix.ManicTime.Shared.StartupServices
{
    public enum StartupServiceStartResult
    {
        Success,
        Fail
    }

    public interface IStartupService
    {
        Task<StartupServiceStartResult> StartAsync(CancellationToken cancellationToken);

        Task StopAsync(CancellationToken cancellationToken);
    }

    public interface IStartupServiceRegistry
    {
        IReadOnlyList<Type> StartupServiceTypes { get; }

        IStartupServiceRegistry Add<T>() where T : IStartupService;

        void ShowHelp();
    }

    public class StartupServiceRegistry : IStartupServiceRegistry
    {
        private readonly List<Type> startupServiceTypes = new List<Type>();
        private readonly string[] commands;

        // Each command line is printed as given by ShowHelp.
        public StartupServiceRegistry(params string[] commands)
        {
            this.commands = commands;
        }

        public IReadOnlyList<Type> StartupServiceTypes => startupServiceTypes;

        public IStartupServiceRegistry Add<T>() where T : IStartupService
        {
            startupServiceTypes.Add(typeof(T));
            return this;
        }

        public void ShowHelp()
        {
            Console.WriteLine($"Usage: {AppDomain.CurrentDomain.FriendlyName} <command>");
            Console.WriteLine("Commands:");
            foreach (var command in commands)
                Console.WriteLine("  " + command);
        }
    }

    public class StartupServiceController
    {
        private readonly IStartupServiceRegistry registry;
        private readonly ILifetimeScope scope;
        private readonly List<IStartupService> started = new List<IStartupService>();

        public StartupServiceController(IStartupServiceRegistry registry, ILifetimeScope scope)
        {
            this.registry = registry;
            this.scope = scope;
        }

        // Each service is resolved only when its turn comes, so it sees what the ones before it registered.
        public async Task<StartupServiceStartResult> StartAsync(CancellationToken cancellationToken)
        {
            foreach (var type in registry.StartupServiceTypes)
            {
                var service = (IStartupService) scope.Resolve(type);
                var result = await service.StartAsync(cancellationToken).ConfigureAwait(false);
                started.Add(service);
                if (result != StartupServiceStartResult.Success)
                    return result;
            }

            return StartupServiceStartResult.Success;
        }

        // Stops, last started first, the started services that are of any of the given types.
        public async Task StopAsync(IEnumerable<Type> startupServiceTypes, CancellationToken cancellationToken)
        {
            var types = startupServiceTypes.ToArray();
            foreach (var service in Enumerable.Reverse(started).Where(s => types.Any(t => t.IsInstanceOfType(s))).ToArray())
            {
                started.Remove(service);
                await service.StopAsync(cancellationToken).ConfigureAwait(false);
            }
        }
    }
}
