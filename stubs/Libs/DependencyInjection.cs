// Stand-in for the maker's dependency injection and service host libraries: registrations over
// Microsoft.Extensions.DependencyInjection, run in a Microsoft.Extensions.Hosting generic host.
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace Braroro.Elvovia.Libs.DependencyInjection
{
    public abstract class DependencyFactoryBase
    {
        public IServiceCollection Services { get; } = new ServiceCollection();

        protected abstract void OnInitialize();

        protected void RegisterType<TInterface, TImplementation>() where TInterface : class where TImplementation : class, TInterface
            => Services.AddTransient<TInterface, TImplementation>();

        protected void RegisterTypeAsSingleton<TInterface, TImplementation>(Func<TImplementation> create) where TInterface : class where TImplementation : class, TInterface
            => Services.AddSingleton<TInterface>(_ => create());
    }

    public abstract class DependencyFactoryBase<TFactory> : DependencyFactoryBase where TFactory : DependencyFactoryBase<TFactory>, new()
    {
        private static readonly Lazy<TFactory> instance = new Lazy<TFactory>(() =>
        {
            var factory = new TFactory();
            factory.OnInitialize();
            return factory;
        });

        public static TFactory Instance => instance.Value;
    }

    public interface IDependencyResolver
    {
        T Resolve<T>(string name);
    }

    public class DependencyResolver : IDependencyResolver
    {
        private readonly IServiceProvider provider;

        public DependencyResolver(IServiceProvider provider) => this.provider = provider;

        public T Resolve<T>(string name) => (T)provider.GetRequiredKeyedService(typeof(T), name);
    }
}

namespace Braroro.Elvovia.Libs.MicroserviceBase
{
    using Braroro.Elvovia.Libs.DependencyInjection;

    public static class ServiceProgram
    {
        public static Task Main(DependencyFactoryBase factory) => CreateBuilder(factory).Build().RunAsync();

        /// <summary>
        /// A host reading appsettings.json beside the program and environment variables, with the
        /// factory's registrations.
        /// </summary>
        public static HostApplicationBuilder CreateBuilder(DependencyFactoryBase factory)
        {
            HostApplicationBuilder builder = Host.CreateApplicationBuilder(new HostApplicationBuilderSettings { ContentRootPath = AppContext.BaseDirectory });
            foreach (ServiceDescriptor descriptor in factory.Services)
                builder.Services.Add(descriptor);
            return builder;
        }
    }
}
