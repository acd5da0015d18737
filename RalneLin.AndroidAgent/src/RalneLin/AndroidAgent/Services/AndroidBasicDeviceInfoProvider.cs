using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using RalneLin.Agent.Core.Infrastructure;
using RalneLin.Agent.Core.Services;
using RalneLin.Common;
using RalneLin.Models.Displays;

namespace RalneLin.AndroidAgent.Services;

/// <summary>
/// The device's figures through .NET calls that also work on Android: the runtime's view of the
/// OS, the GC's memory info, the disk of the Data folder and the sizes of the agent's folders.
/// Android has no virtual memory figures to report, so those stay null.
/// </summary>
public class AndroidBasicDeviceInfoProvider : BasicDeviceInfoProvider
{
    readonly ApplicationDirectories directories;

    long? totalPhysicalMemory;
    long? freePhysicalMemory;
    long? memoryUsedByAgent;
    long? totalDiskSpace;
    long? freeDiskSpace;
    long? agentDataDiskSpace;
    long? agentLogsDiskSpace;

    public AndroidBasicDeviceInfoProvider(ApplicationDirectories directories)
    {
        this.directories = directories;
    }

    public override DisplayOS OperatingSystem => DisplayOS.Android;

    public override string OsFullName => RuntimeInformation.OSDescription;

    public override string OsVersion => Environment.OSVersion.Version.ToString();

    public override string AgentVersion => typeof(AndroidBasicDeviceInfoProvider).Assembly.GetName().Version!.ToString();

    public override long? TotalPhysicalMemory => totalPhysicalMemory;

    public override long? FreePhysicalMemory => freePhysicalMemory;

    public override long? TotalVirtualMemory => null;

    public override long? FreeVirtualMemory => null;

    public override long? MemoryUsedByAgent => memoryUsedByAgent;

    public override long? TotalDiskSpace => totalDiskSpace;

    public override long? FreeDiskSpace => freeDiskSpace;

    public override long? AgentDataDiskSpace => agentDataDiskSpace;

    public override long? AgentLogsDiskSpace => agentLogsDiskSpace;

    /// <summary>
    /// Walking the folders can take a while, so the sampling runs off the caller's thread.
    /// </summary>
    protected override Task Refresh()
    {
        return Task.Run(() =>
        {
            var memory = GC.GetGCMemoryInfo();
            totalPhysicalMemory = memory.TotalAvailableMemoryBytes;
            freePhysicalMemory = memory.TotalAvailableMemoryBytes - memory.MemoryLoadBytes;
            memoryUsedByAgent = Environment.WorkingSet;

            var drive = new DriveInfo(directories.Data);
            totalDiskSpace = drive.TotalSize;
            freeDiskSpace = drive.AvailableFreeSpace;

            agentDataDiskSpace = new DirectoryInfo(directories.Data).GetTotalFolderSize();
            agentLogsDiskSpace = new DirectoryInfo(directories.Logs).GetTotalFolderSize();
        });
    }
}
