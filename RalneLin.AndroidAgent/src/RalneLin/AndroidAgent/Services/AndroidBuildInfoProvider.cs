using System.Threading.Tasks;
using Android.OS;
using Newtonsoft.Json.Linq;
using RalneLin.Agent.Core.Infrastructure;
using RalneLin.Models.Displays;

namespace RalneLin.AndroidAgent.Services;

/// <summary>
/// Reports the device's Build (the Android release and SDK, the maker, model and hardware) under
/// the "android" key of the ping's device info.
/// </summary>
public class AndroidBuildInfoProvider : IDeviceInfoProvider
{
    public Task<JObject> GetInfo()
    {
        return Task.FromResult(new JObject
        {
            [DeviceInfoKeys.AndroidInfo] = new JObject
            {
                [DeviceInfoKeys.Release] = Build.VERSION.Release,
                [DeviceInfoKeys.Sdk] = (int)Build.VERSION.SdkInt,
                [DeviceInfoKeys.Fingerprint] = Build.Fingerprint,
                [DeviceInfoKeys.Hardware] = Build.Hardware,
                [DeviceInfoKeys.Manufacturer] = Build.Manufacturer,
                [DeviceInfoKeys.Model] = Build.Model,
                [DeviceInfoKeys.CpuAbi] = Build.CpuAbi,
                [DeviceInfoKeys.CpuAbi2] = Build.CpuAbi2,
                [DeviceInfoKeys.Device] = Build.Device,
                [DeviceInfoKeys.Bootloader] = Build.Bootloader,
                [DeviceInfoKeys.Board] = Build.Board,
            }
        });
    }
}
