using System;
using System.IO;

namespace CydeTra.Services
{
    public static class ImageHelper
    {
        /// <summary>
        /// Tells an http or https address, a base64 data URI and a file on disk apart.
        /// </summary>
        public static ImageSourceType GetImageSourceType(string image)
        {
            if (image.StartsWith("data:image/", StringComparison.OrdinalIgnoreCase) && image.Contains(";base64,"))
            {
                return ImageSourceType.Base64;
            }
            if (Uri.TryCreate(image, UriKind.Absolute, out Uri uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
            {
                return ImageSourceType.Url;
            }
            return File.Exists(image) ? ImageSourceType.FileSystem : ImageSourceType.Unknown;
        }
    }
}
