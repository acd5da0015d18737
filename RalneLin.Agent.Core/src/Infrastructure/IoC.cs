/*
 * Builds the agent's dependency container in two steps. Init gathers registrations, among them
 * every [Inject]-marked class of this assembly and the platform types passed in, and stores them.
 * EnsureInitialized then builds the provider once, joins message handlers to the dispatcher and
 * sets up the file log, so Init must run first. Both Refit clients share one HttpClient based at
 * the configured API endpoint and read the token on each request. BeginScope and Forget let
 * handlers start scoped async work without blocking the dispatching thread, and failures are
 * logged.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using RalneLin.Agent.Core.Infrastructure.Messaging;
using RalneLin.Agent.Core.Infrastructure.Messaging.Actions;
using RalneLin.Agent.Core.Repository;
using RalneLin.Agent.Core.Services;
using RalneLin.Agent.Core.Tasks;
using RalneLin.Models.Ads;
using RalneLin.Models.Common;
using RalneLin.Models.Displays;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Refit;

namespace RalneLin.Agent.Core.Infrastructure
{
    /// <summary>
    /// The agent's container: Init registers the services, EnsureInitialized builds it once.
    /// </summary>
    public static class IoC
    {
        /// <summary>
        /// Guards the stored collection, the process name and the one-time build.
        /// </summary>
        private static readonly object SyncRoot = new object();
        private static IServiceCollection _collection;
        private static string _processName;

        public static IServiceProvider Services { get; private set; }

        public static void Init<TDeviceInfoProvider>(ApplicationDirectories directories,
            Type serviceManagerType,
            Type logSenderType,
            Type[] otherDeviceInfoProviders,
            ITelemetryClient telemetryClient,
            string processName)
            where TDeviceInfoProvider : class, IDeviceInfoProvider
        {
            IServiceCollection services = new ServiceCollection();

            // Every class marked with [Inject], with the lifetime that it asks for.
            foreach (var type in typeof(IoC).Assembly.GetTypes())
            {
                var inject = type.GetCustomAttribute<InjectAttribute>();
                if (inject != null)
                {
                    foreach (var descriptor in inject.GetServiceDescriptors(type))
                    {
                        services.Add(descriptor);
                    }
                }
            }

            services.AddLogging(builder => builder.SetMinimumLevel(LogLevel.Information));
            services.AddSingleton(directories);
            services.AddSingleton(telemetryClient);
            services.AddSingleton<IMessageDispatcher, MessageDispatcher>();
            services.AddSingleton<ApplicationSettings>();
            // Resolved once per provider: the base address is read from ApplicationSettings on
            // first use, and ApiEndpoint is fixed when the settings are built.
            services.AddSingleton(provider => new HttpClient
            {
                BaseAddress = new Uri(provider.GetRequiredService<ApplicationSettings>().ApiEndpoint)
            });
            services.AddSingleton(provider => CreateApiClient<IRalneLinApiV1>(provider));
            services.AddSingleton(provider => CreateApiClient<IRalneLinApiOld>(provider));
            // TDeviceInfoProvider goes first, then the others in array order. Resolving
            // IEnumerable<IDeviceInfoProvider> returns them in that order, but a single
            // IDeviceInfoProvider resolves to the last one, e.g. TDeviceInfoProvider itself when
            // the array is empty.
            services.AddSingleton<IDeviceInfoProvider, TDeviceInfoProvider>();
            foreach (var provider in otherDeviceInfoProviders)
            {
                services.AddSingleton(typeof(IDeviceInfoProvider), provider);
            }
            services.AddSingleton(typeof(IServiceManager), serviceManagerType);
            services.AddSingleton(typeof(LogSenderService), logSenderType);
            services.AddSingleton<PlaceholderRepository>();
            services.AddSingleton<PrintLogsRepository>();
            services.AddSingleton<ReservedItemsRepository>();
            services.AddSingleton<DownloadManager>();
            services.AddSingleton<IAdFileManager, AdFileManager>();
            services.AddSingleton<FSA.IFileSystem, FSA.FileSystem>();
            services.AddSingleton<HttpServer>();
            services.AddSingleton<PingTask>();
            services.AddSingleton<CheckAdvertisementFileTask>();
            services.AddSingleton<TaskManager>();

            // A second Init replaces the collection, but that only matters while Services is still
            // null.
            lock (SyncRoot)
            {
                _collection = services;
                _processName = processName;
            }
        }

        /// <summary>
        /// Builds the container on the first call and joins the message handlers to their services;
        /// with a stored token, every call starts the HTTP service.
        /// </summary>
        public static void EnsureInitialized()
        {
            lock (SyncRoot)
            {
                if (Services == null)
                {
                    Services = _collection.BuildServiceProvider();
                    // Handlers are joined right after the build, so messages dispatched from then
                    // on reach them.
                    RegisterHandlers(Services);

                    var directories = Services.GetRequiredService<ApplicationDirectories>();
                    var settings = Services.GetRequiredService<ApplicationSettings>();
                    // The file log writes when the stored display asks for logs; with no display
                    // stored yet, as on a fresh install, it writes.
                    settings.ConfigureLog(directories.Logs, _processName, Services, settings.CurrentDisplay?.GenerateLogs ?? true);
                }
            }

            // Outside the lock, this runs on every call. A non-blank stored token makes each call
            // ask the service manager to start the HTTP service again, while a blank or missing
            // token leaves it alone.
            if (!string.IsNullOrWhiteSpace(Services.GetRequiredService<ApplicationSettings>().TokenApp))
            {
                Services.GetRequiredService<IServiceManager>().StartHttpService();
            }
        }

        public static IServiceScope NewScope(IServiceProvider services) => services.CreateScope();

        /// <summary>
        /// The scope is disposed once the action's task ends, whether it succeeds or throws, so
        /// scoped services live only as long as the action.
        /// </summary>
        public static async Task BeginScope(IServiceProvider services, Func<IServiceProvider, Task> action)
        {
            using (var scope = services.CreateScope())
            {
                await action(scope.ServiceProvider);
            }
        }

        /// <summary>
        /// Without a registration, a new instance is built from container-resolved constructor
        /// arguments on every call, and it is not registered.
        /// </summary>
        public static T GetOrCreateService<T>(IServiceProvider services)
            => services.GetService<T>() ?? ActivatorUtilities.CreateInstance<T>(services);

        private static T CreateApiClient<T>(IServiceProvider provider)
        {
            var settings = provider.GetRequiredService<ApplicationSettings>();
            // The getter reads TokenApp on each request, so a token stored later applies to later
            // calls; Refit uses it only for methods with an Authorization: Bearer header.
            return RestService.For<T>(provider.GetRequiredService<HttpClient>(), new RefitSettings(new NewtonsoftJsonContentSerializer())
            {
                AuthorizationHeaderValueGetter = (_, _) => new ValueTask<string>(settings.TokenApp)
            });
        }

        private static void RegisterHandlers(IServiceProvider services)
        {
            var dispatcher = services.GetRequiredService<IMessageDispatcher>();
            var serviceManager = services.GetRequiredService<IServiceManager>();
            var logger = services.GetRequiredService<ILogger<MessageDispatcher>>();

            dispatcher.Register<StartHttpServer>(_ => serviceManager.StartHttpService());
            dispatcher.Register<StopHttpServer>(_ => serviceManager.StopHttpService());
            // Only downloads into the placeholder folder are handled. State is unboxed as a short
            // duration, and any other boxed type fails inside BeginScope, so the error reaches
            // Forget and is logged.
            dispatcher.Register<DownloadCompletedAction>(action =>
            {
                if (action.Item.Path == FilePath.Placeholders)
                {
                    Forget(logger, BeginScope(services, provider => provider.GetRequiredService<CustomPlaceholderManager>()
                        .SetPlaceholderAsActive((short)action.Item.State, action.Item)));
                }
            });
            // Each print request becomes a print log stamped with the current UTC time, with its
            // seconds converted to the duration type.
            dispatcher.Register<PrintRequestedAction>(action =>
                Forget(logger, services.GetRequiredService<PrintLogsRepository>().SavePrintLogAsync(new PrintLog
                {
                    Duration = AdvertisementDurationHelpers.FromSeconds(action.Duration),
                    Type = action.Type,
                    Version = action.Version,
                    DateTime = DateTime.UtcNow
                })));
            dispatcher.Register<PlaceholderMissingAction>(action =>
                Forget(logger, BeginScope(services, provider => provider.GetRequiredService<CustomPlaceholderManager>()
                    .SetPlaceholderForDuration(action.Duration, action.Placeholder))));
        }

        /// <summary>
        /// Handlers run on the dispatching thread, so their async work goes on without it; a
        /// failure is logged.
        /// </summary>
        private static void Forget(ILogger logger, Task task)
            => task.ContinueWith(t => logger.LogError(t.Exception, "A message handler failed"), TaskContinuationOptions.OnlyOnFaulted);
    }
}
