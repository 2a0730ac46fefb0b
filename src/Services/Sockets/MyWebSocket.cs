/*
 * Handles JSON messages from browser connections whose Origin matches a fixed list, and acts on
 * the 'action' field. Every message needs an 'action' and a 'pack' whose text parses as a JSON
 * object. 'save' passes the whole message to ActionHandler. 'set' decodes base64 arrow and hand
 * images, pads each with an offset copy of itself and installs them as system cursors at once.
 * 'add' writes the images into a folder named by the pack id, builds .cur files through
 * CreateCursor and records the pack and its collection. UI changes are queued on the WPF
 * dispatcher, and each outcome or exception goes back to the sender as JSON with an 'action'
 * field.
 */
using CydeTra.Models;
using CydeTra.Services.CursorCreator;
using CydeTra.ViewModel;
using CydeTra.Views;
using GalaSoft.MvvmLight.Ioc;
using CommonServiceLocator;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Svg.Skia;
using SQLiteNetExtensions.Extensions;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using WebSocketSharp;
using WebSocketSharp.Server;
using Point = System.Drawing.Point;

namespace CydeTra.Services.Sockets
{
    public class MyWebSocket : WebSocketBehavior
    {
        private WebSocketServer _server;
        private readonly ActionHandler _handler;
        /// <summary>
        /// _database.database is the SQLite connection used directly below for the packs table and
        /// for Find, Insert, Update and GetWithChildren.
        /// </summary>
        private readonly CCDataBase _database = new CCDataBase(null);

        /// <summary>
        /// DirectoryPath is the root under which 'add' places each pack, in a folder named by the
        /// pack id.
        /// </summary>
        public StorageService storageService = new StorageService();
        public RegistryService registryService = new RegistryService();

        public MyWebSocket(WebSocketServer server)
        {
            _server = server;
            _handler = new ActionHandler();
            // The Origin header must equal one entry of AllowedOrigins exactly. An origin that
            // adds a port or a trailing slash to a listed entry does not match.
            OriginValidator = origin => AllowedOrigins.Contains(origin);
        }

        protected override void OnOpen()
        {
        }


