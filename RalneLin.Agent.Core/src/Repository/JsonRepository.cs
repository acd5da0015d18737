/*
 * Keeps one JSON-backed model per instance in memory, loading it lazily from a file and writing
 * the whole model back on request. The first call to GetModelAsync starts a single background read
 * that every later caller shares, so subclasses change that same instance and then call
 * SaveChanges to persist it. A missing, unreadable or unparsable file falls back to the subclass's
 * DefaultModel instead of failing. Reads and writes of the file lock on the repository instance,
 * so they do not overlap within one instance.
 */
using System;
using System.IO;
using System.Threading.Tasks;

using ElemarJR.FunctionalCSharp;

using Microsoft.Extensions.Logging;

using Newtonsoft.Json;

namespace RalneLin.Agent.Core.Repository
{
    public abstract class JsonRepository<TModel> where TModel : class
    {
        private readonly string jsonPath;

        protected readonly ILogger Logger;
        /// <summary>
        /// Holds the shared load task; Lazy runs ReadFromDisk at most once, even when several
        /// callers ask for the model at the same time.
        /// </summary>
        private Lazy<Task<TModel>> model;

        protected JsonRepository(ILogger logger, string jsonPath)
        {
            Logger = logger;
            this.jsonPath = jsonPath;
            model = new Lazy<Task<TModel>>(ReadFromDisk);
        }

        protected abstract TModel DefaultModel();

        protected Task<TModel> GetModelAsync()
        {
            return model.Value;
        }

        protected Task SaveChanges()
        {
            return Task.Run(async () =>
            {
                // When nothing has loaded the model yet there are no in-memory changes, so no file
                // is written and an unloaded model cannot replace what is on disk.
                if (model.IsValueCreated)
                {
                    var data = await model.Value;

                    // do not allow files to be written simultaneorsly
                    lock (this)
                    {
                        // The whole model is serialized each time, so the file holds a full
                        // snapshot rather than only the changed entry.
                        var content = JsonConvert.SerializeObject(data);
                        File.WriteAllText(jsonPath, content);

                        if (Logger.IsEnabled(LogLevel.Trace)) { Logger.LogTrace("Saved the Placeholder data. {content}", content); }
                        else if (Logger.IsEnabled(LogLevel.Information)) { Logger.LogInformation("Saved the Placeholder data"); }
                    }
                }
            });
        }

        private Task<TModel> ReadFromDisk()
        {
            return Task.Run(() =>
            {
                // do not allow files to be read simultaneorsly
                lock (this) { return ReadFromDiskUnsafe(); }
            });
        }

        /// <summary>
        /// Returns None instead of throwing on malformed JSON, so the caller falls back to the
        /// default model.
        /// </summary>
        private Option<TModel> TryParseContent(string content)
        {
            try { return JsonConvert.DeserializeObject<TModel>(content); }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Error parsing JSON data");
                return Option<TModel>.None;
            }
        }

        private Option<string> TryReadContent()
        {
            if (!File.Exists(jsonPath))
            {
                Logger.LogInformation("File \"{file}\" was not found. Using Default model", jsonPath);
                return Option<string>.None;
            }

            try
            {
                return File.ReadAllText(jsonPath);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Error opening the JSON file");
                return Option<string>.None;
            }
        }

        /// <summary>
        /// A missing file, a read error or bad JSON each give None, which GetOrElse turns into
        /// DefaultModel; the Map step, and so the log entry, runs only after a successful parse.
        /// </summary>
        private TModel ReadFromDiskUnsafe()
        {
            try
            {
                var content = TryReadContent();
                return content
                    .Bind(TryParseContent)
                    .Map(result =>
                    {
                        if (Logger.IsEnabled(LogLevel.Trace))
                        {
                            Logger.LogTrace("Parsed the model data. {content}", content.Value);
                        }
                        else  if (Logger.IsEnabled(LogLevel.Information))
                        {
                            Logger.LogInformation("Parsed the model data");
                        }

                        return result;
                    })
                    .GetOrElse(DefaultModel);
            }
            catch (Exception ex)
            {
                Logger.LogCritical(ex, "Critical failure to parse the JSON file " + jsonPath + ". Trying to generate from DefaultModel.");
                return DefaultModel();
            }
        }
    }
}
