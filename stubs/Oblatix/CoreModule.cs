// Stand-in for the maker's shared-library Autofac module.
using Autofac;
using Autofac.Features.ResolveAnything;
using Oblatix.ManicTime.Common;
using Oblatix.ManicTime.Shared.AppSettings;
using Oblatix.ManicTime.Shared.DeviceInformation;
using Oblatix.ManicTime.Shared.StartupServices;

namespace Oblatix.ManicTime.Shared
{
    public class CoreModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<GlobalAppSettings>().AsSelf().SingleInstance();
            builder.RegisterType<TempFileHandler>().AsSelf().SingleInstance();
            builder.RegisterType<DeviceInfoReader>().As<IDeviceInfoReader>().SingleInstance();
            builder.RegisterType<StartupServiceController>().AsSelf().SingleInstance();
            // Startup services need no registration: the controller resolves them by type.
            builder.RegisterSource(new AnyConcreteTypeNotAlreadyRegisteredSource(t => typeof(IStartupService).IsAssignableFrom(t)));
            builder.RegisterBuildCallback(container => Deps.Container.Current = container);
        }
    }
}
