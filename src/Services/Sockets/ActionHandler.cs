/*
 * Serves JSON actions that either swap the system arrow and hand cursors or import a cursor pack.
 * HandleSet resets the cursors, then decodes each Base64 image, pads it with a one-pixel shadow
 * and installs it through SetSystemCursor. HandleAdd checks that the pack id stays inside the
 * storage folder, fills a CursorInfo and inserts its collection when it is new. ProcessCursor then
 * fetches or decodes each image, turns SVG into PNG and builds a .cur file. The pack is saved, the
 * UI is refreshed on the dispatcher and PackUpdated is broadcast. Each handler answers with a
 * serialized action/message object.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Drawing;
using System.Net.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using CydeTra.Models;
using CydeTra.Services;
using CommonServiceLocator;
using CydeTra.ViewModel;
using CydeTra.Views;
using System.Linq;
using SkiaSharp;
using Svg.Skia;
using SQLiteNetExtensions.Extensions;
using GalaSoft.MvvmLight.Messaging;

namespace CydeTra.Services.Sockets
{
    public class ActionHandler
    {
        /// <summary>
        /// Each ActionHandler builds its own registry, storage and database helpers;
        /// storageService.DirectoryPath is the root that every pack path and the id check below
        /// depend on.
        /// </summary>
        private readonly RegistryService registryService = new RegistryService();
        private readonly StorageService storageService = new StorageService();
        private readonly CCDataBase _database = new CCDataBase(null);

        /// <summary>
        /// Resets first so that a cursor left out of the request goes back to the default instead
        /// of keeping an earlier custom image; SetCydeTra skips an entry that has no image.
        /// </summary>
        public string HandleSet(JObject data)
        {
            ResetSystemCursors();

            SetCydeTra(data["cursors"]["arrow"], "arrow", UnsafeNative.IDC_ARROW);
            SetCydeTra(data["cursors"]["hand"], "hand", UnsafeNative.IDC_HAND);

            return JsonConvert.SerializeObject(new { action = "set", message = "Set action handled successfully" });
        }

        /// <summary>
        /// countAdd numbers unnamed packs; names longer than 200 characters are cut to their first
        /// 200.
        /// </summary>
        public string HandleAdd(JObject data)
        {
            int countAdd = 1;
            string packId = (string)data["id"];
            string packName = data["name"]?.ToString();
            packName = packName?.Length > 200 ? packName.Substring(0, 200) : packName;

            // Rejects ids that climb out of the storage folder: with DirectoryPath C:\Packs, the
            // id ..\Other resolves to C:\Other and fails. An empty or null id resolves to the
            // folder itself and passes.
            if (!IsInsideFolder(storageService.DirectoryPath, storageService.DirectoryPath + "\\" + packId))
            {
                return JsonConvert.SerializeObject(new { action = "error", message = "Invalid pack id" });
            }

            // Every pack path is the storage folder plus the id, so the pack folder, its logo path
            // and the Normal subfolder made below all sit together.
            var cursorPack = new CursorInfo()
            {
                Pack = new Pack
                {
                    Id = packId,
                    Name = packName,
                    Description = string.Empty,
                    Url = (string)data["link"],
                    IsCydeTra = true,
                    Path = storageService.DirectoryPath + "\\" + packId,
                    Image = storageService.DirectoryPath + "\\" + packId + "\\cursors-logo.png",
                    CollectionId = (int)data["collection"]["id"],
                    Collection = new Collection
                    {
                        Id = (int)data["collection"]["id"],
                        Name = (string)data["collection"]["name"],
                        Description = (string)data["collection"]["description"],
                        Image = (string)data["collection"]["image"],
                        Url = (string)data["collection"]["link"]
                    },
                    Cursors = new Models.Cursors
                    {
                        Normal = new CursorType()
                    }
                },
                Author = "Dev Team",
                Website = "packs.example",
                Email = "support@packs.example",
                IsCydeTra = true,
                PathPack = storageService.DirectoryPath + "\\" + packId
            };

            // The collection is looked up by id with its packs loaded. A new one is inserted with
            // all three timestamps set to now; an existing one only supplies the next number.
            Collection collection = _database.database.GetWithChildren<Collection>(cursorPack.Pack.Collection.Id);
            if (collection == null)
            {
                _database.database.Insert(new Collection
                {
                    Id = cursorPack.Pack.Collection.Id,
                    Name = cursorPack.Pack.Collection.Name,
                    Description = cursorPack.Pack.Collection.Description,
                    Image = cursorPack.Pack.Collection.Image,
                    Url = cursorPack.Pack.Collection.Url,
                    AddedTime = DateTime.Now,
                    CreatedTime = DateTime.Now,
                    UpdatedTime = DateTime.Now
                });

                countAdd = 1;
            }
            else
            {
                // Example: a collection that already holds 3 packs gives countAdd 4, so an unnamed
                // pack becomes "Cursor Creator #4".
                countAdd = collection.Packs.Count;
                countAdd += 1;
            }

            if (string.IsNullOrEmpty(packName))
            {
                cursorPack.Pack.Name = string.Format("Cursor Creator #{0}", countAdd);
            }


            // Without a cursors object no images are processed, and the pack is saved with an
            // empty Normal cursor set.
            if (data["cursors"] != null)
            {
                // Create a folder for local download cursors
                string pathFolder = cursorPack.PathPack + "\\Normal\\";
                if (!Directory.Exists(pathFolder))
                {
                    Directory.CreateDirectory(pathFolder);
                }

                // ProcessCursor writes offsets and file paths into cursorPack, so both calls must
                // finish before the pack is saved on the next step.
                ProcessCursor(data["cursors"]["arrow"], "arrow", pathFolder, ref cursorPack);
                ProcessCursor(data["cursors"]["hand"], "hand", pathFolder, ref cursorPack);

            }

            storageService.CreateCustomPackToDirectory(cursorPack);

            // Window and view-model work must run on the UI thread. BeginInvoke queues this block
            // without waiting, so the PackUpdated message and the reply below can go out before it
            // runs.
            App.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                App.Current.MainWindow.Activate();
                App.Current.MainWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
                App.Current.MainWindow.ShowInTaskbar = true;

                MainViewModel mainViewModel = ServiceLocator.Current.GetInstance<MainViewModel>();
                mainViewModel.OpenHomePage();
                mainViewModel.ContentWorkArea = new HomeView();

                // A pack not yet in the database is loaded from its folder by RefillData; a known
                // one only takes the new name.
                Pack pack = _database.GetPack(cursorPack.Pack.Id);
                if (pack == null)
                {
                    HomeViewModel viewModel = ServiceLocator.Current.GetInstance<HomeViewModel>();
                    viewModel.RefillData(cursorPack.PathPack);
                }
                else
                {
                    pack.Name = cursorPack.Pack.Name;
                    _database.database.Update(pack);
                }
            }));

            Messenger.Default.Send(new GalaSoft.MvvmLight.Messaging.NotificationMessage("PackUpdated"));

            return JsonConvert.SerializeObject(new { action = "add", message = "Add action handled successfully" });
        }

        /// <summary>
        /// Always answers with an error object and reads nothing from data.
        /// </summary>
        public string HandleSave(JObject data)
        {
            return JsonConvert.SerializeObject(new { action = "error", message = "Save action is not implemented yet" });
        }

        // Resets the system cursors to the default
        private void ResetSystemCursors()
        {
            registryService.SetCydeTra(new CursorType());
            registryService.SetDefaultCursor();
        }

        // Sets a cydetra based on the provided JSON data and system cursor ID
        private void SetCydeTra(JToken cursorData, string cursorType, uint systemCursorId)
        {
            if (cursorData == null || cursorData["image"] == null) return;

            string imageData = cursorData["image"].ToString();
            // The extension comes from the data URI: "data:image/png;base64,..." splits at '/' to
            // "png;base64,..." and at ';' to "png", giving "arrow.png".
            string fileName = $"{cursorType}.{imageData.Split('/')[1].Split(';')[0]}";

            Image cursorImage = SaveImage(imageData, fileName);
            // A missing offsetX or offsetY counts as 0 for the hotspot.
            var hotspot = new Point(cursorData["offsetX"]?.Value<int>() ?? 0, cursorData["offsetY"]?.Value<int>() ?? 0);
            var cursor = IconToImageService.CreateCursorFromImage(cursorImage, hotspot);
            // The new cursor handle replaces the system cursor with the given id; the bitmap is
            // disposed only after the cursor has been built from it.
            UnsafeNative.SetSystemCursor(cursor.Handle, systemCursorId);
            cursorImage.Dispose();
        }

        // Decodes an image from a Base64 string and returns it with a shadow added
        private Image SaveImage(string base64String, string fileName)
        {
            // Splits the data URI at the comma: parts[0] holds the header, such as
            // "data:image/png;base64", and parts[1] holds the Base64 payload.
            string[] parts = base64String.Split(',');
            string imageFormat = parts[0].Split(':')[1].Split(';')[0];
            string base64Data = parts[1];

            using (MemoryStream ms = new MemoryStream(Convert.FromBase64String(base64Data)))
            using (Image image = Image.FromStream(ms))
            using (var cursorImage = new Bitmap(image))
            {
                // The returned bitmap is a new one, so disposing the stream, the decoded image and
                // the copy as the using blocks end leaves it valid.
                return AddShadowToCursor(cursorImage, 1);
            }
        }


        /// <summary>
        /// Grows the image by shadowSize pixels to the right and down and layers offset copies of
        /// the cursor itself. Example with shadowSize 1 and a 32x32 cursor: tempImage gets the
        /// cursor at (0,0), (0,1) and (1,0), and the 33x33 result gets tempImage at (0,1) with the
        /// cursor on top at (1,0). With shadowSize 0 the loop does nothing and the result keeps the
        /// input size.
        /// </summary>
        public static Bitmap AddShadowToCursor(Bitmap cursor, int shadowSize)
        {
            // Get the size of the cursor image
            int width = cursor.Width;
            int height = cursor.Height;

            // Create a new bitmap with the same width and height
            using (Bitmap tempImage = new Bitmap(width, height))
            {
                using (Graphics tempGraphics = Graphics.FromImage(tempImage))
                {
                    // Draw the original cursor image onto the new bitmap
                    tempGraphics.DrawImage(cursor, new Rectangle(0, 0, width, height), new Rectangle(0, 0, width, height), GraphicsUnit.Pixel);

                    // Add shadow around the cursor by drawing it multiple times with slight offsets
                    for (int i = 0; i < shadowSize; i++)
                    {
                        // For i from 0 to shadowSize-1, the copies step left along row shadowSize
                        // and up along column shadowSize, reaching (0, shadowSize) and
                        // (shadowSize, 0) on the last pass.
                        tempGraphics.DrawImage(cursor, new Rectangle(shadowSize - i - 1, shadowSize, width, height), new Rectangle(0, 0, width, height), GraphicsUnit.Pixel);
                        tempGraphics.DrawImage(cursor, new Rectangle(shadowSize, shadowSize - i - 1, width, height), new Rectangle(0, 0, width, height), GraphicsUnit.Pixel);
                    }
                }

                // Create a new bitmap that is bigger and add the shadow bitmap to that new bitmap
                Bitmap result = new Bitmap(width + shadowSize, height + shadowSize);
                using (Graphics resultGraphics = Graphics.FromImage(result))
                {
                    resultGraphics.DrawImage(tempImage, new Rectangle(0, 0 + shadowSize, width, height), new Rectangle(0, 0, width, height), GraphicsUnit.Pixel);
                    // Drawn last so that this copy at (shadowSize, 0) covers the shifted layer
                    // wherever they overlap.
                    resultGraphics.DrawImage(cursor, new Point(shadowSize, 0));
                }

                return result;
            }
        }

        // Processes the cursor data, saves the image locally, and creates a .cur file
        private void ProcessCursor(JToken cursorToken, string cursorType, string pathFolder, ref CursorInfo cursorInfo)
        {
            // A cursor with no token or no image is skipped, and its paths and offsets in
            // cursorInfo stay unset.
            if (cursorToken == null) return;

            var image = cursorToken["image"]?.ToString();
            if (image == null) return;

            var fileNameWithoutExtension = Path.Combine(pathFolder, cursorType);

            ImageSourceType sourceType = ImageHelper.GetImageSourceType(image);

            string pathConvert = null;
            switch (sourceType)
            {
                case ImageSourceType.Url:
                    // Runs the async download on the thread pool and blocks for the saved path; a
                    // failed download throws out through HandleAdd.
                    pathConvert = Task.Run(() => DownloadImageFromUrlAsync(image, fileNameWithoutExtension)).GetAwaiter().GetResult();
                    break;

                case ImageSourceType.Base64:
                    // pathFolder already ends in a backslash. "data:image/svg+xml;base64,..."
                    // gives "arrow.svg+xml", which SaveImageAndGetPath renames to arrow.svg.
                    fileNameWithoutExtension = pathFolder + cursorType + "." + image.Split('/')[1].Split(';')[0];
                    // A media type holding path segments could resolve outside pathFolder; such a
                    // cursor is skipped entirely.
                    if (!IsInsideFolder(pathFolder, fileNameWithoutExtension)) return;
                    pathConvert = SaveImageAndGetPath(image, fileNameWithoutExtension);
                    break;

                // Any other source type leaves pathConvert null.
                default:
                    break;
            }

            int offsetX = cursorToken["offsetX"]?.Value<int>() ?? 0;
            int offsetY = cursorToken["offsetY"]?.Value<int>() ?? 0;

            // Only arrow and hand are recorded. arrow and pointer keep the downloaded or decoded
            // source path, taken before any SVG-to-PNG step below.
            if (cursorType == "arrow")
            {
                cursorInfo.Pack.arrowOffsetX = offsetX;
                cursorInfo.Pack.arrowOffsetY = offsetY;
                cursorInfo.Pack.Cursors.Normal.Arrow = pathFolder + "\\" + cursorType + ".cur";
                cursorInfo.Pack.arrow = pathConvert;
            }
            else if (cursorType == "hand")
            {
                cursorInfo.Pack.pointerOffsetX = offsetX;
                cursorInfo.Pack.pointerOffsetY = offsetY;
                cursorInfo.Pack.Cursors.Normal.Hand = pathFolder + "\\" + cursorType + ".cur";
                cursorInfo.Pack.pointer = pathConvert;
            }

            // This catches both a downloaded .svg and a Base64 one already renamed to .svg; the
            // PNG lands next to it as cursorType.png.
            if (string.Equals(Path.GetExtension(pathConvert), ".svg", StringComparison.OrdinalIgnoreCase))
            {
                // Convert .svg to .png
                pathConvert = ConvertSvgToPng(pathConvert, Path.Combine(pathFolder, cursorType + ".png"));
            }

            // Convert .png to .cur
            CursorCreator.CreateCursor.Create(pathConvert, pathFolder + "\\" + cursorType + ".cur", $"{offsetX},{offsetY}", offsetX, offsetY);
        }

        // Checks that a path resolves to a location inside the given folder
        private static bool IsInsideFolder(string baseFolder, string path)
        {
            // Normalizes the base so it ends in exactly one separator, so a sibling such as
            // C:\PacksOld does not pass as inside C:\Packs. An empty base falls back to the root
            // of the current drive.
            string root = Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "\\" : baseFolder)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string full = Path.GetFullPath(path);
            return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        // Downloads an image from a URL and saves it to a file, returning the file path
        private async Task<string> DownloadImageFromUrlAsync(string url, string filePathWithoutExtension)
        {
            // Any failure, whether from the request, a non-success status, a missing content type
            // or the file write, is rethrown as one exception that carries the original as its
            // inner exception.
            using (HttpClient client = new HttpClient())
            {
                try
                {
                    HttpResponseMessage response = await client.GetAsync(url);
                    response.EnsureSuccessStatusCode();

                    var mimeType = response.Content.Headers.ContentType.MediaType;

                    // Map MIME type to a file extension
                    string extension;
                    // Unknown MIME types fall back to png; for example, image/webp is saved as
                    // arrow.png.
                    switch (mimeType)
                    {
                        case "image/png":
                            extension = "png";
                            break;
                        case "image/jpeg":
                            extension = "jpg";
                            break;
                        case "image/svg+xml":
                            extension = "svg";
                            break;
                        case "image/gif":
                            extension = "gif";
                            break;
                        default:
                            extension = "png";
                            break;
                    }

                    // Append the correct extension based on the MIME type
                    string filePath = filePathWithoutExtension + "." + extension;

                    byte[] imageBytes = await response.Content.ReadAsByteArrayAsync();
                    await Task.Run(() => File.WriteAllBytes(filePath, imageBytes));

                    return filePath;
                }
                catch (Exception ex)
                {
                    throw new Exception("Failed to download image", ex);
                }
            }
        }

        // Converts an .svg file to a .png file and returns the path of the new .png file
        private string ConvertSvgToPng(string svgPath, string pngPath)
        {
            // Use SkiaSharp to convert the .svg file to a .png file
            using (SKSvg svg = new SKSvg())
            {
                // The bitmap size is the picture's cull rectangle truncated to whole pixels; for
                // example, 31.7 x 24.2 gives 31 x 24.
                svg.Load(svgPath);

                // Create a new bitmap
                using (var bitmap = new SKBitmap((int)svg.Picture.CullRect.Width, (int)svg.Picture.CullRect.Height))
                {
                    // Draw the SVG on the bitmap
                    using (var canvas = new SKCanvas(bitmap))
                    {
                        // Flushing makes all drawing reach the bitmap before it is encoded.
                        canvas.DrawPicture(svg.Picture);
                        canvas.Flush();

                        // Save the bitmap as a PNG
                        using (var image = SKImage.FromBitmap(bitmap))
                        using (var data = image.Encode(SKEncodedImageFormat.Png, 100))
                        using (var stream = File.Create(pngPath))
                        {
                            // File.Create overwrites any existing PNG of that name.
                            data.SaveTo(stream);
                        }
                    }
                }
            }

            return pngPath;
        }

        // Saves an image from a Base64 string to a file and returns the file path
        private string SaveImageAndGetPath(string base64String, string fileName)
        {
            string[] parts = base64String.Split(',');
            string imageFormat = parts[0].Split(':')[1].Split(';')[0]; // Get the image format (e.g. image/png)
            string base64Data = parts[1];

            // Remove the existing files with any extension
            var filesDelete = Directory.GetFiles(Path.GetDirectoryName(fileName), Path.GetFileNameWithoutExtension(fileName) + ".*");
            // The pattern cursorType.* also matches an earlier .cur, which ProcessCursor writes
            // again afterwards; a file that cannot be deleted is left in place without error.
            foreach (var file in filesDelete)
            {
                try
                {
                    File.Delete(file);
                }
                catch (Exception) { }
            }

            // GDI+ reads no SVG: its bytes are kept as they are, in an .svg file that the caller turns into a PNG.
            if (imageFormat == "image/svg+xml")
            {
                fileName = Path.ChangeExtension(fileName, "svg");
                File.WriteAllBytes(fileName, Convert.FromBase64String(base64Data));
                return fileName;
            }

            // Non-SVG data goes through GDI+, so bytes it cannot decode make Image.FromStream
            // throw out to HandleAdd.
            using (MemoryStream ms = new MemoryStream(Convert.FromBase64String(base64Data)))
            using (Image image = Image.FromStream(ms))
            {
                image.Save(fileName);

                return fileName;
            }
        }
    }
}
