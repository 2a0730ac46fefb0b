/*
 * The registry of the current user: the program's settings under its own key, its entry in the
 * Run key, and the cursor scheme. Also this machine's identifier.
 */
using CydeTra.Models;
using Microsoft.Win32;
using System;
using System.Reflection;

namespace CydeTra.Services
{
    public class RegistryService
    {
        private const string SettingsKey = @"Software\CydeTra";
        private const string RunKey = @"Software\Microsoft\Windows\CurrentVersion\Run";
        private const string CursorsKey = @"Control Panel\Cursors";
        private static readonly PropertyInfo[] Settings = typeof(SettingsApp).GetProperties(BindingFlags.Public | BindingFlags.Static);

        /// <summary>
        /// Loads each SettingsApp value that is stored; the others stay as they are.
        /// </summary>
        public void ReadAllFromRegistry()
        {
            using (var key = Registry.CurrentUser.OpenSubKey(SettingsKey))
            {
                foreach (var setting in Settings)
                {
                    if (key?.GetValue(setting.Name) is string value)
                    {
                        setting.SetValue(null, setting.PropertyType.IsEnum
                            ? Enum.Parse(setting.PropertyType, value)
                            : Convert.ChangeType(value, setting.PropertyType));
                    }
                }
            }
        }

        /// <summary>
        /// Stores every SettingsApp value.
        /// </summary>
        public void WriteAllToRegistry()
        {
            using (var key = Registry.CurrentUser.CreateSubKey(SettingsKey))
            {
                foreach (var setting in Settings)
                {
                    key.SetValue(setting.Name, Convert.ToString(setting.GetValue(null)));
                }
            }
        }

        /// <summary>
        /// Stores the first run's defaults, those that new SettingsApp() sets.
        /// </summary>
        public void WriteAllStartupToRegistry()
        {
            new SettingsApp();
            WriteAllToRegistry();
        }

        /// <summary>
        /// Adds the program to the current user's Run key, or removes it.
        /// </summary>
        public void RegisterInStartup(bool isRunAtWindows)
        {
            var assembly = Assembly.GetExecutingAssembly();
            using (var key = Registry.CurrentUser.CreateSubKey(RunKey))
            {
                if (isRunAtWindows)
                {
                    key.SetValue(assembly.GetName().Name, "\"" + assembly.Location + "\"");
                }
                else
                {
                    key.DeleteValue(assembly.GetName().Name, false);
                }
            }
        }

        /// <summary>
        /// Writes each role of the pack into the cursor scheme; an empty role is the system's default.
        /// </summary>
        public void SetCydeTra(CursorType cursors)
        {
            using (var key = Registry.CurrentUser.CreateSubKey(CursorsKey))
            {
                foreach (var role in typeof(CursorType).GetProperties())
                {
                    key.SetValue(role.Name, role.GetValue(cursors) ?? string.Empty);
                }
            }
        }

        /// <summary>
        /// Has Windows reload the cursor scheme.
        /// </summary>
        public void SetDefaultCursor()
        {
            UnsafeNative.SystemParametersInfo(UnsafeNative.SPI_SETCURSORS, 0, IntPtr.Zero, UnsafeNative.SPIF_UPDATEINIFILE | UnsafeNative.SPIF_SENDCHANGE);
        }

        /// <summary>
        /// This machine's identifier, as Windows keeps it; the 64-bit view holds it.
        /// </summary>
        public static string GetHWID()
        {
            using (var machine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
            using (var key = machine.OpenSubKey(@"SOFTWARE\Microsoft\Cryptography"))
            {
                return key?.GetValue("MachineGuid") as string;
            }
        }
    }
}
