// Stand-in for the maker's data model library: the measurement and topology types that the service uses.
using System;
using System.Collections.Generic;

namespace Braroro.Elvovia.TC.Libs.DataModels
{
    public enum DataSourceType { Here }

    public enum SampleType { PathTravelTimeSeconds, PathBaseTravelTimeSeconds }

    public enum SampleUnitType { Undefined }

    public enum MeasurementType { Spot }

    public class Measurement
    {
        public string AssociatedAsset { get; set; }
        public DateTime MeasurementTime { get; set; }
        public List<Sample> Samples { get; set; }
        public MeasurementType Type { get; set; }
    }

    public class Sample
    {
        public DataSource Origin { get; set; }
        public SampleTypeInfo Type { get; set; }
        public double Value { get; set; }
        public DateTime SampleTime { get; set; }
        public int Accuracy { get; set; }
        public List<Parameter> Parameters { get; set; }
    }

    public class Parameter
    {
        public Parameter(string key, object value)
        {
            Key = key;
            Value = value;
        }

        public string Key { get; }
        public object Value { get; }
    }

    public class DataSource
    {
        public DataSource(DataSourceType type, string name)
        {
            Type = type;
            Name = name;
        }

        public DataSourceType Type { get; }
        public string Name { get; }
    }

    public class SampleTypeInfo
    {
        public SampleTypeInfo(SampleType type, SampleUnitType unit)
        {
            Type = type;
            Unit = unit;
        }

        public SampleType Type { get; }
        public SampleUnitType Unit { get; }
    }
}

namespace Braroro.Elvovia.TC.Libs.DataModels.Topology
{
    /// <summary>
    /// One row per arc end: IsNA is true on the row of the arc's start node A; CoordX is the
    /// longitude and CoordY the latitude.
    /// </summary>
    public class PathArcNode
    {
        public long IdPath { get; set; }
        public string PathGuid { get; set; }
        public double? PathLength { get; set; }
        public long IdArc { get; set; }
        public int ArcOrder { get; set; }
        public bool IsNA { get; set; }
        public double CoordX { get; set; }
        public double CoordY { get; set; }
        public double? CumulativeLength { get; set; }
    }
}
