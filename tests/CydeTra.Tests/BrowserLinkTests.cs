/*
 * Checks two string classifiers used for browser messages. JsonHelper.IsValidJson accepts only a
 * complete JSON object and hands back the parsed object, or null when it refuses.
 * ImageHelper.GetImageSourceType sorts an image string into a web address, a base64 data string,
 * an existing file path or Unknown.
 */
using CydeTra.Services;
using System.IO;
using Xunit;

namespace CydeTra.Tests
{
    public class BrowserLinkTests
    {
        [Fact]
        public void OnlyAJsonObjectIsAMessage()
        {
            Assert.True(JsonHelper.IsValidJson("{\"action\":\"add\"}", out var message));
            Assert.Equal("add", (string)message["action"]);
            // An array is valid JSON but not an object, so it is refused and the out value is
            // null.
            Assert.False(JsonHelper.IsValidJson("[1, 2]", out message));
            Assert.Null(message);
            // Truncated JSON is refused as well.
            Assert.False(JsonHelper.IsValidJson("{\"action\":", out message));
        }

        [Fact]
        public void ImageStringsAreToldApart()
        {
            Assert.Equal(ImageSourceType.Url, ImageHelper.GetImageSourceType("https://cdn.example/arrow.png"));
            Assert.Equal(ImageSourceType.Url, ImageHelper.GetImageSourceType("http://cdn.example/arrow.svg"));
            Assert.Equal(ImageSourceType.Base64, ImageHelper.GetImageSourceType("data:image/png;base64,iVBORw0KGgo="));
            // GetTempFileName creates the file, so this path names a file that exists.
            Assert.Equal(ImageSourceType.FileSystem, ImageHelper.GetImageSourceType(Path.GetTempFileName()));
            // An ftp address does not count as Url, and a bare word that names no file is Unknown.
            Assert.Equal(ImageSourceType.Unknown, ImageHelper.GetImageSourceType("ftp://cdn.example/arrow.png"));
            Assert.Equal(ImageSourceType.Unknown, ImageHelper.GetImageSourceType("arrow"));
        }
    }
}
