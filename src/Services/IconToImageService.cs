/*
 * Turns a drawing image into a Windows Forms cursor. It takes the mask and color bitmaps of a
 * temporary icon, marks them as a cursor with the chosen hotspot, and builds a new cursor handle
 * from them.
 */
using System.Drawing;
using System.Windows.Forms;

namespace CydeTra.Services
{
    public static class IconToImageService
    {
        /// <summary>
        /// A cursor made from the image, with its hotspot at the given point.
        /// </summary>
        public static Cursor CreateCursorFromImage(Image image, Point hotspot)
        {
            using (var bitmap = new Bitmap(image))
            {
                var icon = bitmap.GetHicon();
                UnsafeNative.GetIconInfo(icon, out UnsafeNative.ICONINFO iconInfo);
                UnsafeNative.DestroyIcon(icon);

                // With fIcon set to false, CreateIconIndirect builds a cursor, and only a cursor
                // uses the hotspot fields.
                iconInfo.fIcon = false;
                iconInfo.xHotspot = hotspot.X;
                iconInfo.yHotspot = hotspot.Y;
                var cursor = UnsafeNative.CreateIconIndirect(ref iconInfo);

                // CreateIconIndirect makes its own copies of the bitmaps, so the ones that
                // GetIconInfo created can be deleted here.
                UnsafeNative.DeleteObject(iconInfo.hbmMask);
                UnsafeNative.DeleteObject(iconInfo.hbmColor);
                return new Cursor(cursor);
            }
        }
    }
}
