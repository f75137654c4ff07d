/*
 * Holds a device token with its device type id, AppType, app version and device info.
 */
namespace Rensaria.Services.Internals
{
    public class RegisterDeviceTokenBindingModel
    {
        public string Token { get; set; }

        public string DeviceTypeId { get; set; }

        public AppType AppType { get; set; }

        public string AppVersion { get; set; }

        public string DeviceInfo { get; set; }
    }
}
