/*
 * Tests how SyncTraySettings loads its two flags from the registry and saves them. Two
 * RegistryScopes clear both values under the same path in HKLM and HKCU before each test and
 * restore them afterwards. Results therefore depend only on what each test writes.
 */
using System;
using Microsoft.Win32;
using Xunit;

namespace WeldaNix.Tests
{
    public class SyncTraySettingsTests : IDisposable
    {
        private const string KeyPath = @"SOFTWARE\Fennotor AS\SyncTray";
        private readonly RegistryScope machine = new RegistryScope(Registry.LocalMachine, KeyPath, "AutoShowStatusWindow", "EnablePopupNotifications");
        private readonly RegistryScope user = new RegistryScope(Registry.CurrentUser, KeyPath, "AutoShowStatusWindow", "EnablePopupNotifications");

        public void Dispose()
        {
            user.Dispose();
            machine.Dispose();
        }

        [Fact]
        public void LoadSettings_TakesTheDefaultThenHklmThenHkcu()
        {
            var defaults = new SyncTraySettings();
            // With both values absent, the defaults are status window off and popups on.
            Assert.False(defaults.AutoShowStatusWindow);
            Assert.True(defaults.IsPopupNotificationEnabled);

            machine.Key.SetValue("AutoShowStatusWindow", 1);
            machine.Key.SetValue("EnablePopupNotifications", 0);
            var fromMachine = new SyncTraySettings();
            Assert.True(fromMachine.AutoShowStatusWindow);
            Assert.False(fromMachine.IsPopupNotificationEnabled);

            // HKCU overrides HKLM value by value: AutoShowStatusWindow comes from the user's 0,
            // while popups keep the machine's 0.
            user.Key.SetValue("AutoShowStatusWindow", 0);
            var fromUser = new SyncTraySettings();
            Assert.False(fromUser.AutoShowStatusWindow);
            Assert.False(fromUser.IsPopupNotificationEnabled);
        }

        [Fact]
        public void SaveSettings_WritesHkcuValuesThatTheNextLoadReads()
        {
            // HKLM holds the opposite of what is saved, so the reload shows that HKCU wins.
            machine.Key.SetValue("AutoShowStatusWindow", 0);
            machine.Key.SetValue("EnablePopupNotifications", 1);
            var settings = new SyncTraySettings { AutoShowStatusWindow = true, IsPopupNotificationEnabled = false };

            settings.SaveSettings();

            // The flags are saved in HKCU as the integers 1 and 0.
            Assert.Equal(1, user.GetValue("AutoShowStatusWindow"));
            Assert.Equal(0, user.GetValue("EnablePopupNotifications"));
            var loaded = new SyncTraySettings();
            Assert.True(loaded.AutoShowStatusWindow);
            Assert.False(loaded.IsPopupNotificationEnabled);
        }

        [Theory]
        [InlineData(0, false)]
        [InlineData("0", true)]
        public void LoadSettings_ReadsAnyValueButIntZeroAsTrue(object stored, bool expected)
        {
            // An int 0 reads as false, but the string "0" reads as true, so only an integer zero
            // counts as off.
            user.Key.SetValue("AutoShowStatusWindow", stored);

            Assert.Equal(expected, new SyncTraySettings().AutoShowStatusWindow);
        }
    }
}
