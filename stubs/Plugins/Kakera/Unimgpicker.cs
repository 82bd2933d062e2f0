// Stand-in for the native image picker plugin (Kakera.Unimgpicker): this device has no gallery, so every pick fails.
using System;
using UnityEngine;

namespace Kakera
{
    public class Unimgpicker : MonoBehaviour
    {
        public delegate void ImageDelegate(string path);
        public delegate void ErrorDelegate(string message);

        public ImageDelegate Completed;
        public ErrorDelegate Failed;

        public void Show(string title, string outputFileName, int maxSize)
        {
            Console.Error.WriteLine("[Image picker stand-in] " + title + ": no image to pick");
            if (Failed != null)
            {
                Failed("No image picker on this device");
            }
        }
    }
}
