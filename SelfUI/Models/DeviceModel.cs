/*
 * Pairs a device name with its GROUP_TYPES group.
 */
using SelfUI.Enums;

namespace SelfUI.Models
{
    public class DeviceModel
    {
        public string DeviceName { get; set; }
        public GROUP_TYPES Group { get; set; }
    }
}
