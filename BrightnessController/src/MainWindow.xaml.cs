/*
 * Main window that binds its view to one DisplayManager and turns the two brightness profiles
 * saved in Settings into hot keys. A pressed hot key sets every listed display to that profile's
 * percentage of its own brightness range. Apply saves the settings and rebuilds the hot keys.
 * Closing the window releases the hot keys first and then the display manager.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using BrightnessController.Properties;
using HotKeys;

namespace BrightnessController
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        private readonly DisplayManager displayManager = new DisplayManager();
        /// <summary>
        /// Hot keys this window owns; each is disposed and the list cleared before a new set is
        /// registered and when the window closes.
        /// </summary>
        private readonly List<HotKey> hotKeys = new List<HotKey>();

        public MainWindow()
        {
            InitializeComponent();
            // The display manager is the binding source for the window's controls, so it must be
            // set before any binding is evaluated against it.
            DataContext = displayManager;
            RegisterHotKeys();
        }

        /// <summary>
        /// Replaces the profiles' hot keys with one for each profile whose hot key is enabled.
        /// </summary>
        private void RegisterHotKeys()
        {
            // Releasing the old keys first keeps Apply from stacking a second key and handler for
            // a profile on top of the first.
            DisposeHotKeys();
            RegisterHotKey(Settings.Default.Profile1HotKey, Settings.Default.Profile1Brightness);
            RegisterHotKey(Settings.Default.Profile2HotKey, Settings.Default.Profile2Brightness);
        }

        private void RegisterHotKey(HotKeyDescription description, int brightnessPercent)
        {
            if (!description.Enabled)
            {
                return;
            }

            try
            {
                var hotKey = new HotKey(description.ModifierKeys, description.Key);
                // The percentage is captured now, so a changed profile brightness only applies
                // after Apply registers the keys again.
                hotKey.HotKeyPressed += (sender, e) => SetBrightness(brightnessPercent);
                hotKeys.Add(hotKey);
            }
            catch (ApplicationException ex)
            {
                // A key that can't be registered is reported in a dialog and skipped; the other
                // profile's key is still tried.
                new ErrorWindow().ShowDialog(ex.Message);
            }
        }

        private void SetBrightness(int brightnessPercent)
        {
            foreach (var display in displayManager.CinemaDisplays)
            {
                // Multiplying before dividing keeps precision: at 50 percent, a range of 0 to 1023
                // gives 0 + 1023 * 50 / 100 = 511, with integer division dropping the fraction.
                display.Brightness = display.MinimumBrightnessValue +
                    (display.MaximumBrightnessValue - display.MinimumBrightnessValue) * brightnessPercent / 100;
            }
        }

        private void DisposeHotKeys()
        {
            foreach (var hotKey in hotKeys)
            {
                hotKey.Dispose();
            }
            hotKeys.Clear();
        }

        private void ApplyButton_Click(object sender, RoutedEventArgs e)
        {
            Settings.Default.Save();
            RegisterHotKeys();
        }

        private void TurnOffButton_Click(object sender, RoutedEventArgs e)
        {
            DisplayPowerController.TurnOffDisplay();
        }

        private void HidInfoButton_Click(object sender, RoutedEventArgs e)
        {
            new HidInfoWindow(this).Show();
        }

        private void DonateButton_Click(object sender, RoutedEventArgs e)
        {
            new DonateWindow(this).ShowDialog();
        }

        protected override void OnClosed(EventArgs e)
        {
            // Hot keys go first, so none can fire into a display manager that is already disposed.
            DisposeHotKeys();
            displayManager.Dispose();
            base.OnClosed(e);
        }
    }
}
