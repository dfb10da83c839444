/*
 * Turns each path into a spot measurement with two samples, current travel time and zero-traffic
 * travel time, and records a per-path baseline the first time a path is accepted. For each path it
 * reads the stored base measures, may reduce the path through the node filter, asks the
 * travel-time provider, then checks the returned length and base time against configured limits. A
 * path whose query fails or whose checks reject it is logged and skipped. Every other path is
 * collected into the returned result.
 */
using Microsoft.Extensions.Caching.Memory;
using Braroro.Elvovia.TC.Libs.Abstractions;
using Braroro.Elvovia.TC.Libs.Abstractions.Logging;
using Braroro.Elvovia.TC.Libs.DataModels;
using Braroro.Elvovia.TC.Omnia.HereAdapter.Calibration;
using Braroro.Elvovia.TC.Omnia.HereAdapter.Config;
using Braroro.Elvovia.TC.Omnia.HereAdapter.DataModel;
using System;
using System.Collections.Generic;

namespace Braroro.Elvovia.TC.Omnia.HereAdapter.BusinessLogic
{
	class PathTravelTimeCalculator : IPathTravelTimeCalculator
	{
		private readonly IPathTravelTimeProvider pathTravelTimeProvider;
		private readonly IPathNodeFilter pathNodeFilter;
        private readonly IPathBaseMeasuresRepository baseMeasuresRepository;
		private readonly IHereAdapterConfig config;

		public PathTravelTimeCalculator(
			IPathTravelTimeProvider pathTravelTimeProvider,
			IPathNodeFilter pathNodeFilter,
			IPathBaseMeasuresRepository baseMeasuresRepository,
			IHereAdapterConfig config
			)
		{
			this.pathTravelTimeProvider = pathTravelTimeProvider ?? throw new ArgumentNullException(nameof(pathTravelTimeProvider));
			this.pathNodeFilter = pathNodeFilter ?? throw new ArgumentNullException(nameof(pathNodeFilter));
			this.baseMeasuresRepository = baseMeasuresRepository ?? throw new ArgumentNullException(nameof(baseMeasuresRepository));
			this.config = config ?? throw new ArgumentNullException(nameof(config));
		}

		public PathTravelTimeCalculationResult ComputeTravelTimes(IEnumerable<Path> paths)
		{
			var measures = new List<Measurement>();
			foreach(var path in paths)
			{
				// A null result means no baseline exists yet, so this run calibrates the path.
				var calibratedPath = this.baseMeasuresRepository.Get(path.Id);
				bool needsCalibration = calibratedPath == null;

				var pathAfterFiltering = path;
				// A path that already has a baseline is always filtered. A path being calibrated
				// is filtered only when UseNodeFilterDuringCalibration is set; otherwise the full
				// path is queried.
				if (!needsCalibration || config.UseNodeFilterDuringCalibration)
				{
					pathAfterFiltering = pathNodeFilter.GetPathFilteringNodes(path);
				}
				PathTravelTimeProviderResult result = this.pathTravelTimeProvider.GetTravelTime(pathAfterFiltering);
				if (!result.IsSuccess)
				{
					Logger.Warn($"Cannot compute travel time for path {path.Guid}");
					continue;
				}

				// Example: returned length 1050 and path length 1000 give a delta of 50. With a
				// limit of 50 the flag is set, since the test uses >=.
				var pathLengthDelta = Math.Abs((result.Length - path.Length).Value);
				var lengthFlag = pathLengthDelta >= config.MaximumPathLengthDeltaMeters;

				if (lengthFlag)
				{
					Logger.Error($"wrong path length for path {path.Id} {path.OriginalId} - length: {result.Length}");
				}

				// No baseline exists while calibrating, so there is nothing to compare and the
				// flag stays false.
				var baseMeasuresFlag = needsCalibration
					? false
					: PercentDelta(calibratedPath.BaseTravelTimeSeconds, result.BaseTravelTimeSeconds.Value) >= config.MaximumBaseMeasuresDeltaPercentage;

				//se una delle due metriche ha dato risultati inaspettati scartiamo la misura perchè non affidabile
				//se è nulla è perche stiamo calibrando quindi non applichiamo il filtro
				if (!lengthFlag && (!baseMeasuresFlag || !config.DiscardLowAccuracyMeasures))
				{
					var measureTime = Clock.Now;
					var measure = new Measurement
					{
						AssociatedAsset = path.Guid.ToString(),
						MeasurementTime = measureTime,
						Samples = new List<Sample>
						{
							new Sample
							{
								Origin = new DataSource(DataSourceType.Here, "Here"),
								Type = new SampleTypeInfo(SampleType.PathTravelTimeSeconds, SampleUnitType.Undefined),
								Value = result.TravelTimeSeconds.Value,
								SampleTime = measureTime,
								Accuracy = baseMeasuresFlag ? 0 : 100,
								Parameters = new List<Parameter>
								{
									new Parameter("PathId", path.Id)
								}
							},
							new Sample
							{
								Origin = new DataSource(DataSourceType.Here, "Here"),
								Type = new SampleTypeInfo(SampleType.PathBaseTravelTimeSeconds, SampleUnitType.Undefined),
								Value = result.BaseTravelTimeSeconds.Value,
								SampleTime = measureTime,
								Accuracy = baseMeasuresFlag ? 0 : 100,
								Parameters = new List<Parameter>
								{
									new Parameter("PathId", path.Id)
								}
							}
						},
						Type = MeasurementType.Spot
					};

					measures.Add(measure);
					// The baseline is saved only for accepted measures, so a calibration rejected
					// for length is tried again on the next run.
					if (needsCalibration)
					{
						this.baseMeasuresRepository.Save(new PathBaseMeasures(path.Id, result.TravelTimeSeconds.Value, result.BaseTravelTimeSeconds.Value));
					}
				}
				else
				{
					Logger.Warn($"Discarded measures for path {path.Guid}");
				}
			}

			return new PathTravelTimeCalculationResult(measures);
		}

		/// <summary>
		/// Integer percentage change relative to prev, truncated: prev 200 and current 230 give
		/// 30*100/200 = 15. A prev of 0 throws DivideByZeroException.
		/// </summary>
		int PercentDelta(int prev, int current)
		{
			return (Math.Abs(current - prev) * 100) / Math.Abs(prev);
		}
	}
}
