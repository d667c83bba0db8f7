// Stand-in for the camera-shot plug-in (CameraShot): "taking" a photo loads the camera's picture
// file (setting APP_CAMERA) into a Texture2D and raises onImageLoad on the frame loop, or onError
// when there is no picture. Not the plug-in.
using System;
using System.IO;
using UnityEngine;

namespace CameraShot
{
    public static class CameraShotEventListener
    {
        public static event Action<string> onImageSaved;
        public static event Action<string, Texture2D> onImageLoad;
        public static event Action<string> onError;
        public static event Action onCancel;

        internal static void Loaded(string path, Texture2D tex) { onImageLoad?.Invoke(path, tex); }
        internal static void Failed(string msg) { onError?.Invoke(msg); }
        internal static void Unused() { onImageSaved?.Invoke(null); onCancel?.Invoke(); }
    }

    public static class AndroidCameraShot
    {
        public static void GetTexture2DFromCamera(bool saveToGallery, int sizeFactor, int quality)
        {
            var path = WebCamTexture.PictureFile;
            Player.Post(() =>
            {
                var tex = new Texture2D(2, 2);
                if (File.Exists(path) && tex.LoadImage(File.ReadAllBytes(path))) CameraShotEventListener.Loaded(path, tex);
                else CameraShotEventListener.Failed("no picture: " + path);
            });
        }
    }
}
