/*
 * Message types sent through IMessageDispatcher. Each is an immutable carrier filled by its
 * constructor, and StartHttpServer and StopHttpServer carry nothing, acting as bare signals.
 * Handlers are found by the type argument of Dispatch, so each class is its own channel.
 */
using RalneLin.Agent.Core.Model;
using RalneLin.Models.Displays;
using RalneLin.Models.Placeholders;

namespace RalneLin.Agent.Core.Infrastructure.Messaging.Actions
{
    public class HttpServerStatusChanged
    {
        public HttpServerStatusChanged(bool isRunning)
        {
            IsRunning = isRunning;
        }

        public bool IsRunning { get; }
    }

    public class DisplayInfoChanged
    {
        public DisplayInfoChanged(DisplayInfo info)
        {
            Info = info;
        }

        public DisplayInfo Info { get; }
    }

    public class StartHttpServer
    {
    }

    public class StopHttpServer
    {
    }

    public class DownloadCompletedAction
    {
        /// <summary>
        /// IoC's handler reads Item.State as a short duration when Item.Path is Placeholders.
        /// </summary>
        public DownloadCompletedAction(IDownloadItem item)
        {
            Item = item;
        }

        public IDownloadItem Item { get; }
    }

    public class PrintRequestedAction
    {
        /// <summary>
        /// Duration is in seconds; the handler converts it with
        /// AdvertisementDurationHelpers.FromSeconds.
        /// </summary>
        public PrintRequestedAction(short duration, TemplateType type, string version)
        {
            Duration = duration;
            Type = type;
            Version = version;
        }

        public short Duration { get; }
        public TemplateType Type { get; }
        public string Version { get; }
    }

    public class PlaceholderMissingAction
    {
        public PlaceholderMissingAction(short duration, PlaceholderViewModel placeholder)
        {
            Duration = duration;
            Placeholder = placeholder;
        }

        public short Duration { get; }
        public PlaceholderViewModel Placeholder { get; }
    }
}
