/*
 * A donation dialog that can be owned by a parent window; its button saves the application
 * settings and then closes the dialog.
 */
using System.Windows;
using System.Windows.Controls;
using BrightnessController.Interop;
using Hardcodet.Wpf.TaskbarNotification;
using BrightnessController.Properties;

namespace BrightnessController
{
    /// <summary>
    /// Interaction logic for DonateWindow.xaml
    /// </summary>
    public partial class DonateWindow : Window
    {
        public DonateWindow()
        {
            InitializeComponent();
        }

        public DonateWindow(Window parent)
            : this()
        {
            // The owner is set only for a parent that is loaded; otherwise the dialog opens
            // without an owner.
            if (parent != null && parent.IsLoaded)
            {
                this.Owner = parent;
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Settings.Default.Save();
            this.Close();
        }
    }
}
