// Stand-in for the HID library and the USB devices behind it, which can't be had here.
// SimulatedDevice is a device on an in-memory bus: plugging, unplugging, busy devices,
// feature reports and input reports are all simulated here, with no canned values.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace HidLib
{
    /// <summary>
    /// A simulated HID device. Devices named in the environment variable HIDLIB_DEVICES
    /// (comma-separated hex product ids of vendor 0x05ac) are plugged when the stand-in is first used.
    /// </summary>
    public class SimulatedDevice
    {
        static readonly object busLock = new object();
        static readonly List<SimulatedDevice> pluggedDevices = new List<SimulatedDevice>();
        static readonly List<HidDeviceManager> managers = new List<HidDeviceManager>();
        static int pluggedCount;

        readonly Dictionary<byte, byte[]> featureReports = new Dictionary<byte, byte[]>();
        readonly List<HidDevice> openDevices = new List<HidDevice>();

        static SimulatedDevice()
        {
            string names = Environment.GetEnvironmentVariable("HIDLIB_DEVICES");
            if (string.IsNullOrWhiteSpace(names))
            {
                return;
            }

            foreach (string name in names.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                Plug(0x05ac, int.Parse(name.Trim(), NumberStyles.HexNumber));
            }
        }

        SimulatedDevice(int vendorId, int productId, string path)
        {
            VendorId = vendorId;
            ProductId = productId;
            Path = path;
        }

        public int VendorId { get; private set; }

        public int ProductId { get; private set; }

        public string Path { get; private set; }

        /// <summary>
        /// While true, another program holds the device and opening it fails.
        /// </summary>
        public bool InUse { get; set; }

        /// <summary>
        /// Plugs a new device in; every live HidDeviceManager raises NewDeviceArrived.
        /// </summary>
        public static SimulatedDevice Plug(int vendorId, int productId)
        {
            SimulatedDevice device;
            HidDeviceManager[] listeners;
            lock (busLock)
            {
                pluggedCount++;
                string path = string.Format(CultureInfo.InvariantCulture,
                    @"\\?\hid#vid_{0:x4}&pid_{1:x4}#{2}", vendorId, productId, pluggedCount);
                device = new SimulatedDevice(vendorId, productId, path);
                pluggedDevices.Add(device);
                listeners = managers.ToArray();
            }

            foreach (var manager in listeners)
            {
                manager.OnNewDeviceArrived();
            }
            return device;
        }

        /// <summary>
        /// Unplugs the device: it leaves enumerations and each HidDevice open on it raises DeviceRemoved.
        /// </summary>
        public void Unplug()
        {
            lock (busLock)
            {
                pluggedDevices.Remove(this);
            }

            foreach (var hidDevice in OpenDevices())
            {
                hidDevice.OnDeviceRemoved();
            }
        }

        /// <summary>
        /// Stores a feature report under its first byte, the report id, as the device itself would.
        /// </summary>
        public void SetFeature(byte[] report)
        {
            lock (busLock)
            {
                featureReports[report[0]] = (byte[])report.Clone();
            }
        }

        /// <summary>
        /// The stored feature report with that id, or null when there is none.
        /// </summary>
        public byte[] GetFeature(byte reportId)
        {
            lock (busLock)
            {
                byte[] report;
                return featureReports.TryGetValue(reportId, out report) ? (byte[])report.Clone() : null;
            }
        }

        /// <summary>
        /// Sends an input report, as the device does when it changes by itself, to each HidDevice open on it.
        /// </summary>
        public void SendReport(byte[] report)
        {
            foreach (var hidDevice in OpenDevices())
            {
                hidDevice.OnReportReceived((byte[])report.Clone());
            }
        }

        HidDevice[] OpenDevices()
        {
            lock (busLock)
            {
                return openDevices.ToArray();
            }
        }

        internal static void AddManager(HidDeviceManager manager)
        {
            lock (busLock)
            {
                managers.Add(manager);
            }
        }

        internal static void RemoveManager(HidDeviceManager manager)
        {
            lock (busLock)
            {
                managers.Remove(manager);
            }
        }

        internal static List<HidPathInfo> Enumerate(int vendorId, int[] productIds)
        {
            lock (busLock)
            {
                return pluggedDevices
                    .Where(d => d.VendorId == vendorId && (productIds == null || productIds.Contains(d.ProductId)))
                    .Select(d => new HidPathInfo(d.Path, d.VendorId, d.ProductId))
                    .ToList();
            }
        }

        /// <summary>
        /// Opens the plugged device at that path for the HidDevice, or throws HidDeviceException.
        /// </summary>
        internal static SimulatedDevice Open(HidDevice hidDevice, string path)
        {
            lock (busLock)
            {
                var device = pluggedDevices.FirstOrDefault(d => d.Path == path);
                if (device == null)
                {
                    throw new HidDeviceException("No HID device at " + path);
                }
                if (device.InUse)
                {
                    throw new HidDeviceException("The HID device at " + path + " is in use");
                }
                device.openDevices.Add(hidDevice);
                return device;
            }
        }

        internal void Close(HidDevice hidDevice)
        {
            lock (busLock)
            {
                openDevices.Remove(hidDevice);
            }
        }
    }
}
