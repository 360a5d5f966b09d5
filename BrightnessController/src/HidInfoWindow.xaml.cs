/*
 * Collects descriptors for the HID devices with vendor ID 0x05ac when the window loads and shows
 * them as XML text. Each device is opened and initialized briefly to read its info and is then
 * disposed. Devices that fail to initialize are left out of the listing.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using BrightnessController.Interop;
using Hardcodet.Wpf.TaskbarNotification;
using BrightnessController.Properties;
using System.Xml.Serialization;
using HidLib;
using System.IO;

namespace BrightnessController
{
    /// <summary>
    /// Interaction logic for HidInfoWindow.xaml
    /// </summary>
    public partial class HidInfoWindow : Window
    {
        public HidInfoWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The owner is set only for a parent that is loaded; otherwise the window opens without an
        /// owner.
        /// </summary>
        public HidInfoWindow(Window parent)
            : this()
        {
            if (parent != null && parent.IsLoaded)
            {
                this.Owner = parent;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Get all HID descriptors
            HidDeviceManager hidDeviceManager = new HidDeviceManager();
            // No product-ID filter is applied here, so every device with this vendor ID is listed,
            // not only the ones the display manager drives.
            var devicePathInfos = hidDeviceManager.EnumerateHidDevices(0x05ac);

            List<HidDeviceInfo> hidInfos = new List<HidDeviceInfo>();

            foreach (var pathInfo in devicePathInfos)
            {
                // The using block disposes each device whether or not Initialize succeeds.
                using (var hidDevice = new HidDevice(pathInfo))
                {

                    // A device that throws HidDeviceException is skipped, so the list holds only
                    // devices whose info could be read.
                    try
                    {
                        hidDevice.Initialize();
                        hidInfos.Add(hidDevice.HidDeviceInfo);
                    }
                    catch (HidDeviceException)
                    {
                    }
                }
            }

            using (StringWriter sw = new StringWriter())
            {
                // The whole list is serialized in one pass; an empty list still yields a root
                // element with no entries.
                XmlSerializer serializer = new XmlSerializer(typeof(List<HidDeviceInfo>));
                serializer.Serialize(sw, hidInfos);

                this.hidInfoTextBox.Text = sw.ToString();
            }
        }
    }
}
