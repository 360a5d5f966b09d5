// Stand-in for the HID library: where a device of SimulatedDevice.cs is found.
namespace HidLib
{
    public class HidPathInfo
    {
        public HidPathInfo(string path, int vendorId, int productId)
        {
            Path = path;
            VendorId = vendorId;
            ProductId = productId;
        }

        public string Path { get; private set; }

        public int VendorId { get; private set; }

        public int ProductId { get; private set; }
    }
}
