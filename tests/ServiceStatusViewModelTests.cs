/*
 * Tests ServiceStatusViewModel against the current user's Run registry key and a SyncTraySettings
 * object. xUnit builds a new instance for each test and calls Dispose afterwards, so the
 * RegistryScope field removes any "WeldaNix" Run value before each test and restores it after.
 * Each test therefore starts with autostart off.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.Win32;
using Xunit;

namespace WeldaNix.Tests
{
    public class ServiceStatusViewModelTests : IDisposable
    {
        // On Windows the Run key always exists; the scope makes it where it doesn't.
        private readonly RegistryScope run = new RegistryScope(Registry.CurrentUser, @"Software\Microsoft\Windows\CurrentVersion\Run", "WeldaNix");

        public void Dispose()
        {
            run.Dispose();
        }

        [Fact]
        public void AutoStart_WritesAndRemovesThisExecutablesRunValue()
        {
            var viewModel = new ServiceStatusViewModel(new SyncTraySettings());
            // It starts false because the scope removed the Run value.
            Assert.False(viewModel.AutoStart);

            viewModel.AutoStart = true;
            // The stored value is the full path of the process hosting the view model.
            Assert.Equal(Process.GetCurrentProcess().MainModule.FileName, run.GetValue("WeldaNix"));
            // A fresh view model reports true, so AutoStart is read back from the registry and not
            // only kept in memory.
            Assert.True(new ServiceStatusViewModel(new SyncTraySettings()).AutoStart);

            viewModel.AutoStart = false;
            // Turning autostart off deletes the value, so reading it back gives null.
            Assert.Null(run.GetValue("WeldaNix"));
            Assert.False(new ServiceStatusViewModel(new SyncTraySettings()).AutoStart);
        }

        [Fact]
        public void SettingsPassThrough_RaisesPropertyChangedOnlyOnARealChange()
        {
            var settings = new SyncTraySettings();
            // The starting values come from the registry, so the test reads them instead of
            // assuming them.
            var autoShow = settings.AutoShowStatusWindow;
            var popup = settings.IsPopupNotificationEnabled;
            var viewModel = new ServiceStatusViewModel(settings);
            var changed = new List<string>();
            viewModel.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);

            viewModel.AutoShowStatusWindow = autoShow;
            viewModel.IsPopupNotificationEnabled = popup;
            // Assigning the values already held must raise nothing.
            Assert.Empty(changed);

            viewModel.AutoShowStatusWindow = !autoShow;
            viewModel.IsPopupNotificationEnabled = !popup;
            Assert.Equal(new[] { "AutoShowStatusWindow", "IsPopupNotificationEnabled" }, changed);
            // The view model writes through to the settings object it was given.
            Assert.Equal(!autoShow, settings.AutoShowStatusWindow);
            Assert.Equal(!popup, settings.IsPopupNotificationEnabled);
        }
    }
}
