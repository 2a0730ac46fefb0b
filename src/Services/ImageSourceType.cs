/*
 * Kinds of image source: web URL, file path, Base64 data, or unknown.
 */
namespace CydeTra.Services
{
    public enum ImageSourceType
    {
        Url,
        FileSystem,
        Base64,
        Unknown
    }
}
