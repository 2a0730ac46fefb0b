/*
 * A multi-size cursor or icon file: a header, one 16-byte directory entry per image, then each
 * image's data. An image is either PNG-encoded or a 32-bit bitmap (a BITMAPINFOHEADER of double
 * height, the BGRA pixels bottom-up, then the AND mask bottom-up).
 */
using System.Collections.Generic;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace CydeTra.Services.CursorCreator
{
    public class CursorCreatorIcon
    {
        public List<SingleImage> Images { get; } = new List<SingleImage>();

        /// <param name="asCursor">A cursor file (resource type 2) with each image's hotspot; else an icon file (type 1).</param>
        /// <param name="asBitmap">Each image as a 32-bit bitmap with its mask; else PNG-encoded.</param>
        public void Save(Stream stream, bool asCursor, bool asBitmap)
        {
            var data = new List<byte[]>();
            foreach (var image in Images)
            {
                data.Add(asBitmap ? EncodeBitmap(image) : EncodePng(image.Image));
            }

            var writer = new BinaryWriter(stream);
            writer.Write((ushort)0);
            writer.Write((ushort)(asCursor ? 2 : 1));
            writer.Write((ushort)Images.Count);

            int offset = 6 + 16 * Images.Count;
            for (int i = 0; i < Images.Count; i++)
            {
                var image = Images[i];
                // A width or height of 256 is written as 0.
                writer.Write((byte)image.Image.PixelWidth);
                writer.Write((byte)image.Image.PixelHeight);
                writer.Write((byte)0);
                writer.Write((byte)0);
                writer.Write((ushort)(asCursor ? image.HotspotX : 1));
                writer.Write((ushort)(asCursor ? image.HotspotY : 32));
                writer.Write(data[i].Length);
                writer.Write(offset);
                offset += data[i].Length;
            }

            foreach (var bytes in data)
            {
                writer.Write(bytes);
            }
            writer.Flush();
        }

        private static byte[] EncodePng(BitmapSource image)
        {
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(image));
            using (var stream = new MemoryStream())
            {
                encoder.Save(stream);
                return stream.ToArray();
            }
        }

        private static byte[] EncodeBitmap(SingleImage image)
        {
            int width = image.Image.PixelWidth;
            int height = image.Image.PixelHeight;
            int maskRow = image.Mask.Length / height;
            var pixels = new byte[width * height * 4];
            new FormatConvertedBitmap(image.Image, PixelFormats.Bgra32, null, 0).CopyPixels(pixels, width * 4, 0);

            using (var stream = new MemoryStream())
            {
                var writer = new BinaryWriter(stream);
                writer.Write(40);
                writer.Write(width);
                writer.Write(height * 2);
                writer.Write((ushort)1);
                writer.Write((ushort)32);
                writer.Write(0);
                writer.Write(pixels.Length + image.Mask.Length);
                writer.Write(0);
                writer.Write(0);
                writer.Write(0);
                writer.Write(0);

                for (int y = height - 1; y >= 0; y--)
                {
                    writer.Write(pixels, y * width * 4, width * 4);
                }

                // The AND mask sets a bit for a transparent pixel, leftmost pixel in the high bit:
                // the opposite of the mask that CreateMask made, in both senses.
                for (int y = height - 1; y >= 0; y--)
                {
                    for (int i = 0; i < maskRow; i++)
                    {
                        byte opaque = image.Mask[y * maskRow + i];
                        byte reversed = 0;
                        for (int bit = 0; bit < 8; bit++)
                        {
                            if ((opaque & (1 << bit)) != 0)
                            {
                                reversed |= (byte)(0x80 >> bit);
                            }
                        }
                        writer.Write((byte)~reversed);
                    }
                }
                writer.Flush();
                return stream.ToArray();
            }
        }
    }
}
