namespace selrorex
{
    using Facebook.Unity;
    using System;
    using System.Collections;
    using UnityEngine;

    /// <summary>
    /// Every share link carries the source and type query values plus the player's uid, so the
    /// tracker can tell the channels and the level or city shares apart.
    /// </summary>
    public static class Share
    {

        /// <summary>
        /// The callback runs only when the result has no error and was not cancelled. Otherwise
        /// nothing happens, and a failure is not reported.
        /// </summary>
        public static void FacebookBestInLavel(UnityEngine.Events.UnityAction successCallback)
        {
            // The uid is appended without escaping, so it must be valid inside a URI query string.
            var linkCallback = new Uri("https://redirect.appmetrica.yandex.com/serve/YOUR_TRACKING_ID?source=FB_Sharing&type=sharing_level&user=" + ServerInteractionScript.uid);
            var iconUri = new Uri("https://files.puzzle-media.example/mediafiles/puzzland/share_screenshot.png");
            FB.FeedShare(string.Empty, linkCallback, "PuzzLand", GameManagersScript.Localization.share_Caption, GameManagersScript.Localization.share_Body_Level, iconUri, string.Empty, result =>
            {
                // Was there an error or did the user hit okay or share?
                // Then call the success callback, otherwise don't do anything
                if (string.IsNullOrEmpty(result.Error) && !result.Cancelled)
                {
                    successCallback();
                }

            });
        }

        /// <summary>
        /// This is the same flow as the level share, but with type=sharing_city and the city body
        /// text.
        /// </summary>
        public static void FacebookBestInCity(UnityEngine.Events.UnityAction successCallback)
        {
            var linkCallback = new Uri("https://redirect.appmetrica.yandex.com/serve/YOUR_TRACKING_ID?source=FB_Sharing&type=sharing_city&user=" + ServerInteractionScript.uid);
            var iconUri = new Uri("https://files.puzzle-media.example/mediafiles/puzzland/share_screenshot.png");
            FB.FeedShare(string.Empty, linkCallback, "PuzzLand", GameManagersScript.Localization.share_Caption, GameManagersScript.Localization.share_Body_City, iconUri, string.Empty, result =>
            {
                // Was there an error or did the user hit okay or share?
                // Then call the success callback, otherwise don't do anything
                if (string.IsNullOrEmpty(result.Error) && !result.Cancelled)
                {
                    successCallback();
                }

            });
        }

        /// <summary>
        /// Calling this only builds the iterator. It has to be started as a coroutine before any
        /// sharing happens.
        /// </summary>
        public static IEnumerator OtherBestInLevel()
        {
            // The link goes on its own line after the body text, inside the shared text.
            string message = GameManagersScript.Localization.share_Body_Level + " \n" + "https://redirect.appmetrica.yandex.com/serve/YOUR_TRACKING_ID?source=Other_Sharing&type=sharing_level&user=" + ServerInteractionScript.uid;
            string imagePath = "https://files.puzzle-media.example/mediafiles/puzzland/share_screenshot.png";
            return Go(message, imagePath, "С кем ты хочешь поделиться?");
        }

        public static IEnumerator OtherBestInCity()
        {
            string message = GameManagersScript.Localization.share_Body_City + " \n" + "https://redirect.appmetrica.yandex.com/serve/YOUR_TRACKING_ID?source=Other_Sharing&type=sharing_city&user=" + ServerInteractionScript.uid;
            string imagePath = "https://files.puzzle-media.example/mediafiles/puzzland/share_screenshot.png";
            return Go(message, imagePath, "С кем ты хочешь поделиться?");
        }

        /// <summary>
        /// An iOS build takes the iOS path; every other build sends to Android.
        /// </summary>
        public static IEnumerator Go(string message, string imagePath, string chooseDialogCaption)
        {
#if UNITY_IOS
                yield return IOS(message, imagePath, chooseDialogCaption);
#else
                yield return Android(message, imagePath, chooseDialogCaption);
#endif
        }

        /// <summary>
        /// AndroidJavaClass and AndroidJavaObject only work on an Android device. On other
        /// platforms these calls fail.
        /// </summary>
        public static IEnumerator Android(string message, string imagePath, string chooseDialogCaption)
        {
            // Wait till the end of the frame so the user sees the graphics update before coding takes over
            yield return new WaitForEndOfFrame();

            // Get all the classes / objects we need for chooser
            AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent"); ///> Intent class we will have to create
            AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent"); ///> Describes the intent we want to SEND

            AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri"); ///> We'll need to call Uri.parse(...) to create one of these Uri's that the intent intent object can use
            // The image is passed as a web URL in EXTRA_STREAM, not as a local file or content
            // URI, so target apps may ignore it.
            AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("parse", imagePath); ///> Actually call Uri.Parse and get a reference to the object

            // Set the properties of the intent object
            intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), message);
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uriObject);
            intentObject.Call<AndroidJavaObject>("setType", "*/*");

            // Get the current activity (you need this for starting another new Android Activity such as a chooser - which is what we're using next)
            AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");

            // Get a reference to the Create Chooser method
            AndroidJavaObject jChooser = intentClass.CallStatic<AndroidJavaObject>("createChooser", intentObject, chooseDialogCaption);

            // Call startActivity on the current running activity, passing in our newly created chooser on the intent object we wish to share
            currentActivity.Call("startActivity", jChooser);
        }

        /// <summary>
        /// This only waits for the end of the frame. It does no sharing.
        /// </summary>
        public static IEnumerator IOS(string message, string imagePath, string chooseDialogCaption)
        {
            // Wait till the end of the frame so the user sees the graphics update before coding takes over
            yield return new WaitForEndOfFrame();
        }
    }
}
