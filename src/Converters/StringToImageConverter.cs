/*
 * Turns a bound string path into a freshly loaded BitmapImage, using a packaged default cursor
 * image when the value is null or empty; if loading throws, the path string itself is returned.
 */
using System;
using System.Globalization;
using System.Net.Cache;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace CydeTra.Converters
{
    public class StringToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                BitmapImage bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                bitmapImage.CacheOption = BitmapCacheOption.None;
                bitmapImage.UriCachePolicy = new RequestCachePolicy(RequestCacheLevel.BypassCache);
                // OnLoad replaces the earlier None, so the whole image is read at EndInit and the
                // file is not kept open.
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapImage.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                bitmapImage.UriSource = new Uri(!string.IsNullOrEmpty(value?.ToString()) ? value.ToString()
                    : "pack://application:,,,/Assets/default-cursor-hand-pointer.png");
                bitmapImage.EndInit();
                return bitmapImage;
            }
            catch
            {
                // Any failure, such as a malformed URI, yields the same path string instead of an
                // image.
                return string.IsNullOrEmpty(value?.ToString()) ? "pack://application:,,,/Assets/default-cursor-hand-pointer.png" : value.ToString();
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
