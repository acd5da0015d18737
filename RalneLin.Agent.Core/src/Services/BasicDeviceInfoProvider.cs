/*
 * Builds a nested JSON snapshot of the device's operating system, agent version, memory and disk
 * figures. A subclass supplies each value through the abstract properties and updates them in
 * Refresh. GetInfo awaits Refresh first and only then reads the properties, so the snapshot shows
 * the state right after that refresh.
 */
using RalneLin.Agent.Core.Infrastructure;
using RalneLin.Models.Displays;
using Newtonsoft.Json.Linq;
using System.Threading.Tasks;

namespace RalneLin.Agent.Core.Services
{
    public abstract class BasicDeviceInfoProvider : IDeviceInfoProvider
    {
        public abstract DisplayOS OperatingSystem { get; }

        public abstract string OsFullName { get; }

        public abstract string OsVersion { get; }

        public abstract string AgentVersion { get; }

        public abstract long? TotalPhysicalMemory { get; }

        public abstract long? FreePhysicalMemory { get; }

        public abstract long? TotalVirtualMemory { get; }

        public abstract long? FreeVirtualMemory { get; }

        public abstract long? MemoryUsedByAgent { get; }

        public abstract long? TotalDiskSpace { get; }

        public abstract long? FreeDiskSpace { get; }

        public abstract long? AgentDataDiskSpace { get; }

        public abstract long? AgentLogsDiskSpace { get; }

        /// <summary>
        /// Several key constants appear more than once: Version is used under both the OS and
        /// MainAgent objects, and MainAgent is both a top-level object and the agent's memory
        /// figure inside Memory. A null property still writes its key, with a JSON null value.
        /// </summary>
        public async Task<JObject> GetInfo()
        {
            // Must complete before any property is read. Otherwise the object would hold values
            // left from the previous call.
            await Refresh();

            return new JObject
            {
                [DeviceInfoKeys.OS] = new JObject
                {
                    [DeviceInfoKeys.Name] = OperatingSystem.ToString(),
                    [DeviceInfoKeys.FullName] = OsFullName,
                    [DeviceInfoKeys.Version] = OsVersion,
                },
                [DeviceInfoKeys.MainAgent] = new JObject
                {
                    [DeviceInfoKeys.Version] = AgentVersion,
                },
                [DeviceInfoKeys.Memory] = new JObject
                {
                    [DeviceInfoKeys.Total] = TotalPhysicalMemory,
                    [DeviceInfoKeys.Free] = FreePhysicalMemory,
                    [DeviceInfoKeys.VirtualMemory] = new JObject
                    {
                        [DeviceInfoKeys.Total] = TotalVirtualMemory,
                        [DeviceInfoKeys.Free] = FreeVirtualMemory
                    },
                    [DeviceInfoKeys.MainAgent] = MemoryUsedByAgent,
                },
                [DeviceInfoKeys.DiskSpace] = new JObject
                {
                    [DeviceInfoKeys.Total] = TotalDiskSpace,
                    [DeviceInfoKeys.Free] = FreeDiskSpace,
                    [DeviceInfoKeys.AgentData] = AgentDataDiskSpace,
                    [DeviceInfoKeys.AgentLogs] = AgentLogsDiskSpace,
                },
            };
        }

        /// <summary>
        /// Implementations should gather fresh readings here so the abstract properties return
        /// current values when GetInfo reads them.
        /// </summary>
        protected abstract Task Refresh();
    }
}
