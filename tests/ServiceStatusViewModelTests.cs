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
        private readonly RegistryScope user = new RegistryScope(Registry.CurrentUser, @"SOFTWARE\Fennotor AS\SyncTray", "AutoShowStatusWindow", "EnablePopupNotifications");

        public void Dispose()
        {
            user.Dispose();
            run.Dispose();
        }

        [Fact]
        public void AutoStart_WritesAndRemovesThisExecutablesRunValue()
        {
            var viewModel = new ServiceStatusViewModel(new SyncTraySettings());
            Assert.False(viewModel.AutoStart);

            viewModel.AutoStart = true;
            Assert.Equal(Process.GetCurrentProcess().MainModule.FileName, run.Key.GetValue("WeldaNix"));
            Assert.True(new ServiceStatusViewModel(new SyncTraySettings()).AutoStart);

            viewModel.AutoStart = false;
            Assert.Null(run.Key.GetValue("WeldaNix"));
            Assert.False(new ServiceStatusViewModel(new SyncTraySettings()).AutoStart);
        }

        [Fact]
        public void SettingsPassThrough_RaisesPropertyChangedOnlyOnARealChange()
        {
            var settings = new SyncTraySettings();
            var viewModel = new ServiceStatusViewModel(settings);
            var changed = new List<string>();
            viewModel.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);

            viewModel.AutoShowStatusWindow = false;
            viewModel.IsPopupNotificationEnabled = true;
            Assert.Empty(changed);

            viewModel.AutoShowStatusWindow = true;
            viewModel.IsPopupNotificationEnabled = false;
            Assert.Equal(new[] { "AutoShowStatusWindow", "IsPopupNotificationEnabled" }, changed);
            Assert.True(settings.AutoShowStatusWindow);
            Assert.False(settings.IsPopupNotificationEnabled);
        }
    }
}
