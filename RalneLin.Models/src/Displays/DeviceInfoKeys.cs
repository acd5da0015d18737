/*
 * Collects the string keys used to name device information entries, such as OS, memory, disk,
 * agent, network and Android hardware details. Because they are const, each value is copied into
 * calling assemblies at compile time, so changing one means rebuilding those assemblies.
 */
namespace RalneLin.Models.Displays
{
    public static class DeviceInfoKeys
    {
        public const string OS = "os";
        public const string Memory = "memory";
        /// <summary>
        /// The key is "virtual", not the constant's name.
        /// </summary>
        public const string VirtualMemory = "virtual";
        public const string DiskSpace = "diskSpace";
        public const string DotNetV45 = "dotnetV45";
        public const string AndroidInfo = "android";
        public const string Client = "client";
        public const string Version = "version";
        public const string Name = "name";
        public const string FullName = "fullName";
        public const string Total = "total";
        public const string Free = "free";
        /// <summary>
        /// MainAgent maps to "agent", and AgentData and AgentLogs map to "data" and "logs";
        /// constant names and key values differ, so match payloads by value.
        /// </summary>
        public const string MainAgent = "agent";
        public const string AgentData = "data";
        public const string AgentLogs = "logs";
        public const string Release = "release";
        public const string ServicePack = "servicePack";
        public const string Is64Bit = "is64Bit";
        public const string Uri = "uri";
        public const string IpAddress = "ipAddress";
        public const string Port = "port";
        public const string UserAgent = "userAgent";
        public const string Fingerprint = "fingerprint";
        public const string Hardware = "hardware";
        public const string Manufacturer = "manufacturer";
        public const string Model = "model";
        public const string CpuAbi = "cpuAbi";
        public const string CpuAbi2 = "cpuAbi2";
        public const string Device = "device";
        public const string Bootloader = "bootloader";
        public const string Board = "board";
        public const string Sdk = "sdk";
    }
}
