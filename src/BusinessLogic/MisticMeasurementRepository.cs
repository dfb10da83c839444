/*
 * Stores measurements by mapping each one to a harmonized path DTO and passing it to a single
 * insert component, which is flushed once after all have been added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Braroro.Elvovia.Libs.DependencyInjection;
using Braroro.Elvovia.TC.Libs.Abstractions.Mapping;
using Braroro.Elvovia.TC.Libs.DataLayer.Mistic.Measuring;
using Braroro.Elvovia.TC.Libs.DataModels;

namespace Braroro.Elvovia.TC.Omnia.HereAdapter.BusinessLogic
{
    public class MisticMeasurementRepository : IMeasurementRepository
    {
        private readonly IMapperResolver mapper;
        private readonly IDependencyResolver dependencyResolver;

        public MisticMeasurementRepository(IMapperResolver mapper, IDependencyResolver dependencyResolver)
        {
            this.mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
            this.dependencyResolver = dependencyResolver ?? throw new ArgumentNullException(nameof(dependencyResolver));
        }

        public void InsertMany(IEnumerable<Measurement> measurements)
        {
            // The insert implementation is looked up by the DTO type's name as its resolution key.
            IMeasurementInsert insert = dependencyResolver.Resolve<IMeasurementInsert>(nameof(PathMeasurementHarmonizedActualDto));

            foreach (Measurement measurement in measurements)
            {
                // The path id is read from the first sample's "PathId" parameter. The value is
                // unboxed as long before narrowing, so a boxed int would throw. A measurement
                // without samples or without that key throws before anything is flushed.
                var idPath = (int)(long)measurement.Samples.First().Parameters.First(p => p.Key == "PathId").Value;

                PathMeasurementHarmonizedActualDto dto = mapper.Map<PathMeasurementHarmonizedActualDto>(
                    measurement,
                    dest =>
                    {
                        dest.Id_Path = idPath;
                        // Every row gets system id 0, together with the path id from the sample.
                        dest.Id_System = 0;
                    });

                insert.Add(dto);
            }

            // The flush runs only once the whole loop has finished; an exception inside the loop
            // skips it.
            insert.Flush();
        }
    }
}
