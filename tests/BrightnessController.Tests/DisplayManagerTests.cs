/*
 * Tests DisplayManager against HID devices plugged on the static SimulatedDevice bus. They check
 * which models it finds, how brightness and automatic brightness map to feature reports, and how
 * input reports from the monitor are followed. They also cover unplugging, busy devices and
 * standby. Each test plugs devices through Plug, which records them, and keeps its manager in a
 * field. Dispose then releases the manager and unplugs every recorded device, so the next test
 * starts with an empty bus. PumpDispatcher runs the current dispatcher for a fixed time, so timers
 * the manager starts can fire.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using BrightnessController.Displays;
using HidLib;
using Xunit;

// The simulated bus is static: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BrightnessController.Tests
{
    public class DisplayManagerTests : IDisposable
    {
        const int Apple = 0x05ac;
        /// <summary>
        /// Start of the manager's error message when no display is listed.
        /// </summary>
        const string NotDetected = "Unable to detect any Apple Display";

        readonly List<SimulatedDevice> plugged = new List<SimulatedDevice>();
        DisplayManager manager;

        /// <summary>
        /// Plugs an Apple device with the given product id, stores each report under its first byte
        /// as the values the display reads when opened, and records the device for Dispose.
        /// </summary>
        SimulatedDevice Plug(int productId, params byte[][] featureReports)
        {
            var device = SimulatedDevice.Plug(Apple, productId);
            foreach (var report in featureReports)
            {
                device.SetFeature(report);
            }
            plugged.Add(device);
            return device;
        }

        /// <summary>
        /// The manager is disposed first, then each device recorded by Plug is unplugged, so no
        /// device from this test stays on the static bus.
        /// </summary>
        public void Dispose()
        {
            if (manager != null)
            {
                manager.Dispose();
            }
            foreach (var device in plugged)
            {
                device.Unplug();
            }
        }

        /// <summary>
        /// Runs a nested dispatcher frame on this thread until the timer ends it, so dispatcher
        /// timers queued meanwhile, such as a delayed retry, get their ticks; without pumping,
        /// nothing queued on the dispatcher would run during the test.
        /// </summary>
        static void PumpDispatcher(TimeSpan time)
        {
            var frame = new DispatcherFrame();
            var timer = new DispatcherTimer { Interval = time };
            timer.Tick += (sender, e) =>
            {
                timer.Stop();
                frame.Continue = false;
            };
            timer.Start();
            Dispatcher.PushFrame(frame);
        }

        [Fact]
        public void FindsEachAppleDisplayOnceWithItsModel()
        {
            manager = new DisplayManager();
            Assert.Empty(manager.CinemaDisplays);
            Assert.StartsWith(NotDetected, manager.ErrorMessage);

            // These devices arrive after the manager exists, so they must be picked up on arrival;
            // 0x1234 is not a known model, and the 0x046d device has another vendor id and is
            // unplugged at once.
            Plug(0x9227);
            Plug(0x9226);
            Plug(0x1234);
            Plug(0x921e);
            SimulatedDevice.Plug(0x046d, 0x9227).Unplug();

            // Displays are listed in plug order and each only once, although every plug raises a
            // new arrival; the type follows the product id: 0x9227, 0x9226 and 0x921e.
            Assert.Equal(new[] { typeof(ThunderboltDisplay27), typeof(CinemaDisplay27), typeof(CinemaDisplay24) },
                manager.CinemaDisplays.Select(d => d.GetType()));
            Assert.False(manager.HasErrorMessage);
            Assert.Equal(plugged.Where(d => d.ProductId != 0x1234).Select(d => d.Path),
                manager.CinemaDisplays.Select(d => d.HidDeviceInfo.Path));
        }

        /// <summary>
        /// Report 0x10 holds brightness little-endian after the id: 0x00, 0x90 reads as 0x9000 =
        /// 36864, and 300 is sent as 0x2C, 0x01; the 0x921e model uses only the byte after the id,
        /// so 0xC8, 0x01 reads 200, and 300 is clamped to its maximum 255, sent as 0xFF, 0x00.
        /// </summary>
        [Theory]
        [InlineData(0x9227, new byte[] { 0x10, 0x00, 0x90 }, 36864, 65535, new byte[] { 0x10, 0x2C, 0x01 }, new byte[] { 0x10, 0xFF, 0xFF })]
        [InlineData(0x9226, new byte[] { 0x10, 0x2C, 0x01 }, 300, 1023, new byte[] { 0x10, 0x2C, 0x01 }, new byte[] { 0x10, 0xFF, 0x03 })]
        [InlineData(0x921e, new byte[] { 0x10, 0xC8, 0x01 }, 200, 255, new byte[] { 0x10, 0xFF, 0x00 }, new byte[] { 0x10, 0xFF, 0x00 })]
        public void SetsBrightnessAsTheModelsFeatureReport(int productId, byte[] atOpen, int readAtOpen, int maximum,
            byte[] sentFor300, byte[] sentForMaximum)
        {
            var device = Plug(productId, atOpen);
            manager = new DisplayManager();
            var display = manager.CinemaDisplays.Single();
            Assert.Equal(readAtOpen, display.Brightness);
            Assert.Equal(maximum, display.MaximumBrightnessValue);

            display.Brightness = 300;
            Assert.Equal(sentFor300, device.GetFeature(0x10).Take(3));

            // Out-of-range values are clamped before sending: 70000 becomes the model's maximum,
            // and -5 becomes 0.
            display.Brightness = 70000;
            Assert.Equal(maximum, display.Brightness);
            Assert.Equal(sentForMaximum, device.GetFeature(0x10).Take(3));

            display.Brightness = -5;
            Assert.Equal(0, display.Brightness);
            Assert.Equal(new byte[] { 0x10, 0, 0 }, device.GetFeature(0x10).Take(3));
        }

        [Fact]
        public void SwitchesAutomaticBrightnessOnTheTwo27InchModelsOnly()
        {
            // Report 0x66 holds automatic brightness, with 0x02 for on and 0x01 for off.
            var thunderbolt = Plug(0x9227, new byte[] { 0x66, 0x02 });
            var cinema27 = Plug(0x9226, new byte[] { 0x66, 0x01 });
            var cinema24 = Plug(0x921e);
            manager = new DisplayManager();
            var displays = manager.CinemaDisplays;

            Assert.True(displays[0].AutoBrightness);
            Assert.False(displays[1].AutoBrightness);
            Assert.True(displays[0].AutoBrightnessSupported && displays[1].AutoBrightnessSupported);
            Assert.False(displays[2].AutoBrightnessSupported);

            displays[0].AutoBrightness = false;
            displays[1].AutoBrightness = true;
            // The 24-inch model doesn't support it, so setting it sends nothing and no 0x66 report
            // appears.
            displays[2].AutoBrightness = true;
            Assert.Equal(new byte[] { 0x66, 0x01 }, thunderbolt.GetFeature(0x66).Take(2));
            Assert.Equal(new byte[] { 0x66, 0x02 }, cinema27.GetFeature(0x66).Take(2));
            Assert.Null(cinema24.GetFeature(0x66));
        }

        [Fact]
        public void FollowsBrightnessChangedAtTheMonitorWithoutEchoingIt()
        {
            var thunderbolt = Plug(0x9227);
            var cinema27 = Plug(0x9226);
            manager = new DisplayManager();
            var changed = new List<string>();
            manager.CinemaDisplays[0].PropertyChanged += (sender, e) => changed.Add(e.PropertyName);

            // Input reports carry brightness in the same little-endian form: 0x00, 0xA0 is 40960,
            // and 0x00, 0x08 is 2048, which the model with maximum 1023 holds as 1023.
            thunderbolt.SendReport(new byte[] { 0x10, 0x00, 0xA0 });
            cinema27.SendReport(new byte[] { 0x10, 0x00, 0x08 });

            Assert.Equal(40960, manager.CinemaDisplays[0].Brightness);
            Assert.Equal(1023, manager.CinemaDisplays[1].Brightness);
            // One change notification and no 0x10 report written back show that the value was
            // taken in without being echoed to the monitor.
            Assert.Equal(new[] { "Brightness" }, changed);
            Assert.Null(thunderbolt.GetFeature(0x10));
            Assert.Null(cinema27.GetFeature(0x10));

            // Once the report is handled, a change made here is sent again.
            manager.CinemaDisplays[0].Brightness = 5;
            Assert.Equal(new byte[] { 0x10, 5, 0 }, thunderbolt.GetFeature(0x10).Take(3));
        }

        [Fact]
        public void UnpluggedDisplayLeavesTheListAndIsClosed()
        {
            var first = Plug(0x9227);
            var second = Plug(0x9226);
            manager = new DisplayManager();
            var removed = manager.CinemaDisplays[0];

            // The remaining display stays listed, and no error is set while one is still there.
            first.Unplug();
            Assert.Equal(second.Path, manager.CinemaDisplays.Single().HidDeviceInfo.Path);
            Assert.False(manager.HasErrorMessage);

            // A closed display reaches the device no more.
            removed.Brightness = 5;
            Assert.Null(first.GetFeature(0x10));

            // Losing the last display brings back the not-detected message.
            second.Unplug();
            Assert.Empty(manager.CinemaDisplays);
            Assert.StartsWith(NotDetected, manager.ErrorMessage);
        }

        [Fact]
        public void BusyDisplayIsRetriedEachSecondUntilItOpens()
        {
            var device = Plug(0x9226, new byte[] { 0x10, 0x2C, 0x01 });
            // A device in use is still listed, but it is not connected and carries an open error.
            device.InUse = true;
            manager = new DisplayManager();
            var display = manager.CinemaDisplays.Single();
            Assert.StartsWith("Unable to open", display.ErrorMessage);
            Assert.False(display.Connected);

            // 1300 ms allows at least one retry, which fails again while the device is busy.
            PumpDispatcher(TimeSpan.FromMilliseconds(1300));
            Assert.StartsWith("Unable to open", display.ErrorMessage);

            device.InUse = false;
            // Once the device is free, the next retry opens it and reads the stored 0x2C, 0x01 as
            // 300.
            PumpDispatcher(TimeSpan.FromMilliseconds(1300));
            Assert.True(display.Connected);
            Assert.False(display.HasErrorMessage);
            Assert.Equal(300, display.Brightness);
        }

        [Fact]
        public void StandbyReleasesTheDisplaysAndResumeFindsThemAgain()
        {
            var device = Plug(0x9227);
            manager = new DisplayManager();
            var before = manager.CinemaDisplays.Single();

            // Suspend empties the list, and the released display no longer reaches its device.
            manager.Suspend();
            Assert.Empty(manager.CinemaDisplays);
            Assert.Equal("Brightness Controller in standby.", manager.ErrorMessage);
            before.Brightness = 5;
            Assert.Null(device.GetFeature(0x10));

            // A device arriving in standby is not picked up; Resume enumerates again and then
            // finds both.
            Plug(0x9226);
            Assert.Empty(manager.CinemaDisplays);

            manager.Resume();
            Assert.Equal(2, manager.CinemaDisplays.Count);
            Assert.False(manager.HasErrorMessage);
        }
    }
}
