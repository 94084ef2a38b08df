/*
 * Lists the supported e-book device types; only Kindle is present.
 */
namespace Kindler.Devices
{
    public enum eBookDeviceType : byte
    {
        Kindle
    }
}
