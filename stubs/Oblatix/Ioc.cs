// Stand-in for the maker's service locator and its static container access.
using Autofac;

namespace Oblatix.ManicTime.Shared.Ioc
{
    public interface IServiceLocator
    {
        T Resolve<T>();
    }

    public class AutofacServiceLocator : IServiceLocator
    {
        private readonly IContainer container;

        public AutofacServiceLocator(IContainer container)
        {
            this.container = container;
        }

        public T Resolve<T>()
        {
            return container.Resolve<T>();
        }
    }
}

namespace Oblatix.ManicTime.Common
{
    public static class Deps
    {
        // Set by CoreModule when the application container is built.
        public static class Container
        {
            public static IComponentContext Current { get; set; }

            public static T ResolveNamed<T>(string name)
            {
                return Current.ResolveNamed<T>(name);
            }
        }
    }
}
