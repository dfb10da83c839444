/*
 * Wires the service's object graph: microservice defaults, the bound config, one implementation
 * per business interface, a shared memory cache, SQLite storage for PathBaseMeasures, and finally
 * the hosted CoreService that uses them.
 */
using Microsoft.Extensions.Caching.Memory;
using Braroro.Elvovia.Libs.DataPersistence.SQLite;
using Braroro.Elvovia.Libs.DependencyInjection;
using Braroro.Elvovia.TC.Libs.Abstractions.Config;
using Braroro.Elvovia.TC.Libs.Abstractions.ServiceHosting;
using Braroro.Elvovia.TC.Libs.MicroserviceChassis;
using Braroro.Elvovia.TC.Omnia.HereAdapter;
using Braroro.Elvovia.TC.Omnia.HereAdapter.BusinessLogic;
using Braroro.Elvovia.TC.Omnia.HereAdapter.Calibration;
using Braroro.Elvovia.TC.Omnia.HereAdapter.Config;

namespace Braroro.Elvovia.TC.Omnia.HereAdapter
{
    public sealed class DependencyFactory : DependencyFactoryBase<DependencyFactory>
    {
        protected override void OnInitialize()
        {
            this.UseMicroserviceDefaults();
            // Binds HereAdapterConfig, with its section attribute, as the IHereAdapterConfig
            // instance that CoreService receives.
            this.RegisterConfig<IHereAdapterConfig, HereAdapterConfig>();
            RegisterType<IPathTravelTimeCalculator, PathTravelTimeCalculator>();
            RegisterType<IPathBaseMeasuresRepository, PathBaseMeasuresRepository>();
            RegisterType<IPathNodeFilter, MaximumIntermediatePointsNodeFilter>();
            RegisterType<IPathTravelTimeProvider, HereTravelTimeProvider>();
            RegisterType<IPathProvider, PathProvider>();
            RegisterType<IMeasurementRepository, MisticMeasurementRepository>();
            // Registered as a singleton through a factory, so every resolver shares one
            // MemoryCache built with default options.
            RegisterTypeAsSingleton<IMemoryCache, MemoryCache>(() => new MemoryCache(new MemoryCacheOptions()));
            
            this.UseDataPersistenceSQLite(context =>
            {
                // PathId is the key, and it is what PathBaseMeasuresRepository.Get(pathId) uses to
                // look entries up.
                context.RegisterRepository<PathBaseMeasures>()
                    .AddKeys(e => e.PathId);
            });

            this.RegisterService<CoreService>();
        }
    }
}
