/*
 * Reads a file's bytes on a worker thread while a coroutine waits, then decodes them into a
 * Texture2D on the Unity main thread, where textures are created. The callback gets null when the
 * read fails, the file is empty or decoding fails.
 */
using System;
using System.Collections;
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.Events;

public class MultiThreadTextureLoader
{
    ResourceRequest request; 

    public IEnumerator LoadTexture(string filePath, UnityAction<Texture2D> callback)
    {
        byte[] fileData = new byte[0];

        Thread loadTextureThread = new Thread(() =>
        {
            try
            {
                fileData = File.ReadAllBytes(filePath);
            }
            catch(Exception e)
            {
                DgLog.Log($"[{GetType().Name}] Error: {e}");
            }
        });
        loadTextureThread.Start();

        // WaitUntil checks once per frame, and after the thread stops, fileData holds either the
        // bytes read or the initial empty array.
        yield return new WaitUntil(() => loadTextureThread.ThreadState == System.Threading.ThreadState.Stopped);

        Texture2D texture = null;
        if (fileData.Length > 0)
        {
            texture = new Texture2D(2, 2);
            if (!texture.LoadImage(fileData))
            {
                // Bytes that are no image give null, as a failed read does.
                texture = null;
            }
        }

        callback.Invoke(texture);
    }
}
