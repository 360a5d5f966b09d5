// Stand-in for the HID library: what a device of SimulatedDevice.cs says of itself, serializable as XML.
namespace HidLib
{
    public class HidDeviceInfo
    {
        public string Path { get; set; }

        public int VendorId { get; set; }

        public int ProductId { get; set; }
    }
}
