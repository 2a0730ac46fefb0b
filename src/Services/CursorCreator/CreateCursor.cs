using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Media.Imaging;

namespace CydeTra.Services.CursorCreator
{
    public class CreateCursor
    {
        public static bool Create(string input, string output, string hot_spots, int offsetX, int offsetY)
        {
            try
            {
                // Lấy ảnh từ đường dẫn input
                var img = new PngBitmapDecoder(new Uri(input), BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad).Frames.First();
                var sizes = new List<int>() { 24, 32, 48, 56, 64, 72, 80, 88, 96, 104, 112, 120, 128, 136, 144, 152, 160, 176, 184, 192 };
                var hot_spots2 = hot_spots.Split(',').Select(s => Double.Parse(s, NumberFormatInfo.InvariantInfo));
                var hots = hot_spots2.Zip(hot_spots2.Skip(1), (x, y) => new Point(Convert.ToInt32(x), Convert.ToInt32(y)));

                CursorCreatorIcon img2 = null;
                img2 = Slicer.SliceBitmap(img, sizes, offsetX, offsetY);

                // Lưu vào đường dẫn output
                using (var fileStream = new FileStream(output, FileMode.Create))
                {
                    img2.Save(fileStream, true, true);
                }
            }
            catch (Exception ex)
            {
                return false;
            }
            return true;
        }
    }
}
