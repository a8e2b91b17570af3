// Stand-in for the Vuforia Engine SDK: CameraDevice, the device camera. The camera always shows one
// still picture: the image file named by the setting VUFORIA_CAMERA_IMAGE (an environment variable,
// read on every call so a run or test may change it; a relative path is taken from the current
// folder). The file is decoded by StbImageSharp (PNG, JPEG, BMP, TGA, GIF: its first picture, PSD,
// HDR), a transparent picture lies on white paper, and it is cached until the file changes.
// A frame format is delivered only after SetFrameFormat(format, true), as in Vuforia. With the
// setting unset, the file missing or unreadable (a warning is logged once), or the format not
// asked for, GetCameraImage returns null: a camera with no frame yet. Focus modes are accepted and
// change nothing on a still picture.
using System;
using System.Collections.Generic;
using System.IO;
using StbImageSharp;
using UnityEngine;

namespace Vuforia
{
    public sealed class CameraDevice
    {
        /// <summary>Name of the setting (environment variable) holding the camera image's path.</summary>
        public const string ImageSetting = "VUFORIA_CAMERA_IMAGE";

        /// <summary>Focus modes the project asks for (numbers as in Vuforia).</summary>
        public enum FocusMode
        {
            FOCUS_MODE_TRIGGERAUTO = 1,
            FOCUS_MODE_CONTINUOUSAUTO = 2,
        }

        private static readonly CameraDevice instance = new CameraDevice();

        private readonly object gate = new object();
        private readonly HashSet<Image.PIXEL_FORMAT> formats = new HashSet<Image.PIXEL_FORMAT>();
        private Picture picture;

        private CameraDevice()
        {
        }

        public static CameraDevice Instance
        {
            get { return instance; }
        }

        /// <summary>Always succeeds; a still picture has nothing to focus.</summary>
        public bool SetFocusMode(FocusMode mode)
        {
            return true;
        }

        /// <summary>Asks the camera to deliver (enabled) or stop delivering frames in a format.
        /// False for a format the camera cannot give.</summary>
        public bool SetFrameFormat(Image.PIXEL_FORMAT format, bool enabled)
        {
            if (format != Image.PIXEL_FORMAT.GRAYSCALE && format != Image.PIXEL_FORMAT.RGB888) return false;
            lock (gate)
            {
                if (enabled) formats.Add(format);
                else formats.Remove(format);
            }
            return true;
        }

        /// <summary>The current frame in the format asked for, or null when there is none.</summary>
        public Image GetCameraImage(Image.PIXEL_FORMAT format)
        {
            string path = Environment.GetEnvironmentVariable(ImageSetting);
            if (string.IsNullOrEmpty(path)) return null;
            lock (gate)
            {
                if (!formats.Contains(format)) return null;
                Picture p = Load(Path.GetFullPath(path));
                if (p == null || p.Rgb == null) return null;
                if (format == Image.PIXEL_FORMAT.RGB888)
                {
                    return new Image((byte[])p.Rgb.Clone(), p.Width, p.Height);
                }
                if (p.Gray == null) p.Gray = ToGray(p.Rgb);
                return new Image((byte[])p.Gray.Clone(), p.Width, p.Height);
            }
        }

        /// <summary>The camera stops (its VuforiaBehaviour was destroyed): asked formats are forgotten.</summary>
        internal void Stop()
        {
            lock (gate) formats.Clear();
        }

        private Picture Load(string fullPath)
        {
            FileInfo file = new FileInfo(fullPath);
            if (!file.Exists) return null;
            if (picture != null && picture.Path == fullPath && picture.Written == file.LastWriteTimeUtc && picture.Length == file.Length)
            {
                return picture;
            }
            picture = new Picture { Path = fullPath, Written = file.LastWriteTimeUtc, Length = file.Length };
            try
            {
                ImageResult decoded = ImageResult.FromMemory(File.ReadAllBytes(fullPath), ColorComponents.RedGreenBlueAlpha);
                picture.Width = decoded.Width;
                picture.Height = decoded.Height;
                picture.Rgb = OnWhite(decoded.Data, decoded.Width * decoded.Height);
            }
            catch (Exception e)
            {
                // Kept as a picture without pixels, so the warning is given once per file version.
                Debug.LogWarning("Vuforia camera: cannot read " + fullPath + ": " + e.Message);
            }
            return picture;
        }

        /// <summary>RGBA → RGB, each pixel laid over white by its alpha.</summary>
        private static byte[] OnWhite(byte[] rgba, int count)
        {
            byte[] rgb = new byte[count * 3];
            for (int i = 0; i < count; i++)
            {
                int a = rgba[i * 4 + 3];
                for (int c = 0; c < 3; c++)
                {
                    int v = rgba[i * 4 + c];
                    rgb[i * 3 + c] = (byte)((v * a + 255 * (255 - a) + 127) / 255);
                }
            }
            return rgb;
        }

        /// <summary>RGB → 8-bit luma (ITU-R BT.601 weights).</summary>
        private static byte[] ToGray(byte[] rgb)
        {
            byte[] gray = new byte[rgb.Length / 3];
            for (int i = 0; i < gray.Length; i++)
            {
                gray[i] = (byte)((299 * rgb[i * 3] + 587 * rgb[i * 3 + 1] + 114 * rgb[i * 3 + 2] + 500) / 1000);
            }
            return gray;
        }

        private sealed class Picture
        {
            public string Path;
            public DateTime Written;
            public long Length;
            public int Width;
            public int Height;
            public byte[] Rgb;
            public byte[] Gray;
        }
    }
}
