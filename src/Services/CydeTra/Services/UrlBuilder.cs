/*
 * Builds a download URL from a fixed base, the given path data, the registry hardware ID, the OS
 * version and an appver query value.
 */
using System;

namespace CydeTra.Services.CydeTra.Services
{
    public static class UrlBuilder
    {
        public static string CreateDownloadUrl(string urlData, string version)
        {
            return string.Format("{0}{1}/{2}/YOUR_APP_ID/{3}?appver={4}", "https://downloads.example/api/downpack/", urlData, RegistryService.GetHWID(), Environment.OSVersion.Version, version);
        }

    }
}