        /// <summary>
        /// Checks run in a fixed order: JSON validity, then 'action', then 'pack'. The first
        /// failure sends its own error and returns, so a message lacking both fields reports only
        /// the missing 'action'.
        /// </summary>
        protected override void OnMessage(MessageEventArgs e)
        {
            if (!JsonHelper.IsValidJson(e.Data, out JObject dataObject))
            {
                var invalidJsonMessage = JsonConvert.SerializeObject(new
                {
                    action = "error",
                    message = "Error parsing data",
                    error = "Invalid JSON format."
                });
                Send(invalidJsonMessage);
                return;
            }
            if (!dataObject.ContainsKey("action") || string.IsNullOrEmpty(dataObject["action"]?.ToString()))
            {
                var errorMessage = JsonConvert.SerializeObject(new
                {
                    action = "error",
                    message = "Missing or empty 'action' field."
                });
                Send(errorMessage);
                return;
            }
            if (!dataObject.ContainsKey("pack") || string.IsNullOrEmpty(dataObject["pack"]?.ToString()))
            {
                var errorMessage = JsonConvert.SerializeObject(new
                {
                    action = "error",
                    message = "Missing or empty 'pack' field."
                });
                Send(errorMessage);
                return;
            }
            string action = dataObject["action"].ToString();

            string serializeResult = null;
            try
            {
                // 'pack' may arrive as a JSON string or as a nested object. ToString gives the
                // string's contents in the first case and the object's JSON text in the second,
                // and both parse here. This runs before the switch, so even 'save' lands in the
                // catch when 'pack' is not an object.
                JObject jsonObject = JObject.Parse(dataObject["pack"].ToString());
                switch (action)
                {
                    case "save":
                        // 'save' receives the whole message, not the parsed pack, and its result
                        // string is sent after the switch.
                        serializeResult = _handler.HandleSave(dataObject);
                        break;
                    case "set":
                        // 'set' resets the cursors before replacing any, then handles arrow and
                        // hand independently; either may be absent.
                        ResetSystemCursors();
                        if (jsonObject["cursors"] != null && jsonObject["cursors"]["arrow"] != null)
                        {
                            var arrowImage = jsonObject["cursors"]["arrow"]["image"];
                            if (arrowImage != null)
                            {
                                var arrowImageString = arrowImage.ToString();
                                // The extension comes from the MIME subtype of a data URI: for
                                // 'data:image/png;base64,...' splitting on '/' and then ';' gives
                                // 'png'. SaveImage decodes the image from the string itself.
                                string arrowFileName = "arrow." + arrowImageString.Split('/')[1].Split(';')[0];
                                // SaveImage returns a new bitmap one pixel wider and taller than
                                // the decoded image, through AddShadowToCursor with size 1.
                                var arrowImg = SaveImage(arrowImageString, arrowFileName);
                                // Missing offsets default to 0, and the pair becomes the cursor's
                                // hot spot in CreateCursorFromImage.
                                var arrowOffsetX = jsonObject["cursors"]["arrow"]["offsetX"] != null ? jsonObject["cursors"]["arrow"]["offsetX"].Value<int>() : 0;
                                var arrowOffsetY = jsonObject["cursors"]["arrow"]["offsetY"] != null ? jsonObject["cursors"]["arrow"]["offsetY"].Value<int>() : 0;

                                Point point = new Point(arrowOffsetX, arrowOffsetY);
                                // The arrow replaces the IDC_ARROW system cursor immediately.
                                // arrowImg is disposed only after the cursor handle has been built
                                // from it.
                                UnsafeNative.SetSystemCursor(IconToImageService.CreateCursorFromImage(arrowImg, point).Handle, UnsafeNative.IDC_ARROW);
                                arrowImg.Dispose();
                            }
                        }
                        if (jsonObject["cursors"] != null && jsonObject["cursors"]["hand"] != null)
                        {
                            var handImage = jsonObject["cursors"]["hand"]["image"];
                            if (handImage != null)
                            {
                                var handImageString = handImage.ToString();
                                string handFileName = "hand." + handImageString.Split('/')[1].Split(';')[0];
                                var handImg = SaveImage(handImageString, handFileName);
                                var handOffsetX = jsonObject["cursors"]["hand"]["offsetX"] != null ? jsonObject["cursors"]["hand"]["offsetX"].Value<int>() : 0;
                                var handOffsetY = jsonObject["cursors"]["hand"]["offsetY"] != null ? jsonObject["cursors"]["hand"]["offsetY"].Value<int>() : 0;
                                Point point = new Point(handOffsetX, handOffsetY);
                                // Same steps as for the arrow, installed as IDC_HAND.
                                UnsafeNative.SetSystemCursor(IconToImageService.CreateCursorFromImage(handImg, point).Handle, UnsafeNative.IDC_HAND);
                                handImg.Dispose();
                            }
                        }

                        // Clears the active flag on every pack in the database, since the cursors
                        // now shown come from this message, not from a stored pack.
                        _database.database.Execute("UPDATE packs SET IsActive=0 WHERE IsActive=1");
                        // OnMessage runs on the socket thread, so the view change is queued onto
                        // the WPF UI thread. BeginInvoke does not wait, so the reply below may go
                        // out before the page changes.
                        App.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            var vm = ServiceLocator.Current.GetInstance<MainViewModel>();
                            vm.OpenHomePage();
                            vm.ContentWorkArea = new HomeView();
                        }));
                        // 'set' sends its own reply and leaves serializeResult null, so the send
                        // after the switch is skipped and only one reply goes out.
                        Send(JsonConvert.SerializeObject(new { action = "set", message = "Cursor pack inserts temporarily" }));
                        break;
                    case "add":
                        // A missing 'id' gives null, which this cast allows.
                        string id = (string)jsonObject["id"];
                        // The id is joined to the storage directory and resolved. An id such as
                        // '..\\other' lands outside the directory and is refused; 'abc' gives
                        // DirectoryPath\\abc and passes.
                        if (!IsPathInside($"{storageService.DirectoryPath}\\", $"{storageService.DirectoryPath}\\{id}"))
                        {
                            serializeResult = JsonConvert.SerializeObject(new { action = "error", message = "Invalid 'id' field." });
                            break;
                        }
                        string name = jsonObject["name"]?.ToString();
                        // Names over 200 characters keep their first 200. A null name stays null
                        // and is replaced further down.
                        if (name?.Length > 200)
                        {
                            name = name.Substring(0, 200);
                        }

