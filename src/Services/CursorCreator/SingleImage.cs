using System.Windows.Media.Imaging;

namespace CydeTra.Services.CursorCreator
{
    /// <summary>
    /// One size of a cursor: its image, the 1-bit mask that Slicer.CreateMask made from it (bit j of
    /// each byte set for the j-th opaque pixel of eight, rows top-down, padded to four bytes) and
    /// its hotspot.
    /// </summary>
    public class SingleImage
    {
        public BitmapSource Image { get; }
        public byte[] Mask { get; }
        public byte HotspotX { get; }
        public byte HotspotY { get; }

        public SingleImage(BitmapSource image, byte[] mask, byte hotspotX, byte hotspotY)
        {
            Image = image;
            Mask = mask;
            HotspotX = hotspotX;
            HotspotY = hotspotY;
        }
    }
}
