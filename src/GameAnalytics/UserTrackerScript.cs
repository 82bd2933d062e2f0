/*
 * Tracks user activity as small hand-built JSON entries. Scene loads and modal open/close events
 * are added to two static buffers. Each touch begin or end turns the buffered entries plus the tap
 * into one {"e":[...]} string, reports it as the "ut" event keyed by the user's uid, and clears
 * the buffers. Each entry holds DateTime.Now ticks under "tc" and a short type code under "t".
 * Setup runs at most once per process, from the first instance's Start, and only when
 * AnalyticsSettings.TapTracker is on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace GameAnalytics
{
    public class UserTrackerScript : MonoBehaviour
    {
        /// <summary>
        /// Static, so it survives scene loads and stops later instances from subscribing the
        /// handlers a second time.
        /// </summary>
        private static bool _isInitialized;

        /// <summary>
        /// Scene entries are always placed before modal entries in a bundle, whatever their real
        /// order. Only "tc" shows when each one happened.
        /// </summary>
        private static List<string> SceneBuffer = new List<string>();
        private static List<string> ModalBuffer = new List<string>();

        private static void InitTrackers() 
        {
            EventManager.onModalWindowOpen.Subscribe(window =>
            {
                // The "(Clone)" suffix is stripped so the entry holds the window's base name under
                // "d.n". "mo" marks an open and "mc" a close.
                ModalBuffer.Add($@"{{""tc"":{DateTime.Now.Ticks},""t"":""mo"",""d"":{{""n"":""{window.name.Replace("ModalWindow(Clone)", string.Empty)}""}}}}");
            });
            EventManager.onModalWindowClose.Subscribe(window =>
            {
                ModalBuffer.Add($@"{{""tc"":{DateTime.Now.Ticks},""t"":""mc"",""d"":{{""n"":""{window.name.Replace("ModalWindow(Clone)", string.Empty)}""}}}}");
            });
            // The handler passes only the build index. OnSceneLoaded checks the active scene's
            // name itself.
            SceneManager.sceneLoaded += (scene, mode) => OnSceneLoaded(scene.buildIndex);
        }

        public static void OnSceneLoaded(int id)
        {
            string data = "{}";

            // Inside the game-level scene the entry also gets "lt", the current level type as an
            // integer. For example, id 3 gives {"i":3,"lt":1} there and {"i":3} elsewhere.
            if(SceneManager.GetActiveScene().name == GameManagersScript.scenes[Scenes.GameLevel])
            {
                data = $"{{\"i\":{id},\"lt\":{(int)GameManagersScript.CurrentLevel.Type}}}";
            } 
            else
            {
                data = $"{{\"i\":{id}}}";
            }

            var scene = $@"{{""tc"":{DateTime.Now.Ticks},""t"":""sl"",""d"":{data}}}";

            SceneBuffer.Add(scene);
        }

        /// <summary>
        /// Factors that scale touch positions to a 1920x1080 reference. A 1280-pixel-wide
        /// resolution gives 1920/1280 = 1.5, so x = 640 is reported as 960.
        /// </summary>
        private static float tapPosScaleX = 1f;
        private static float tapPosScaleY = 1f;

        private static void OnTapDown(Vector2 position)
        {         
            // Coordinates are already scaled and are truncated to integers.
            var tap = $@"{{""tc"":{DateTime.Now.Ticks},""t"":""td"",""d"":{{""x"":{(int)position.x},""y"":{(int)position.y}}}}}";
            
            SendEventBundle(tap);
        }

        private static void OnTapUp(Vector2 position)
        {
            var tap = $@"{{""tc"":{DateTime.Now.Ticks},""t"":""tu"",""d"":{{""x"":{(int)position.x},""y"":{(int)position.y}}}}}";

            SendEventBundle(tap);
        }

        /// <summary>
        /// Buffered entries are sent only when a tap happens. Until then they wait, however long
        /// that takes.
        /// </summary>
        private static void SendEventBundle(string tapEvent) 
        {
            List<string> bundle = SceneBuffer.Concat(ModalBuffer).ToList();

            bundle.Add(tapEvent);

            // The buffers are cleared before reporting, so the next bundle never repeats these
            // entries.
            SceneBuffer.Clear();
            ModalBuffer.Clear();

            string bundleString = "{\"e\":[";

            // Joins the entries with commas. With empty buffers the result is {"e":[tap]}.
            for (int i = 0; i < bundle.Count; i++)
            {
                bundleString += bundle[i];
                if (i + 1 != bundle.Count)
                {
                    bundleString += ',';
                }
            }

            bundleString += "]}";
            AnalyticsV2.Event("ut", new Dictionary<string, object> { { ServerInteractionScript.uid, bundleString } });
        }

        private void Start()
        {        
            // Only the first instance with tracking enabled initializes and is kept across scenes.
            // Every other instance removes its own GameObject.
            if (!_isInitialized && AnalyticsSettings.TapTracker)
            {
                InitTrackers();
                // Screen.currentResolution is read once here, so the factors do not follow later
                // resolution changes.
                tapPosScaleX = 1920f / Screen.currentResolution.width;
                tapPosScaleY = 1080f / Screen.currentResolution.height;
                _isInitialized = true;
                DontDestroyOnLoad(this);
            }
            else
            {
                Destroy(gameObject);
            }

            // With TapTracker off the trackers are not subscribed and the object is removed.
            if (!AnalyticsSettings.TapTracker)
            {
                Destroy(gameObject);
            }
        }

        private void Update()
        {                    
            // Checks every touch each frame, ordered by fingerId. Each new touch sends its own
            // bundle, so only the first one that frame carries the buffered entries.
            Input.touches.OrderBy(t => t.fingerId).Where(touch => touch.phase == TouchPhase.Began).ToList().ForEach(touch =>
            {
                OnTapDown(new Vector2(touch.position.x * tapPosScaleX, touch.position.y * tapPosScaleY));

                if (AnalyticsSettings.TapTrackerLog) DgLog.Log("[GA] TOUCH BEGAN TRACKED");
            });

            // Cancelled touches are reported as tap-up too.
            Input.touches.OrderBy(t => t.fingerId).Where(touch => touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled).ToList().ForEach(touch =>
            {
                OnTapUp(new Vector2(touch.position.x * tapPosScaleX, touch.position.y * tapPosScaleY));

                if (AnalyticsSettings.TapTrackerLog) DgLog.Log("[GA] TOUCH BEGAN TRACKED");
            });
        }
    }
}
