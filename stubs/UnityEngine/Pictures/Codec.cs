// Part of the Unity engine stand-in: JPEG/PNG decoding and encoding through SkiaSharp, with pixel
// rows bottom-up as Unity keeps them.
using System;
using SkiaSharp;

namespace UnityEngine
{
    internal static class Codec
    {
        // Decodes a JPEG or PNG into RGBA bytes, bottom row first. Null when the data is not a picture.
        public static byte[] Decode(byte[] data, out int width, out int height, out bool isPng)
        {
            width = height = 0;
            isPng = false;
            if (data == null || data.Length == 0) return null;
            using var stream = new SKMemoryStream(data);
            using var codec = SKCodec.Create(stream);
            if (codec == null) return null;
            isPng = codec.EncodedFormat == SKEncodedImageFormat.Png;
            var info = new SKImageInfo(codec.Info.Width, codec.Info.Height, SKColorType.Rgba8888, SKAlphaType.Unpremul);
            using var bitmap = new SKBitmap(info);
            var result = codec.GetPixels(info, bitmap.GetPixels());
            if (result != SKCodecResult.Success && result != SKCodecResult.IncompleteInput) return null;
            width = info.Width;
            height = info.Height;
            return FlipRows(bitmap.GetPixelSpan().ToArray(), width, height, 4, bitmap.RowBytes);
        }

        // Encodes RGBA bytes (bottom row first) as a JPEG.
        public static byte[] EncodeJpg(byte[] rgbaBottomUp, int width, int height, int quality)
        {
            var info = new SKImageInfo(width, height, SKColorType.Rgba8888, SKAlphaType.Opaque);
            using var bitmap = new SKBitmap(info);
            byte[] topDown = FlipRows(rgbaBottomUp, width, height, 4, width * 4);
            System.Runtime.InteropServices.Marshal.Copy(topDown, 0, bitmap.GetPixels(), topDown.Length);
            using var encoded = bitmap.Encode(SKEncodedImageFormat.Jpeg, Math.Clamp(quality, 1, 100));
            return encoded.ToArray();
        }

        // Reverses the row order (top-down <-> bottom-up), dropping any row padding.
        public static byte[] FlipRows(byte[] src, int width, int height, int bytesPerPixel, int srcRowBytes)
        {
            int row = width * bytesPerPixel;
            var dst = new byte[row * height];
            for (int y = 0; y < height; y++)
                Buffer.BlockCopy(src, y * srcRowBytes, dst, (height - 1 - y) * row, row);
            return dst;
        }
    }
}
