/*
 * The pack folders: one folder per pack under DirectoryPath, each with its info.customcur (a
 * CursorInfo as JSON), its cursors under Normal\ and its cursors-logo.png.
 */
using CydeTra.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;

namespace CydeTra.Services
{
    public class StorageService
    {
        /// <summary>
        /// The program's folder under the user's application data.
        /// </summary>
        public static string AppDataPath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "CydeTra");

        public string DirectoryPath { get; } = Path.Combine(AppDataPath, "Packs");

        public StorageService()
        {
            Directory.CreateDirectory(DirectoryPath);
        }

        /// <param name="path">The info.customcur file, or with isFolder the pack's folder that holds it.</param>
        public CursorInfo LoadPack(string path, bool isFolder = false)
        {
            return CursorInfo.FromJson(File.ReadAllText(isFolder ? path + "\\info.customcur" : path));
        }

        public void DeletePackFromFolder(string path)
        {
            if (Directory.Exists(path))
            {
                Directory.Delete(path, true);
            }
        }

        /// <summary>
        /// Writes info.customcur into PathPack, and the logo that Pack.Image names: the pack's
        /// arrow and pointer images side by side.
        /// </summary>
        public void CreateCustomPackToDirectory(CursorInfo cursorInfo)
        {
            Directory.CreateDirectory(cursorInfo.PathPack);
            File.WriteAllText(cursorInfo.PathPack + "\\info.customcur", JsonConvert.SerializeObject(cursorInfo, Formatting.Indented));

            // An .svg image was converted beside itself into a .png of the same name.
            List<Bitmap> images = new[] { cursorInfo.Pack.arrow, cursorInfo.Pack.pointer }
                .Where(path => !string.IsNullOrEmpty(path))
                .Select(path => path.EndsWith(".svg", StringComparison.OrdinalIgnoreCase) ? Path.ChangeExtension(path, ".png") : path)
                .Where(File.Exists)
                .Select(LoadBitmap)
                .ToList();
            if (images.Count == 0)
            {
                return;
            }

            using (var logo = new Bitmap(images.Sum(image => image.Width), images.Max(image => image.Height)))
            {
                using (var graphics = Graphics.FromImage(logo))
                {
                    int x = 0;
                    foreach (var image in images)
                    {
                        graphics.DrawImage(image, x, 0, image.Width, image.Height);
                        x += image.Width;
                        image.Dispose();
                    }
                }
                using (var stream = File.Create(cursorInfo.Pack.Image))
                {
                    logo.Save(stream, ImageFormat.Png);
                }
            }
        }

        private static Bitmap LoadBitmap(string path)
        {
            using (var stream = File.OpenRead(path))
            using (var image = Image.FromStream(stream))
            {
                return new Bitmap(image);
            }
        }
    }
}