                        var cursorInfo = new CursorInfo();
                        // Path and PathPack both point at DirectoryPath\\id, and Image expects
                        // cursors-logo.png inside it. Reading collection.id throws when
                        // 'collection' is absent, and the catch turns that into an error reply.
                        cursorInfo.Pack = new Pack
                        {
                            Id = id,
                            Name = name,
                            Description = string.Empty,
                            Url = (string)jsonObject["link"],
                            IsCydeTra = jsonObject["isCydeTra"] != null ? jsonObject["isCydeTra"].Value<bool>() : false,
                            Path = $"{storageService.DirectoryPath}\\{id}",
                            Image = $"{storageService.DirectoryPath}\\{id}\\cursors-logo.png",
                            CollectionId = (int)jsonObject["collection"]["id"],
                            Collection = new Models.Collection
                            {
                                Id = (int)jsonObject["collection"]["id"],
                                Name = (string)jsonObject["collection"]["name"],
                                Description = (string)jsonObject["collection"]["description"],
                                Image = (string)jsonObject["collection"]["image"],
                                Url = (string)jsonObject["collection"]["link"]
                            },
                            Cursors = new Cursors
                            {
                                Normal = new CursorType()
                            }
                        };
                        // These author fields are fixed for every pack added this way, whatever
                        // the message holds.
                        cursorInfo.Author = "Dev Team";
                        cursorInfo.Website = "site-c.example";
                        cursorInfo.Email = "support@site-c.example";
                        cursorInfo.IsCydeTra = true;
                        cursorInfo.PathPack = $"{storageService.DirectoryPath}\\{id}";

                        // packNum matters only for the fallback name: it is one more than the
                        // number of packs already linked to the collection.
                        var packNum = 1;
                        int collectionId = (int)jsonObject["collection"]["id"];

                        // Kiểm tra và lấy collection từ database
                        var collection = _database.database.Find<Models.Collection>(collectionId);

                        // A collection not yet stored is inserted now, with defaults for missing
                        // text fields and all three timestamps set to the current time. The new
                        // pack is its first, so packNum is 1.
                        if (collection == null)
                        {
                            // Tạo mới collection và gán packnum = 1
                            collection = new Models.Collection
                            {
                                Id = collectionId,
                                Name = (string)jsonObject["collection"]["name"] ?? "Default Name",
                                Description = (string)jsonObject["collection"]["description"] ?? "No description",
                                Image = (string)jsonObject["collection"]["image"] ?? string.Empty,
                                Url = (string)jsonObject["collection"]["link"] ?? string.Empty,
                                AddedTime = DateTime.Now,    // Set thời gian tạo
                                CreatedTime = DateTime.Now,
                                UpdatedTime = DateTime.Now
                            };

                            _database.database.Insert(collection);
                            packNum = 1; // Gán packnum = 1 vì collection mới được tạo
                        }
                        else
                        {
                            // Lấy collection từ database kèm danh sách packs mới nhất
                            collection = _database.database.GetWithChildren<Models.Collection>(collectionId, recursive: false);

                            // Tính toán packnum dựa trên danh sách packs hiện tại
                            packNum = (collection.Packs?.Count ?? 0) + 1;
                        }
                        // An empty or missing name falls back to 'CydeTra Creator #N', with N from
                        // packNum. A stored collection's Packs list is loaded non-recursively
                        // before counting, so a collection holding 3 packs gives #4.
                        if (string.IsNullOrEmpty(name))
                            cursorInfo.Pack.Name = $"CydeTra Creator #{packNum}";

                        // All files of the pack go into its Normal subfolder. normalFolder ends in
                        // a separator, and CreateDirectory also creates DirectoryPath\\id when it
                        // does not exist yet.
                        string normalFolder = $"{cursorInfo.PathPack}\\Normal\\";

