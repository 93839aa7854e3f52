/*
 * Gathers assemblies and pre-built instances, then builds one Autofac container from them.
 * Configure registers each instance under its collected service types, makes IContainer resolve to
 * the built container, adds the SQLite database provider, and loads the modules of each added
 * assembly. The With methods must be called before Configure, which succeeds once per configurator
 * and returns the container wrapped in a service locator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autofac;
using Oblatix.ManicTime.Common;
using Oblatix.ManicTime.Shared.Helpers;
using Oblatix.ManicTime.Shared.Ioc;
using Shared.Storage.Sqlite;

namespace CyveTor.Client.Win.Migrator.Infrastructure
{
  public class ApplicationConfigurator
  {
    public ApplicationConfigurator WithAssembly(Assembly assembly)
    {
      // Adding the same assembly a second time throws instead of listing it twice.
      if (applicationConfiguratorAssemblies.Contains(assembly))
        throw new Exception($"Already contains assembly: {assembly}");

      applicationConfiguratorAssemblies.Add(assembly);
      return this;
    }


    public ApplicationConfigurator WithInstance(object instance)
    {
      // A null instance fails here on GetType with a NullReferenceException before the null check
      // of the overload runs.
      return WithInstance(instance, instance.GetType());
    }


    public ApplicationConfigurator WithInstance<TService>(object instance)
    {
      return WithInstance(instance, typeof(TService));
    }


    public ApplicationConfigurator WithInstance(object instance, params Type[] serviceTypes)
    {
      if (instance == null)
        throw new ArgumentNullException($"{nameof(instance)} must not be null");

      // Calls repeated with the same instance add to one type list. Configure then registers that
      // instance once, under every type collected for it, duplicates included.
      if (!applicationConfiguratorRegistries.TryGetValue(instance, out var types))
      {
        types = new List<Type>();
        applicationConfiguratorRegistries.Add(instance, types);
      }

      types.AddRange(serviceTypes);
      return this;
    }


    public IServiceLocator Configure()
    {
      if (started)
        throw new Exception("Because of thread static registry - only one instance of application is allowed");

      IContainer container = null;

      var builder = new ContainerBuilder();

      applicationConfiguratorRegistries.Each((registry) =>
      {
        builder.RegisterInstance(registry.Key).As(registry.Value.ToArray());
      });

      // The lambda reads the captured local only at resolve time, after Build has assigned it.
      builder
        .Register(componentContext => container)
        .As<IContainer>();

      builder
        .RegisterType<SqliteDatabaseProvider>()
        .AsSelf()
        .As<ISqliteDatabaseProvider>();

      RegisterApplicationAssemblies(builder);

      container = builder.Build();

      // This is set only after Build returns, so a Build that throws leaves Configure callable
      // again.
      started = true;

      return new AutofacServiceLocator(container);
    }


    private void RegisterApplicationAssemblies(ContainerBuilder builder)
    {
      foreach (var assembly in applicationConfiguratorAssemblies)
        builder.RegisterAssemblyModules(assembly);
    }


    private readonly List<Assembly> applicationConfiguratorAssemblies = new List<Assembly>();
    private readonly Dictionary<object, List<Type>> applicationConfiguratorRegistries = new Dictionary<object, List<Type>>();

    private bool started;
  }
}
