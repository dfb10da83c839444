// Stand-in for the maker's SQLite persistence library: one table per registered type, keyed by
// the registered properties (Microsoft.Data.Sqlite), rows read back through Newtonsoft.Json.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Braroro.Elvovia.Libs.DependencyInjection;
using Braroro.Elvovia.TC.Libs.Abstractions.DataPersistence;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;

namespace Braroro.Elvovia.Libs.DataPersistence.SQLite
{
    public static class SQLitePersistence
    {
        /// <summary>
        /// Repositories store in the database that the "DataPersistence" connection string names.
        /// </summary>
        public static void UseDataPersistenceSQLite(this DependencyFactoryBase factory, Action<SQLiteContext> configure)
            => configure(new SQLiteContext(factory.Services));
    }

    public class SQLiteContext
    {
        private readonly IServiceCollection services;

        internal SQLiteContext(IServiceCollection services) => this.services = services;

        public SQLiteRepositoryRegistration<T> RegisterRepository<T>() where T : class
        {
            var registration = new SQLiteRepositoryRegistration<T>();
            services.AddSingleton<IRepository<T>>(sp => new SQLiteRepository<T>(
                sp.GetRequiredService<IConfiguration>().GetConnectionString("DataPersistence"), registration.Keys));
            return registration;
        }
    }

    public class SQLiteRepositoryRegistration<T>
    {
        internal List<string> Keys { get; } = new List<string>();

        public SQLiteRepositoryRegistration<T> AddKeys(params Expression<Func<T, object>>[] keys)
        {
            Keys.AddRange(keys.Select(k => ((MemberExpression)(k.Body is UnaryExpression u ? u.Operand : k.Body)).Member.Name));
            return this;
        }
    }

    internal class SQLiteRepository<T> : IRepository<T> where T : class
    {
        private readonly string connectionString;
        private readonly List<string> keys;
        private readonly PropertyInfo[] properties = typeof(T).GetProperties();

        public SQLiteRepository(string connectionString, List<string> keys)
        {
            this.connectionString = connectionString;
            this.keys = keys;
            Run($"CREATE TABLE IF NOT EXISTS \"{typeof(T).Name}\" ({string.Join(", ", properties.Select(p => $"\"{p.Name}\""))}, PRIMARY KEY ({string.Join(", ", keys.Select(k => $"\"{k}\""))}))",
                new object[0], command => command.ExecuteNonQuery());
        }

        public T Get(params object[] keyValues)
            => Run($"SELECT * FROM \"{typeof(T).Name}\" WHERE {string.Join(" AND ", keys.Select((k, i) => $"\"{k}\" = $p{i}"))}", keyValues, command =>
            {
                using SqliteDataReader reader = command.ExecuteReader();
                if (!reader.Read())
                    return null;
                var row = new JObject();
                for (var i = 0; i < reader.FieldCount; i++)
                    row[reader.GetName(i)] = JToken.FromObject(reader.GetValue(i));
                return row.ToObject<T>();
            });

        /// <summary>
        /// An entity with the key values of a stored one replaces it.
        /// </summary>
        public void Add(T entity)
            => Run($"INSERT OR REPLACE INTO \"{typeof(T).Name}\" VALUES ({string.Join(", ", properties.Select((p, i) => $"$p{i}"))})",
                properties.Select(p => p.GetValue(entity)), command => command.ExecuteNonQuery());

        private TResult Run<TResult>(string sql, IEnumerable<object> values, Func<SqliteCommand, TResult> run)
        {
            using var connection = new SqliteConnection(connectionString);
            connection.Open();
            using SqliteCommand command = connection.CreateCommand();
            command.CommandText = sql;
            var i = 0;
            foreach (object value in values)
                command.Parameters.AddWithValue($"$p{i++}", value ?? DBNull.Value);
            return run(command);
        }
    }
}
