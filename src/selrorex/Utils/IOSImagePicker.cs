/*
 * Opens the native image picker through the shared picker singleton and turns its result into a
 * Texture2D or an error message for the caller.
 */
using System;
using UnityEngine;

namespace selrorex.Utils
{
    public static class IOSImagePicker
    {
        public static void Show(Action<Texture2D> textureCallback, Action<string> errorCallback)
        {
            // Plain assignment replaces the handlers from any earlier Show call, so only the
            // latest caller's callbacks run.
            Singleton<Kakera.Unimgpicker>.GetInstance("Unimgpicker").Completed = delegate (string path) {
                textureCallback(LoadImage(path));
            };

            Singleton<Kakera.Unimgpicker>.GetInstance("Unimgpicker").Failed = delegate (string message)
            {
                errorCallback(message);
            };

            Singleton<Kakera.Unimgpicker>.GetInstance("Unimgpicker").Show("title", "outputFileName", 1024);
        }

        static Texture2D LoadImage(string path) {
            // The local file is read whole at once; the image sets the texture's size.
            Texture2D texture = new Texture2D(2, 2);
            texture.LoadImage(System.IO.File.ReadAllBytes(path));

            return texture;
        }
    }
}
