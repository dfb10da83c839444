/*
 * Thin adapter that exposes the generic PathBaseMeasures repository as
 * IPathBaseMeasuresRepository, reading by path id and writing through Add.
 */
using Newtonsoft.Json;
using Braroro.Elvovia.TC.Libs.Abstractions.DataPersistence;
using Braroro.Elvovia.TC.Libs.Abstractions.Logging;
using System;
using System.Collections.Concurrent;

namespace Braroro.Elvovia.TC.Omnia.HereAdapter.Calibration
{
    public class PathBaseMeasuresRepository : IPathBaseMeasuresRepository
    {
        private readonly IRepository<PathBaseMeasures> repository;

        public PathBaseMeasuresRepository(IRepository<PathBaseMeasures> repository)
        {
            // A null dependency fails here, when the object is built, rather than on the first Get
            // or Save.
            this.repository = repository ?? throw new ArgumentNullException(nameof(repository));
        }

        /// <summary>
        /// The lookup key is PathId, as registered for this entity in DependencyFactory.
        /// </summary>
        public PathBaseMeasures Get(long pathId)
            => repository.Get(pathId);

        public void Save(PathBaseMeasures pathBaseMeasures)
            => repository.Add(pathBaseMeasures);
    }
}
