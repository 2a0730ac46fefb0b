/*
 * Tests the registry side of settings against the current user's registry. It covers first-start
 * defaults and reading saved values back, including the language. It also covers the Windows Run
 * entry, writing the applied pack's cursor paths and restoring the defaults, and the machine id in
 * download addresses. The constructor deletes the program's key before each test, so every test
 * starts as if nothing had been stored.
 */
using Languages = CydeTra.Enums.Languages;
using CydeTra.Models;
using CydeTra.Services;
using CydeTra.Services.CydeTra.Services;
using Microsoft.Win32;
using System.Globalization;
using System.Linq;
using Xunit;

namespace CydeTra.Tests
{
    public class SettingsTests : ProgramTest
    {
        private readonly RegistryService registry = new RegistryService();

        public SettingsTests()
        {
            // Passing false means no exception when the key does not exist yet.
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\CydeTra", false);
        }

        [Fact]
        public void FirstStartStoresTheDefaultsThatLaterStartsRead()
        {
            SettingsApp.NameApplication = null;
            // With no stored key, reading leaves the values as they were, so the name stays null.
            registry.ReadAllFromRegistry();
            Assert.Null(SettingsApp.NameApplication);

            // Writes the start defaults; the in-memory values are then spoiled so the read must
            // restore them.
            registry.WriteAllStartupToRegistry();
            SettingsApp.NameApplication = null;
            SettingsApp.Language = Languages.Germany;
            SettingsApp.IsRunAtWindows = false;
            registry.ReadAllFromRegistry();

            Assert.Equal("CydeTra", SettingsApp.NameApplication);
            Assert.Equal(Languages.English, SettingsApp.Language);
            Assert.True(SettingsApp.IsRunAtWindows);
            Assert.Equal(60, SettingsApp.RotationTimeValue);
        }

        [Fact]
        public void SavedSettingsAreReadBackAndTheLanguageApplied()
        {
            // The start defaults go in first, then the changed language and notification setting
            // are saved over them.
            registry.WriteAllStartupToRegistry();
            SettingsApp.Language = Languages.Ukraine;
            SettingsApp.IsUnsubscribeFromNotifications = true;
            registry.WriteAllToRegistry();

            // A new SettingsApp is followed by a read, so the values checked are the ones read
            // back.
            new SettingsApp();
            registry.ReadAllFromRegistry();
            new MultilingualService(SettingsApp.Language);

            Assert.True(SettingsApp.IsUnsubscribeFromNotifications);
            // The Ukraine language sets the UI culture to "uk".
            Assert.Equal("uk", CultureInfo.CurrentUICulture.Name);
        }

        [Fact]
        public void StartWithWindowsAddsAndRemovesTheRunEntry()
        {
            const string run = @"Software\Microsoft\Windows\CurrentVersion\Run";

            // Adds a Run value named after the program, holding the quoted path of its .exe.
            registry.RegisterInStartup(true);
            using (var key = Registry.CurrentUser.OpenSubKey(run))
            {
                Assert.EndsWith("CydeTra.exe\"", (string)key.GetValue("CydeTra"));
            }

            // Turning the option off removes the value.
            registry.RegisterInStartup(false);
            using (var key = Registry.CurrentUser.OpenSubKey(run))
            {
                Assert.Null(key.GetValue("CydeTra"));
            }
        }

        [Fact]
        public void AppliedPackCursorsAreWrittenAndTheDefaultsRestored()
        {
            string folder = WritePack("a1");
            Locator.Home.RefillData(folder);
            // The pack row is marked active directly, so the restore can be seen clearing it.
            Database.database.Execute("UPDATE packs SET IsActive=1");

            // Writes the cursor file paths of the pack's Normal set into the user's cursor scheme.
            registry.SetCydeTra(Storage.LoadPack(folder, true).Pack.Cursors.Normal);
            using (var key = Registry.CurrentUser.OpenSubKey(@"Control Panel\Cursors"))
            {
                Assert.Equal(folder + "\\Normal\\arrow.cur", key.GetValue("Arrow"));
                // The pack sets only Arrow, so the Hand value is written as an empty string.
                Assert.Equal("", key.GetValue("Hand"));
            }

            // MainViewModel.DefaultCursor
            Locator.Home.setDefaultCursorPack();
            // An empty CursorType writes an empty string for every cursor value; fifteen values
            // end up empty.
            registry.SetCydeTra(new CursorType());
            using (var key = Registry.CurrentUser.OpenSubKey(@"Control Panel\Cursors"))
            {
                Assert.Equal(15, key.GetValueNames().Count(name => (string)key.GetValue(name) == ""));
            }
            // Restoring the defaults also clears the pack's active flag in the database.
            Assert.False(Database.GetPack("a1").IsActive);
        }

        [Fact]
        public void DownloadAddressCarriesTheMachineId()
        {
            // Puts a known machine id in place so the address can be checked.
            using (var key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Cryptography"))
            {
                key.SetValue("MachineGuid", "5f1c2d3e-0000-4000-8000-000000000042");
            }

            string url = UrlBuilder.CreateDownloadUrl("pack-7", "1.2");

            // The machine id follows the pack id as a path segment, and the app version goes in
            // the query.
            Assert.StartsWith("https://downloads.example/api/downpack/pack-7/5f1c2d3e-0000-4000-8000-000000000042/", url);
            Assert.EndsWith("?appver=1.2", url);
        }
    }
}
