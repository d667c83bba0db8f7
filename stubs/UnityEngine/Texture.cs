// Stand-in for the Unity engine (UnityEngine): textures with real RGBA pixels (decoded by
// StbImageSharp, encoded by StbImageWriteSharp), sprites, and the device camera (WebCamTexture),
// which shows the picture file named by the setting APP_CAMERA. Not Unity.
using System;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
        // RGBA rows, bottom row first as in Unity.
        internal byte[] rgba = new byte[0];

        internal static byte[] FlipRows(byte[] src, int w, int h)
        {
            var dst = new byte[src.Length];
            for (int y = 0; y < h; y++) Buffer.BlockCopy(src, y * w * 4, dst, (h - 1 - y) * w * 4, w * 4);
            return dst;
        }

        public Color32[] GetPixels32()
        {
            var px = new Color32[width * height];
            for (int i = 0; i < px.Length; i++) px[i] = new Color32(rgba[i * 4], rgba[i * 4 + 1], rgba[i * 4 + 2], rgba[i * 4 + 3]);
            return px;
        }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width; this.height = height;
            rgba = new byte[width * height * 4];
        }

        public bool LoadImage(byte[] data)
        {
            try
            {
                var img = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
                width = img.Width; height = img.Height;
                rgba = FlipRows(img.Data, width, height);
                return true;
            }
            catch (Exception) { return false; }
        }

        public byte[] EncodeToPNG()
        {
            using (var ms = new MemoryStream())
            {
                new ImageWriter().WritePng(FlipRows(rgba, width, height), width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms);
                return ms.ToArray();
            }
        }

        /// <summary>Reads the given area of the screen (the camera's picture drawn over the whole screen).</summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            var screen = WebCamTexture.Screen;
            for (int y = 0; y < (int)source.height && destY + y < height; y++)
                for (int x = 0; x < (int)source.width && destX + x < width; x++)
                {
                    int o = ((destY + y) * width + destX + x) * 4;
                    if (screen == null || screen.width == 0) { rgba[o] = rgba[o + 1] = rgba[o + 2] = 0; rgba[o + 3] = 255; continue; }
                    int sx = (int)((source.x + x) * screen.width / Screen.width), sy = (int)((source.y + y) * screen.height / Screen.height);
                    sx = Math.Clamp(sx, 0, screen.width - 1); sy = Math.Clamp(sy, 0, screen.height - 1);
                    Buffer.BlockCopy(screen.rgba, (sy * screen.width + sx) * 4, rgba, o, 4);
                }
        }

        public void Apply() { }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, name = texture.name };
        }
    }

    public class WebCamTexture : Texture
    {
        // The last picture the camera showed: what the screen draws and ReadPixels reads back.
        internal static Texture2D screen;
        static WebCamTexture playing;
        // What the screen shows now: a playing camera's current picture.
        internal static Texture2D Screen { get { if (playing != null && playing.isPlaying) playing.Capture(); return screen; } }
        Texture2D frame;
        public bool isPlaying { get; private set; }

        public WebCamTexture() { }
        public WebCamTexture(int requestedWidth, int requestedHeight) { }

        /// <summary>Setting APP_CAMERA: the picture file the camera shows (the example's camera command sets it).</summary>
        public static string PictureFile
        {
            get { return Environment.GetEnvironmentVariable("APP_CAMERA") ?? ""; }
            set { Environment.SetEnvironmentVariable("APP_CAMERA", value); }
        }

        string loaded;
        void Capture()
        {
            var file = PictureFile;
            if (file != loaded || frame == null)
            {
                loaded = file;
                var t = new Texture2D(2, 2);
                if (File.Exists(file) && t.LoadImage(File.ReadAllBytes(file))) frame = t;
                else { frame = null; return; }
                width = frame.width; height = frame.height; rgba = frame.rgba;
            }
            screen = frame;
        }

        public void Play() { isPlaying = true; loaded = null; playing = this; Capture(); }
        public void Stop() { isPlaying = false; }
        public void Pause() { isPlaying = false; }

        /// <summary>A playing camera delivers a new picture every frame.</summary>
        public bool didUpdateThisFrame
        {
            get { if (!isPlaying) return false; Capture(); return frame != null; }
        }
    }
}
