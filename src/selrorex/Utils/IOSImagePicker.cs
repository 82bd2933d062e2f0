using System;
using UnityEngine;

namespace selrorex.Utils
{
    public static class IOSImagePicker
    {
        /// <summary>
        /// Each call replaces the Completed and Failed handlers on the single picker instance, so
        /// only the latest caller's callbacks run.
        /// </summary>
        public static void Show(Action<Texture2D> textureCallback, Action<string> errorCallback)
        {
            Singleton<Kakera.Unimgpicker>.GetInstance("Unimgpicker").Completed = delegate (string path) {
                Texture2D loadedTexture = LoadImage(path);
                textureCallback(loadedTexture);
            };

            Singleton<Kakera.Unimgpicker>.GetInstance("Unimgpicker").Failed = delegate (string message)
            {
                errorCallback(message);
            };

            Singleton<Kakera.Unimgpicker>.GetInstance("Unimgpicker").Show("title", "outputFileName", 1024);
        }

        static Texture2D LoadImage(string path) {
            WWW www = new WWW("file://" + path);

            // Spins until the local file has loaded, so the calling thread blocks until then.
            while (!www.isDone) { }

            Texture2D texture = www.texture;

            return texture;
        }
    }
}
