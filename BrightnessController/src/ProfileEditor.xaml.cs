/*
 * An editing control that exposes a hot key description and a brightness value as dependency
 * properties, so that hosting XAML can bind profile settings to it.
 */
using System.Windows;
using System.Windows.Controls;
using BrightnessController;
using BrightnessController.Interop;
using Hardcodet.Wpf.TaskbarNotification;
using Microsoft.Win32;
using BrightnessController.Properties;
using System.ComponentModel;
using HotKeys;

namespace BrightnessController
{
    /// <summary>
    /// Interaction logic for ProfileEditor.xaml
    /// </summary>
    public partial class ProfileEditor : UserControl
    {
        /// <summary>
        /// Registered under the name "HotKeyDescription" to match the CLR property, so bindings
        /// resolve to it; with no metadata given, its default is null.
        /// </summary>
        public static DependencyProperty HotKeyProperty =
            DependencyProperty.Register("HotKeyDescription", typeof(HotKeyDescription), typeof(ProfileEditor));

        [System.ComponentModel.Category("Common Properties")]
        public HotKeyDescription HotKeyDescription
        {
            get
            {
                return (HotKeyDescription)GetValue(HotKeyProperty);
            }
            set
            {
                SetValue(HotKeyProperty, value);
            }
        }

        /// <summary>
        /// Two-way binding is the default, so a binding to ProfileBrightness writes edits back to
        /// its source without setting a mode; the default value is 0.
        /// </summary>
        public static DependencyProperty ProfileBrightnessProperty =
            DependencyProperty.Register("ProfileBrightness", typeof(int), typeof(ProfileEditor), new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        [System.ComponentModel.Category("Common Properties")]
        public int ProfileBrightness
        {
            get
            {
                return (int)GetValue(ProfileBrightnessProperty);
            }
            set
            {
                SetValue(ProfileBrightnessProperty, value);
            }
        }

        public ProfileEditor()
        {
            InitializeComponent();
        }
    }
}
