/*
 * A donation control whose button opens a fixed donation web address; failures while loading its
 * image are ignored.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using BrightnessController;
using BrightnessController.Interop;
using Hardcodet.Wpf.TaskbarNotification;
using Microsoft.Win32;
using BrightnessController.Properties;

namespace BrightnessController
{
    /// <summary>
    /// Interaction logic for DonationControl.xaml
    /// </summary>
    public partial class DonationControl : UserControl
    {
        public DonationControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A failed image load is accepted with no action.
        /// </summary>
        private void Image_ImageFailed(object sender, ExceptionRoutedEventArgs e)
        {
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Process.Start hands the address to the shell, which opens it with the default
            // handler for web links.
            System.Diagnostics.Process.Start(new ProcessStartInfo("https://www.paypal.com/cgi-bin/webscr?cmd=_donations&business=DONATION_BUSINESS_ID&lc=US&item_name=Alex%20Example&item_number=Brightness%20Controller%20Donate&currency_code=USD&bn=PP%2dDonationsBF%3abtn_donateCC_LG%2egif%3aNonHosted"));
        }
    }
}
