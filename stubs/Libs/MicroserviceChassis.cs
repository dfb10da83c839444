// Stand-in for the maker's microservice chassis: the default services that a service's types
// resolve, registered over Microsoft.Extensions.DependencyInjection.
using System;
using System.Linq;
using Braroro.Elvovia.Libs.DependencyInjection;
using Braroro.Elvovia.TC.Libs.Abstractions.Mapping;
using Braroro.Elvovia.TC.Libs.Abstractions.Rest;
using Braroro.Elvovia.TC.Libs.DataLayer.Mistic.Measuring;
using Braroro.Elvovia.TC.Libs.DataLayer.Topology;
using Braroro.Elvovia.TC.Libs.DataModels;
using Braroro.Elvovia.TC.Libs.Rest.Microsoft;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Braroro.Elvovia.TC.Libs.MicroserviceChassis
{
    public static class MicroserviceDefaults
    {
        /// <summary>
        /// The topology agent and the measurement insert use the database that the "Mistic"
        /// connection string names; the REST configuration binds from the "RestClient" section.
        /// </summary>
        public static void UseMicroserviceDefaults(this DependencyFactoryBase factory)
        {
            IServiceCollection services = factory.Services;
            services.AddSingleton<IDependencyResolver, DependencyResolver>();
            services.AddSingleton<IMapperResolver, MapperResolver>();
            services.AddSingleton<IRestClientConfiguration>(sp =>
                sp.GetRequiredService<IConfiguration>().GetSection("RestClient").Get<RestClientConfiguration>() ?? new RestClientConfiguration());
            services.AddSingleton<ITopologyAgent>(sp => new TopologyAgent(Mistic(sp)));
            services.AddKeyedTransient<IMeasurementInsert>(nameof(PathMeasurementHarmonizedActualDto), (sp, _) => new PathMeasurementInsert(Mistic(sp)));
        }

        private static string Mistic(IServiceProvider sp) => sp.GetRequiredService<IConfiguration>().GetConnectionString("Mistic");
    }

    /// <summary>
    /// Holds the one map used: Measurement to PathMeasurementHarmonizedActualDto.
    /// </summary>
    public class MapperResolver : IMapperResolver
    {
        public T Map<T>(object source, Action<T> afterMap)
        {
            if (!(source is Measurement measurement) || typeof(T) != typeof(PathMeasurementHarmonizedActualDto))
                throw new NotSupportedException($"No map from {source?.GetType().Name} to {typeof(T).Name}");

            Sample travelTime = measurement.Samples.First(s => s.Type.Type == SampleType.PathTravelTimeSeconds);
            var dto = new PathMeasurementHarmonizedActualDto
            {
                Measurement_Time = measurement.MeasurementTime,
                Travel_Time = travelTime.Value,
                Base_Travel_Time = measurement.Samples.First(s => s.Type.Type == SampleType.PathBaseTravelTimeSeconds).Value,
                Accuracy = travelTime.Accuracy
            };
            var result = (T)(object)dto;
            afterMap?.Invoke(result);
            return result;
        }
    }
}
