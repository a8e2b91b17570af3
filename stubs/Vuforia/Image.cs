// Stand-in for the Vuforia Engine SDK: Vuforia.Image, one camera frame in the pixel format that
// was asked for. Pixels holds the rows top row first, each BufferWidth pixels long with no padding:
// GRAYSCALE is one byte per pixel (BufferWidth*BufferHeight bytes), RGB888 three (R, G, B).
// The stand-in's frames are never padded, so BufferWidth/BufferHeight equal Width/Height.
namespace Vuforia
{
    public class Image
    {
        /// <summary>Pixel formats a frame can be asked for (numbers as in Vuforia).</summary>
        public enum PIXEL_FORMAT
        {
            UNKNOWN_FORMAT = 0,
            RGB888 = 2,
            GRAYSCALE = 4,
        }

        internal Image(byte[] pixels, int width, int height)
        {
            Pixels = pixels;
            Width = width;
            Height = height;
            BufferWidth = width;
            BufferHeight = height;
        }

        /// <summary>Width of the picture in pixels.</summary>
        public int Width { get; private set; }

        /// <summary>Height of the picture in pixels.</summary>
        public int Height { get; private set; }

        /// <summary>Width of one row of Pixels, in pixels.</summary>
        public int BufferWidth { get; private set; }

        /// <summary>Number of rows in Pixels.</summary>
        public int BufferHeight { get; private set; }

        /// <summary>The frame's pixel bytes (a copy of its own; the caller may change it).</summary>
        public byte[] Pixels { get; private set; }
    }
}
