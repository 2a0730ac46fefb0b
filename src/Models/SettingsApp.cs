/*
 * Holds application-wide settings in static properties. The instance constructor resets all of
 * them to defaults.
 */
using Newtonsoft.Json;
using System;

namespace CydeTra.Models
{
    [Serializable]
    public class SettingsApp
    {
        /// <summary>
        /// Static, so every instance and any serializer of an instance sees the same values.
        /// </summary>
        public static string NameApplication { get; set; }
        public static string Version { get; set; }
        public static string CursorSize { get; set; }
        public static Enums.Languages Language { get; set; }
        public static bool IsUnsubscribeFromNotifications { get; set; }
        public static bool IsRunAtWindows { get; set; }
        public static bool IsAutoRotationFavorite { get; set; }
        public static int RotationTimeValue { get; set; }

        /// <summary>
        /// Every entry is a multiple of 8, which is what Slicer.CreateMask requires for each cursor
        /// size.
        /// </summary>
        public static int[] Sizes = new int[] { 24, 32, 48, 56, 64, 72, 80, 88, 96, 104, 112, 120, 128, 136, 144, 152, 160, 176, 184, 192 };

        public SettingsApp()
        {
            // Name and version are read from the running assembly rather than stored.
            NameApplication = System.Reflection.Assembly.GetExecutingAssembly().GetName().Name;
            Version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
            CursorSize = "1";
            Language = Enums.Languages.English;
            IsUnsubscribeFromNotifications = false;
            IsRunAtWindows = true;
            IsAutoRotationFavorite = false;
            RotationTimeValue = 60;
        }
    }
}
