/*
 * Downloads a batch of files on one background thread while a coroutine checks each frame whether
 * it has finished, then passes the caller the paths that exist on disk. Each Request builds its
 * target path from FileManager.dataDir, its folder, its name and its format. Failures are logged
 * per file and the remaining files continue. DownloadList returns paths in request order, and
 * DownloadDict maps each fileName to its path. The callback runs from the coroutine, not from the
 * download thread.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using UnityEngine;

namespace selrorex
{
    public static class ImagesDownloader
    {
        public delegate void OnDownloadedList(List<string> filenames);
        public delegate void OnDownloadedDict(Dictionary<string, string> files);

        public class Request
        {
            public string imageURL;
            public string targetDir;
            public string fileName;
            public string fileFormat;
            public string filePath;
            /// <summary>
            /// When false, a file that already exists is kept and not downloaded again.
            /// </summary>
            public bool replace = true;

            public Request(string _imageURL, string _targetDir, string _fileName, string _fileFormat, bool _replace = true)
            {
                imageURL = _imageURL;
                targetDir = _targetDir;
                fileName = _fileName;
                fileFormat = _fileFormat;
                replace = _replace;
                CalculateFilePath(FileManager.dataDir);
            }

            /// <summary>
            /// Builds the path from FileManager.dataDir. For example, dataDir "D", targetDir
            /// "thumbs", fileName "42" and format "png" give "D/thumbs/42.png".
            /// </summary>
            public void CalculateFilePath(string persistentDataPath) => filePath = string.Format("{0}/{1}/{2}.{3}", FileManager.dataDir, targetDir, fileName, fileFormat);
        }

        public static IEnumerator DownloadList(List<Request> requests, OnDownloadedList callback)
        {
            foreach (Request request in requests)
            {
                request.CalculateFilePath(Application.persistentDataPath);
            }

            // Files are downloaded one at a time, in list order, on this single thread.
            Thread downloadThread = new Thread(() =>
            {
                foreach (Request request in requests)
                {
                    // Skipped files still count as results later, because they exist on disk.
                    if (!request.replace && File.Exists(request.filePath))
                    {
                        continue;
                    }

                    try
                    {
                        // This sets a process-wide static callback, so it also applies to every
                        // other ServicePointManager connection.
                        ServicePointManager.ServerCertificateValidationCallback = ValidateRemoteCertificate;
                        
                        using WebClient client = new WebClient();                       
                         // WebClient.DownloadFile does not create folders, so a missing target
                         // directory throws here and is only logged.
                         client.DownloadFile(new Uri(request.imageURL), request.filePath);
                    }
                    catch (Exception ex)
                    {
                        DgLog.Log("[ImagesDownloader] Error: " + ex);
                    }
                }
            });
            downloadThread.Start();

            // Checked once per frame until the thread stops.
            yield return new WaitUntil(() => { return downloadThread.ThreadState == ThreadState.Stopped; });

            // Lists only paths that exist now, in request order. This includes files kept because
            // replace was false, and old files whose download failed.
            callback(requests.Select(req => req.filePath).Where(File.Exists).ToList());

            yield break;
        }

        public static IEnumerator DownloadDict(List<Request> requests, OnDownloadedDict callback)
        {
            foreach (Request request in requests)
            {
                request.CalculateFilePath(Application.persistentDataPath);
            }

            // Same download loop as DownloadList. Only the result shape differs.
            Thread downloadThread = new Thread(() =>
            {
                foreach (Request request in requests)
                {
                    if (!request.replace && File.Exists(request.filePath))
                    {
                        continue;
                    }

                    try
                    {
                        ServicePointManager.ServerCertificateValidationCallback = ValidateRemoteCertificate;

                        using WebClient client = new WebClient();
                        client.DownloadFile(new Uri(request.imageURL), request.filePath);
                    }
                    catch (Exception ex)
                    {
                        DgLog.Log("[ImagesDownloader] Error: " + ex);
                    }
                }
            });
            downloadThread.Start();

            yield return new WaitUntil(() => { return downloadThread.ThreadState == ThreadState.Stopped; });

            Dictionary<string, string> callbackDict = new Dictionary<string, string>();

            foreach (Request request in requests)
            {
                if (File.Exists(request.filePath))
                {
                    // A duplicate fileName keeps the last request's path.
                    callbackDict[request.fileName] = request.filePath;
                }
            }

            // An empty dictionary means no requested file exists on disk.
            callback(callbackDict);
        }


        private static bool ValidateRemoteCertificate(object sender, System.Security.Cryptography.X509Certificates.X509Certificate cert, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors error)
        {
            // Accepts a certificate only when there are no policy errors.
            if (error == System.Net.Security.SslPolicyErrors.None) {
                return true;
            }

            System.Console.WriteLine ("X509Certificate [{0}] Policy Error: '{1}'",
                cert.Subject,
                error.ToString ());
            // Rejecting makes the download throw, and the loop catches and logs it for that file.
            return false;
        }
    }
}