                        if (!Directory.Exists(normalFolder))
                        {
                            Directory.CreateDirectory(normalFolder);
                        }
                        if (jsonObject["cursors"] != null && jsonObject["cursors"]["arrow"] != null)
                        {
                            var arrowImage = jsonObject["cursors"]["arrow"]["image"];
                            if (arrowImage != null)
                            {
                                var arrowImageString = arrowImage.ToString();
                                // This name has no extension. The download appends one taken from
                                // the response content type, and the base64 branch replaces the
                                // name entirely.
                                string arrowFileName = Path.Combine(normalFolder, $"arrow");
                                string arrowImagePath = null;

                                // Determine the type of image source
                                ImageSourceType arrowSourceType = ImageHelper.GetImageSourceType(arrowImageString);

                                // Any other source type leaves arrowImagePath null.
                                // CreateCursor.Create then fails inside its try and returns false,
                                // so no arrow.cur is written.
                                switch (arrowSourceType)
                                {
                                    case ImageSourceType.Url:
                                        // Task.Run plus GetResult blocks this handler until the
                                        // download finishes. GetResult rethrows the download's own
                                        // exception rather than an AggregateException, so the
                                        // error reply reads 'Failed to download image'.
                                        arrowImagePath = Task.Run(() => DownloadImageFromUrlAsync(arrowImageString, arrowFileName)).GetAwaiter().GetResult();
                                        break;

                                    case ImageSourceType.Base64:
                                        // The MIME subtype becomes the extension, and a subtype
                                        // holding a character invalid in file names throws. For
                                        // 'image/svg+xml' the name starts as arrow.svg+xml, and
                                        // SaveImageAndGetPath turns it into arrow.svg.
                                        var arrowExtension = arrowImageString.Split('/')[1].Split(';')[0];
                                        if (arrowExtension.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                                        {
                                            throw new ArgumentException("Unsupported image type.");
                                        }
                                        arrowFileName = $"{normalFolder}arrow.{arrowExtension}";
                                        // SaveImageAndGetPath first deletes every arrow.* file in
                                        // the folder. That includes an arrow.cur from an earlier
                                        // add of the same id, which is then rebuilt below.
                                        arrowImagePath = SaveImageAndGetPath(arrowImageString, arrowFileName);
                                        break;
                                }
                                var arrowOffsetX = jsonObject["cursors"]["arrow"]["offsetX"] != null ? jsonObject["cursors"]["arrow"]["offsetX"].Value<int>() : 0;
                                var arrowOffsetY = jsonObject["cursors"]["arrow"]["offsetY"] != null ? jsonObject["cursors"]["arrow"]["offsetY"].Value<int>() : 0;
                                // The offsets are kept on the pack and also passed to CreateCursor
                                // as the hot spot of the .cur file.
                                cursorInfo.Pack.arrowOffsetX = arrowOffsetX;
                                cursorInfo.Pack.arrowOffsetY = arrowOffsetY;
                                cursorInfo.Pack.Cursors.Normal.Arrow = $"{normalFolder}\\arrow.cur";
                                // Pack.arrow keeps the saved source path from before any SVG
                                // conversion, so for an SVG source it names the .svg file.
                                cursorInfo.Pack.arrow = arrowImagePath;

                                // CreateCursor decodes only PNG, so an SVG source is first
                                // rendered to arrow.png, and that file is used instead.
                                if (string.Equals(Path.GetExtension(arrowImagePath), ".svg", StringComparison.OrdinalIgnoreCase))
                                {
                                    arrowImagePath = ConvertSvgToPng(arrowImagePath, Path.Combine(normalFolder, $"arrow.png"));
                                }
                                // Builds arrow.cur in the Normal folder from the PNG, using the
                                // offsets as the hot spot.
                                CursorCreator.CreateCursor.Create(arrowImagePath, $"{normalFolder}\\arrow.cur", $"{arrowOffsetX},{arrowOffsetY}", arrowOffsetX, arrowOffsetY);
                            }
                        }

                        if (jsonObject["cursors"] != null && jsonObject["cursors"]["hand"] != null)
                        {
                            var handImage = jsonObject["cursors"]["hand"]["image"];
                            if (handImage != null)
                            {
                                var handImageString = handImage.ToString();
                                string handFileName = Path.Combine(normalFolder, $"hand");
                                // This starts as an empty string. For an unknown source type,
                                // Create receives that string and returns false.
                                string handImagePath = "";
                                var handOffsetX = jsonObject["cursors"]["hand"]["offsetX"] != null ? jsonObject["cursors"]["hand"]["offsetX"].Value<int>() : 0;
                                var handOffsetY = jsonObject["cursors"]["hand"]["offsetY"] != null ? jsonObject["cursors"]["hand"]["offsetY"].Value<int>() : 0;

                                ImageSourceType handSourceType = ImageHelper.GetImageSourceType(handImageString);
                                // Same rules as the arrow branch: the download picks the extension
                                // from the content type, and the base64 branch clears old hand.*
                                // files, hand.cur included, before writing.
                                switch (handSourceType)
                                {
                                    case ImageSourceType.Url:
                                        handImagePath = Task.Run(() => DownloadImageFromUrlAsync(handImageString, handFileName)).GetAwaiter().GetResult();
                                        break;

                                    case ImageSourceType.Base64:
                                        var handExtension = handImageString.Split('/')[1].Split(';')[0];
                                        if (handExtension.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                                        {
                                            throw new ArgumentException("Unsupported image type.");
                                        }
                                        handFileName = $"{normalFolder}hand.{handExtension}";
                                        handImagePath = SaveImageAndGetPath(handImageString, handFileName);
                                        break;
                                }

                                // The hand image and its offsets are stored on the pack under the
                                // pointer fields.
                                cursorInfo.Pack.pointerOffsetX = handOffsetX;
                                cursorInfo.Pack.pointerOffsetY = handOffsetY;
                                cursorInfo.Pack.Cursors.Normal.Hand = $"{normalFolder}\\hand.cur";
                                cursorInfo.Pack.pointer = handImagePath;

                                // As with the arrow, an SVG source is rendered to hand.png before
                                // building the cursor.
                                if (string.Equals(Path.GetExtension(handImagePath), ".svg", StringComparison.OrdinalIgnoreCase))
                                {
                                    handImagePath = ConvertSvgToPng(handImagePath, Path.Combine(normalFolder, $"hand.png"));
                                }

                                CursorCreator.CreateCursor.Create(handImagePath, $"{normalFolder}\\hand.cur", $"{handOffsetX},{handOffsetY}", handOffsetX, handOffsetY);
                            }
                        }

                        // Runs after both images and .cur files have been handled, and passes the
                        // assembled CursorInfo to storage.
                        storageService.CreateCustomPackToDirectory(cursorInfo);

                        // Queued on the UI thread: the main window is brought forward and shown in
                        // the taskbar, and the home page is rebuilt.
                        App.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            App.Current.MainWindow.Activate();
                            App.Current.MainWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                            App.Current.MainWindow.ShowInTaskbar = true;
                            var vm = ServiceLocator.Current.GetInstance<MainViewModel>();
                            vm.OpenHomePage();
                            vm.ContentWorkArea = new HomeView();

                            // The lookup runs only when the queued action executes. An id not yet
                            // in the database makes HomeViewModel reload from the pack folder. A
                            // known id just has its stored name replaced, so re-adding an existing
                            // id renames it.
                            var storedPack = _database.GetPack(cursorInfo.Pack.Id);
                            if (storedPack == null)
                                ServiceLocator.Current.GetInstance<HomeViewModel>().RefillData(cursorInfo.PathPack);
                            else
                            {
                                storedPack.Name = cursorInfo.Pack.Name;
                                _database.database.Update(storedPack);
                            }
                        }));
                        // The reply uses the final pack name, fallback included, and the
                        // collection name from the message, e.g. 'Cursor pack CydeTra Creator #4
                        // added to Basics'.
                        var packName = cursorInfo?.Pack?.Name ?? "Unknown Pack";
                        var collectionName = jsonObject["collection"]?["name"]?.ToString() ?? "Unknown Collection";
                        var message = $"Cursor pack {packName} added to {collectionName}";
                        serializeResult = JsonConvert.SerializeObject(new { action = "add", message });
                        break;
                    default:
                        // Any other action is answered with an error naming it, after the pack has
                        // already been parsed.
                        serializeResult = JsonConvert.SerializeObject(new { action = "error", message = $"Unknown action: {action}" });
                        break;
                }

                // Only 'set' leaves this null.
                if (serializeResult != null)
                {
                    Send(serializeResult);
                }
            }
            catch (Exception ex)
            {
                // Exceptions from parsing, file work, downloads or the database all end here. Each
                // is answered with its message under action 'error' and is not rethrown.
                Send(JsonConvert.SerializeObject(new { action = "error", message = ex.Message }));
            }
        }

        /// <summary>
        /// Both paths go through GetFullPath, which collapses '.' and '..' segments. The base gets
        /// exactly one trailing separator, so C:\\packs2\\x does not pass as inside C:\\packs. The
        /// comparison ignores case, as Windows paths do.
        /// </summary>
        private static bool IsPathInside(string basePath, string path)
        {
            var fullBase = Path.GetFullPath(basePath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            var fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Renders the SVG at its picture bounds truncated to whole pixels, so a 31.7 × 32.2 cull
        /// rect gives a 31 × 32 bitmap. The result is encoded as PNG and overwrites pngPath.
        /// </summary>
        private string ConvertSvgToPng(string svgPath, string pngPath)
        {
            using (var svgDocument = new SKSvg())
            {
                svgDocument.Load(svgPath);
                using (var bitmap = new SkiaSharp.SKBitmap((int)svgDocument.Picture.CullRect.Width, (int)svgDocument.Picture.CullRect.Height))
                using (var canvas = new SkiaSharp.SKCanvas(bitmap))
                {
                    canvas.DrawPicture(svgDocument.Picture);
                    canvas.Flush();
                    using (var image = SkiaSharp.SKImage.FromBitmap(bitmap))
                    using (var data = image.Encode(SkiaSharp.SKEncodedImageFormat.Png, 100))
                    using (var stream = File.Create(pngPath))
                    {
                        data.SaveTo(stream);
                    }
                }
            }
            return pngPath;
        }

        /// <summary>
        /// Expects a data URI of the form 'data:&lt;mime&gt;;base64,&lt;data&gt;'. The part before
        /// the comma gives the MIME type, e.g. 'image/png', and the part after it the bytes.
        /// </summary>
        private string SaveImageAndGetPath(string base64String, string fileName)
        {
            var parts = base64String.Split(',');
            var imageFormat = parts[0].Split(':')[1].Split(';')[0];
            var imageDataBase64 = parts[1];

            // Find and delete existing file with the same name and different extension
            var fileNameWithoutExtension = Path.GetFileNameWithoutExtension(fileName);
            var directory = Path.GetDirectoryName(fileName);
            var existingFiles = Directory.GetFiles(directory, fileNameWithoutExtension + ".*");
            // Deletes every file sharing the base name, whatever its extension, so a PNG replacing
            // an earlier JPEG does not leave both. A file that cannot be deleted is skipped
            // silently.
            foreach (var existingFile in existingFiles)
            {
                try
                {
                    File.Delete(existingFile);
                }
                catch (Exception)
                {
                }
            }

            // GDI+ reads no SVG: its bytes are kept as they are, in an .svg file that the caller turns into a PNG.
            if (imageFormat == "image/svg+xml")
            {
                fileName = Path.ChangeExtension(fileName, "svg");
                File.WriteAllBytes(fileName, Convert.FromBase64String(imageDataBase64));
                return fileName;
            }

            using (MemoryStream ms = new MemoryStream(Convert.FromBase64String(imageDataBase64)))
            {
                // Payloads GDI+ can decode are written to fileName as given. A payload it cannot
                // read throws here, and the exception reaches OnMessage's catch.
                using (Image img = Image.FromStream(ms))
                {
                    img.Save(fileName);
                    return fileName;
                }
            }
        }


        /// <summary>
        /// Returns a new bitmap, owned by the caller, that is shadowSize pixels wider and taller
        /// than cursor. The first pass draws the cursor, then for each i copies of it shifted to
        /// (shadowSize-i-1, shadowSize) and (shadowSize, shadowSize-i-1), clipped to the cursor's
        /// size. That bitmap is then drawn shifted down by shadowSize, and the plain cursor is
        /// drawn shifted right by shadowSize on top. With shadowSize 1, a 32 × 32 cursor gives 33 ×
        /// 33.
        /// </summary>
        public static Bitmap AddShadowToCursor(Bitmap cursor, int shadowSize)
        {
            // Lấy kích thước của con trỏ chuột
            int cursorWidth = cursor.Width;
            int cursorHeight = cursor.Height;

            // Tạo một bitmap mới với kích thước của con trỏ chuột
            using (Bitmap cursorWithShadow = new Bitmap(cursorWidth, cursorHeight))
            {
                // Vẽ con trỏ chuột lên bitmap mới
                using (Graphics g = Graphics.FromImage(cursorWithShadow))
                {
                    g.DrawImage(cursor, new Rectangle(0, 0, cursorWidth, cursorHeight), new Rectangle(0, 0, cursorWidth, cursorHeight), GraphicsUnit.Pixel);

                    // Tạo hiệu ứng bóng
                    for (int i = 0; i < shadowSize; i++)
                    {
                        g.DrawImage(cursor, new Rectangle(shadowSize - i - 1, shadowSize, cursorWidth, cursorHeight), new Rectangle(0, 0, cursorWidth, cursorHeight), GraphicsUnit.Pixel);
                        g.DrawImage(cursor, new Rectangle(shadowSize, shadowSize - i - 1, cursorWidth, cursorHeight), new Rectangle(0, 0, cursorWidth, cursorHeight), GraphicsUnit.Pixel);
                    }
                }

                // Tạo bitmap mới với kích thước lớn hơn để chứa bóng và con trỏ chuột
                Bitmap cursorWithShadowAndMargins = new Bitmap(cursorWidth + shadowSize, cursorHeight + shadowSize);

                // Vẽ bóng và con trỏ chuột lên bitmap mới
                using (Graphics g = Graphics.FromImage(cursorWithShadowAndMargins))
                {
                    g.DrawImage(cursorWithShadow, new Rectangle(0, shadowSize, cursorWidth, cursorHeight), new Rectangle(0, 0, cursorWidth, cursorHeight), GraphicsUnit.Pixel);
                    g.DrawImage(cursor, new Point(shadowSize, 0));
                }

                // Trả về bitmap mới
                return cursorWithShadowAndMargins;
            }
        }

        /// <summary>
        /// Decodes the data URI payload in memory and returns a new bitmap padded by
        /// AddShadowToCursor with size 1. The caller disposes the result; the intermediate copy is
        /// freed at once.
        /// </summary>
        private Image SaveImage(string base64String, string fileName)

        {
            var parts = base64String.Split(',');
            var imageFormat = parts[0].Split(':')[1].Split(';')[0];
            var imageDataBase64 = parts[1];

            byte[] imageBytes = Convert.FromBase64String(imageDataBase64);
            using (MemoryStream ms = new MemoryStream(imageBytes))
            {
                using (Image img = Image.FromStream(ms))
                {
                    // Add shadow effect to image 
                    Bitmap bitmap = new Bitmap(img);
                    Bitmap bitmapWithShadow = AddShadowToCursor(bitmap, 1);
                    bitmap.Dispose();
                    return bitmapWithShadow;
                }
            }
        }

        /// <summary>
        /// Fetches url and writes the body to filePathWithoutExtension plus an extension from the
        /// content type: png, jpg, svg or gif, and png for any other type. A non-success status, a
        /// response without a Content-Type header or any other failure is rethrown as 'Failed to
        /// download image' with the cause inside.
        /// </summary>
        private async Task<string> DownloadImageFromUrlAsync(string url, string filePathWithoutExtension)
        {
            using (var httpClient = new HttpClient())
            {
                try
                {
                    var response = await httpClient.GetAsync(url);
                    response.EnsureSuccessStatusCode();

                    var contentType = response.Content.Headers.ContentType.MediaType;
                    string extension;

                    switch (contentType)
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
                            // Default to png if content type is not recognized
                            extension = "png";
                            break;
                    }

                    var filePath = $"{filePathWithoutExtension}.{extension}";
                    var imageBytes = await response.Content.ReadAsByteArrayAsync();
                    // WriteAllBytes overwrites a file of the same name; files with other
                    // extensions in the folder are left as they are.
                    await Task.Run(() => System.IO.File.WriteAllBytes(filePath, imageBytes));
                    return filePath;
                }
                catch (Exception ex)
                {
                    throw new Exception("Failed to download image", ex);
                }
            }
        }

        /// <summary>
        /// Called by 'set' before any system cursor is replaced. It applies an empty CursorType
        /// through the registry service, then the service's default cursor setting.
        /// </summary>
        public void ResetSystemCursors()
        {
            registryService.SetCydeTra(new CursorType());
            registryService.SetDefaultCursor();
        }

        /// <summary>
        /// Read only by the OriginValidator set in the constructor. List.Contains compares strings
        /// ordinally and case-sensitively.
        /// </summary>
        private static readonly List<string> AllowedOrigins = new List<string>
        {
            "https://site-a.example",
            "https://api.site-a.example",
            "https://site-b.example",
            "https://api.site-b.example",
            "https://site-c.example",
            "https://api.site-c.example",
            "https://site-d.example",
            "https://api.site-d.example",
            "https://api.site-e.example",
            "https://site-e.example",
            "https://site-f.example",
            "https://api.site-f.example",
            "https://site-g.example",
            "https://api.site-g.example",
            "http://localhost",
            "http://192.168.1.30"
        };
    }
}
