/*
 * Declares the contracts the adapter is built from: sources of paths and travel times, a node
 * filter that returns a reduced path, a calculator that turns paths into measurements, storage for
 * measurements and per-path base measures, and the adapter settings. PathTravelTimeCalculator ties
 * several of them together: it reads stored base measures, filters the path, queries travel times
 * and checks the results against config thresholds.
 */
using Braroro.Elvovia.TC.Libs.Abstractions.Util;
using Braroro.Elvovia.TC.Libs.DataLayer.Measuring;
using Braroro.Elvovia.TC.Libs.DataModels;
using Braroro.Elvovia.TC.Omnia.HereAdapter.DataModel;
using System.Collections.Generic;

namespace Braroro.Elvovia.TC.Omnia.HereAdapter.BusinessLogic
{
	public interface IMeasurementRepository
	{
		void InsertMany(IEnumerable<Measurement> measurements);
	}

	public interface IPathProvider
	{
		IEnumerable<Path> GetPaths();
	}

	interface IPathTravelTimeProvider
	{
		PathTravelTimeProviderResult GetTravelTime(Path path);
	}

	public interface IPathNodeFilter
	{
		Path GetPathFilteringNodes(Path originalPath);
	}

	public interface IPathTravelTimeCalculator
	{
		PathTravelTimeCalculationResult ComputeTravelTimes(IEnumerable<Path> paths);
	}
}

namespace Braroro.Elvovia.TC.Omnia.HereAdapter.Calibration
{
	public interface IPathBaseMeasuresRepository
	{
		/// <summary>
		/// Returns null when no base measures are stored for the path id, and the calculator treats
		/// that as a path still needing calibration.
		/// </summary>
		PathBaseMeasures Get(long pathId);
		void Save(PathBaseMeasures pathBaseMeasures);
	}
}

namespace Braroro.Elvovia.TC.Omnia.HereAdapter.Config
{
	public interface IHereAdapterConfig
	{
		string ApiKey { get; }
		string RouteEndpoint { get; }
		TimerOptions Timer { get; }
		int PathsCacheDurationMinutes { get; }
		IEnumerable<long> PathIdsFilter { get; }
		int MaximumIntermediatePoints { get; }
		IMeasurementsStorageOptions MeasurementsStorageOptions { get; }
		int MaximumBaseMeasuresDeltaPercentage { get; }
		bool UseNodeFilterDuringCalibration { get; }
		bool DiscardLowAccuracyMeasures { get; }
		IEnumerable<long> IgnoredArcsIds { get; }
		int MaximumPathLengthDeltaMeters { get; }
	}
}
