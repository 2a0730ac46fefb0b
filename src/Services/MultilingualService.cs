using CydeTra.Enums;
using System.Globalization;
using System.Threading;

namespace CydeTra.Services
{
    /// <summary>
    /// Switches the program's UI culture to the language chosen in the settings.
    /// </summary>
    public class MultilingualService
    {
        // One culture per Languages value, in the enum's order.
        private static readonly string[] CultureNames = { "en", "ru", "es", "fr", "zh-Hans", "hi", "ar", "pl", "uk", "de" };

        public MultilingualService(Languages language)
        {
            var culture = CultureInfo.GetCultureInfo(CultureNames[(int)language]);
            Thread.CurrentThread.CurrentUICulture = culture;
            CultureInfo.DefaultThreadCurrentUICulture = culture;
        }
    }
}
