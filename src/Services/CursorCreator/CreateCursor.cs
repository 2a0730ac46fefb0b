/*
 * Turns a PNG image into a cursor file by slicing its first frame into the sizes in SettingsApp,
 * with the given offsets, and writing the result to the output path.
 */
using CydeTra.Models;
using System;
using System.IO;
using System.Linq;
using System.Windows.Media.Imaging;

namespace CydeTra.Services.CursorCreator
{
    public class CreateCursor
    {
        public static bool Create(string input, string output, string hot_spots, int offsetX, int offsetY)
        {
            // Any failure is caught and reported only as false, whether the input is not a
            // readable PNG, slicing fails or the output cannot be written.
            try
            {
                // Lấy ảnh từ đường dẫn input
                var img = new PngBitmapDecoder(new Uri(input), BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad).Frames.First();

                CursorCreatorIcon icon = Slicer.SliceBitmap(img, SettingsApp.Sizes, offsetX, offsetY);

                // Lưu vào đường dẫn output
                using (var fileStream = new FileStream(output, FileMode.Create))
                {
                    icon.Save(fileStream, true, true);
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
    }
}
