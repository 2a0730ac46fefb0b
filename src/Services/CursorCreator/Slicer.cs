/*
 * Builds a multi-size cursor icon from one bitmap. SliceBitmap scales the source once per
 * requested size, moves the hotspot by the same factor and pairs each scaled image with a 1-bit
 * transparency mask from CreateMask. Every size must be a multiple of 8, or CreateMask throws.
 */
using CydeTra.Services.CursorCreator;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Imaging;

namespace CydeTra.Services.CursorCreator
{
    internal static class Slicer
    {
        /// <summary>
        /// Scale comes from the width alone, so the source must be square for each scaled image to
        /// be dim by dim pixels.
        /// </summary>
        public static CursorCreatorIcon SliceBitmap(BitmapSource bmp, IEnumerable<int> dimensions, int tX, int tY)
        {
            CursorCreatorIcon builder = new CursorCreatorIcon();

            foreach (var dim in dimensions)
            {
                // Example: a 256-wide source at dim 32 gives scale 0.125, so hotspot (100, 40)
                // becomes (12, 5).
                var scale = (float)(dim / (double)bmp.PixelWidth);

                // The hotspot is stored as a byte, so scaled coordinates are expected to stay
                // within 0–255.
                var nHotX = (byte)Math.Floor(tX * scale);
                var nHotY = (byte)Math.Floor(tY * scale);

                var scaled = new TransformedBitmap(bmp, new System.Windows.Media.ScaleTransform(scale, scale));

                var mask = CreateMask(scaled, dim);

                builder.Images.Add(new SingleImage(scaled, mask, nHotX, nHotY));
            }

            return builder;
        }


        public static byte[] CreateMask(BitmapSource image, int dim)
        {
            if ((dim & 7) != 0)
            {
                //bad size, not divisible by 8
                throw new ArgumentException("bad size, not divisible by 8");
            }

            var raw = new uint[dim * dim];
            // Bytes per mask row, rounded up to a multiple of 4. For dim 24 this is 3 rounded up
            // to 4, and for dim 48 it is 6 rounded up to 8. Padding bytes stay zero.
            var rowSize = ((((dim + 7) / 8) + 3) & ~0x3);
            var mask = new byte[rowSize * dim];

            // Copied as Bgra32 (a PNG may be kept in any pixel format): 32 bits per pixel, with
            // alpha in the top byte of each uint.
            new FormatConvertedBitmap(image, System.Windows.Media.PixelFormats.Bgra32, null, 0).CopyPixels(raw, dim * 4, 0);

            for (var y = 0; y < dim; y++)
            {
                for (int i = 0; i < dim; i += 8)
                {
                    byte maskbyte = 0;

                    for (int j = 0; j < 8; j++)
                    {
                        // A pixel with alpha above 127 sets its bit, and bit j holds the j-th
                        // pixel of the group of eight.
                        if ((raw[j + i + y * dim] >> 24) > 127)
                        {
                            maskbyte |= (byte)(1 << j);
                        }
                    }

                    mask[(i / 8) + y * rowSize] = maskbyte;
                }
            }

            return mask;
        }

    }
}
