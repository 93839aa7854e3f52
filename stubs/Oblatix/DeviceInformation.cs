// Stand-in for the maker's device information reader.
namespace Oblatix.ManicTime.Shared.DeviceInformation
{
    public interface IDeviceInfoReader
    {
    }

    public class DeviceInfoReader : IDeviceInfoReader
    {
    }
}
