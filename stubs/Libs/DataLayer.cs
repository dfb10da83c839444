// Stand-in for the maker's data layer library: the topology and measurement databases, both
// standing as tables of one SQLite database (Microsoft.Data.Sqlite).
using System;
using System.Collections.Generic;
using Braroro.Elvovia.TC.Libs.DataModels.Topology;
using Microsoft.Data.Sqlite;

namespace Braroro.Elvovia.TC.Libs.DataLayer.Topology
{
    public interface ITopologyAgent
    {
        IEnumerable<PathArcNode> SelectPathWithArcs();
    }

    /// <summary>
    /// Reads the PathArcNode table, created empty when missing, as the rows are enumerated.
    /// </summary>
    public class TopologyAgent : ITopologyAgent
    {
        private readonly string connectionString;

        public TopologyAgent(string connectionString) => this.connectionString = connectionString;

        public IEnumerable<PathArcNode> SelectPathWithArcs()
        {
            using var connection = new SqliteConnection(connectionString);
            connection.Open();
            using SqliteCommand command = connection.CreateCommand();
            command.CommandText = @"CREATE TABLE IF NOT EXISTS PathArcNode (IdPath INTEGER, PathGuid TEXT, PathLength REAL, IdArc INTEGER,
                ArcOrder INTEGER, IsNA INTEGER, CoordX REAL, CoordY REAL, CumulativeLength REAL);
                SELECT IdPath, PathGuid, PathLength, IdArc, ArcOrder, IsNA, CoordX, CoordY, CumulativeLength
                FROM PathArcNode ORDER BY IdPath, ArcOrder, IsNA DESC";
            using SqliteDataReader reader = command.ExecuteReader();
            while (reader.Read())
            {
                yield return new PathArcNode
                {
                    IdPath = reader.GetInt64(0),
                    PathGuid = reader.GetString(1),
                    PathLength = reader.IsDBNull(2) ? null : reader.GetDouble(2),
                    IdArc = reader.GetInt64(3),
                    ArcOrder = reader.GetInt32(4),
                    IsNA = reader.GetBoolean(5),
                    CoordX = reader.GetDouble(6),
                    CoordY = reader.GetDouble(7),
                    CumulativeLength = reader.IsDBNull(8) ? null : reader.GetDouble(8)
                };
            }
        }
    }
}

namespace Braroro.Elvovia.TC.Libs.DataLayer.Measuring
{
    public interface IMeasurementsStorageOptions
    {
    }
}

namespace Braroro.Elvovia.TC.Libs.DataLayer.Mistic.Measuring
{
    public class PathMeasurementHarmonizedActualDto
    {
        public int Id_Path { get; set; }
        public int Id_System { get; set; }
        public DateTime Measurement_Time { get; set; }
        public double Travel_Time { get; set; }
        public double Base_Travel_Time { get; set; }
        public int Accuracy { get; set; }
    }

    public interface IMeasurementInsert
    {
        void Add(PathMeasurementHarmonizedActualDto dto);
        void Flush();
    }

    /// <summary>
    /// Buffers rows; Flush writes them in one transaction to the PathMeasurementHarmonizedActual table.
    /// </summary>
    public class PathMeasurementInsert : IMeasurementInsert
    {
        private readonly string connectionString;
        private readonly List<PathMeasurementHarmonizedActualDto> buffer = new List<PathMeasurementHarmonizedActualDto>();

        public PathMeasurementInsert(string connectionString) => this.connectionString = connectionString;

        public void Add(PathMeasurementHarmonizedActualDto dto) => buffer.Add(dto);

        public void Flush()
        {
            using var connection = new SqliteConnection(connectionString);
            connection.Open();
            using SqliteTransaction transaction = connection.BeginTransaction();
            using SqliteCommand command = connection.CreateCommand();
            command.CommandText = @"CREATE TABLE IF NOT EXISTS PathMeasurementHarmonizedActual (Id_Path INTEGER, Id_System INTEGER,
                Measurement_Time TEXT, Travel_Time REAL, Base_Travel_Time REAL, Accuracy INTEGER)";
            command.ExecuteNonQuery();
            command.CommandText = @"INSERT INTO PathMeasurementHarmonizedActual VALUES ($path, $system, $time, $travel, $base, $accuracy)";
            foreach (PathMeasurementHarmonizedActualDto dto in buffer)
            {
                command.Parameters.Clear();
                command.Parameters.AddWithValue("$path", dto.Id_Path);
                command.Parameters.AddWithValue("$system", dto.Id_System);
                command.Parameters.AddWithValue("$time", dto.Measurement_Time);
                command.Parameters.AddWithValue("$travel", dto.Travel_Time);
                command.Parameters.AddWithValue("$base", dto.Base_Travel_Time);
                command.Parameters.AddWithValue("$accuracy", dto.Accuracy);
                command.ExecuteNonQuery();
            }
            transaction.Commit();
            buffer.Clear();
        }
    }
}
