// Stand-in for the maker's abstractions library: configuration binding, the timed hosted service,
// logging, clock, REST, mapping and repository contracts, over Microsoft.Extensions.*.
using System;
using System.Net;
using System.Reflection;
using System.Threading;
using Braroro.Elvovia.Libs.DependencyInjection;
using Braroro.Elvovia.TC.Libs.Abstractions.Logging;
using Braroro.Elvovia.TC.Libs.Abstractions.Util;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace Braroro.Elvovia.TC.Libs.Abstractions
{
    public static class Clock
    {
        public static DateTime Now => DateTime.Now;
    }
}

namespace Braroro.Elvovia.TC.Libs.Abstractions.Config
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ConfigSectionAttribute : Attribute
    {
        public ConfigSectionAttribute(string name) => Name = name;

        public string Name { get; }
    }

    public static class ConfigRegistration
    {
        /// <summary>
        /// One instance bound from the section named by TImplementation's ConfigSection.
        /// </summary>
        public static void RegisterConfig<TInterface, TImplementation>(this DependencyFactoryBase factory) where TInterface : class where TImplementation : TInterface
        {
            string section = typeof(TImplementation).GetCustomAttribute<ConfigSectionAttribute>().Name;
            factory.Services.AddSingleton<TInterface>(sp => sp.GetRequiredService<IConfiguration>().GetSection(section).Get<TImplementation>());
        }
    }
}

namespace Braroro.Elvovia.TC.Libs.Abstractions.Util
{
    public class TimerOptions
    {
        public TimeSpan DueTime { get; set; }
        public TimeSpan Period { get; set; }
    }
}

namespace Braroro.Elvovia.TC.Libs.Abstractions.ServiceHosting
{
    /// <summary>
    /// A hosted service whose timer calls OnTimerElapsed; a throw is logged and the next run still comes.
    /// </summary>
    public abstract class HostedServiceBase : BackgroundService
    {
        private Timer timer;

        protected void StartTimer(TimerOptions options)
            => timer = new Timer(Run, null, options.DueTime, options.Period);

        protected abstract void OnTimerElapsed(object state);

        private void Run(object state)
        {
            try
            {
                OnTimerElapsed(state);
            }
            catch (Exception ex)
            {
                Logger.Error($"{GetType().Name} run failed: {ex.Message}", ex);
            }
        }

        public override void Dispose()
        {
            timer?.Dispose();
            base.Dispose();
        }
    }

    public static class ServiceRegistration
    {
        public static void RegisterService<T>(this DependencyFactoryBase factory) where T : class, IHostedService
            => factory.Services.AddHostedService<T>();
    }
}

namespace Braroro.Elvovia.TC.Libs.Abstractions.Logging
{
    public static class Logger
    {
        public static void Debug(string message, Exception exception = null) => Write("DEBUG", message, exception);
        public static void Info(string message, Exception exception = null) => Write("INFO", message, exception);
        public static void Warn(string message, Exception exception = null) => Write("WARN", message, exception);
        public static void Error(string message, Exception exception = null) => Write("ERROR", message, exception);

        private static void Write(string level, string message, Exception exception)
            => Console.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [{level}] {message}{(exception == null ? "" : Environment.NewLine + exception)}");
    }
}

namespace Braroro.Elvovia.TC.Libs.Abstractions.Rest
{
    public enum RestMethod
    {
        GET
    }

    public interface IRestClientConfiguration
    {
        TimeSpan Timeout { get; }
    }

    public interface IRestRequest
    {
        IRestRequest AddParameter(string name, string value);
    }

    public interface IRestResponse
    {
        HttpStatusCode StatusCode { get; }
        RestContent Content { get; }
    }

    public class RestContent
    {
        private readonly string body;

        public RestContent(string body) => this.body = body;

        public string ReadAsString() => body;
    }
}

namespace Braroro.Elvovia.TC.Libs.Abstractions.Mapping
{
    public interface IMapperResolver
    {
        T Map<T>(object source, Action<T> afterMap);
    }
}

namespace Braroro.Elvovia.TC.Libs.Abstractions.DataPersistence
{
    public interface IRepository<T>
    {
        /// <summary>
        /// Null when nothing was added under these key values.
        /// </summary>
        T Get(params object[] keys);
        void Add(T entity);
    }
}
