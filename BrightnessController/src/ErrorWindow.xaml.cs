/*
 * An error dialog that shows a given message in its text box, opens modally and closes from its
 * button.
 */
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
    /// Interaction logic for ErrorWindow.xaml
    /// </summary>
    public partial class ErrorWindow : Window
    {
        public ErrorWindow()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// The text is filled in before the base ShowDialog blocks; because the button closes
        /// without setting DialogResult, closing that way returns false.
        /// </summary>
        public bool? ShowDialog(string errorMessage)
        {
            this.errorTextBox.Text = errorMessage;
            return this.ShowDialog();
        }
    }
}
