using UnityEngine;
using UnityEngine.SceneManagement;

namespace Player
{
    /// <summary>
    /// The loading scene ("Loading"): the splash canvas whose LoadingProgress boots the game and loads
    /// the next scene, the persistent managers (each keeps its first copy across loads and a later copy
    /// destroys itself), and the tagged canvases that the boot's windows open under.
    /// </summary>
    public static class LoadingScene
    {
        static GameObject afterPreloaderPrefab;
        static GameObject soundEffectPrefab;

        public static void Register()
        {
            SceneManager.RegisterScene(SceneManagerScript.LoadingSceneName, BuildScene);
        }

        static void BuildScene()
        {
            Common.Camera();
            SplashScreen();
            Managers();
            Common.Canvases("UI");
        }

        /// <summary>"SplashScreenCanvas" with LoadingProgress, its progress and version texts.</summary>
        static void SplashScreen()
        {
            Canvas canvas = Common.ScreenCanvas("SplashScreenCanvas", null, 5);
            var progress = canvas.gameObject.AddComponent<LoadingProgress>();
            progress.loadingProgressText = Build.Text("LoadingText", canvas.transform);
            progress.versionText = Build.Text("VersionText", canvas.transform);
            progress.afterPreloaderPrefab = AfterPreloaderPrefab();
        }

        /// <summary>The overlay that fades out after the preloader: Canvas, Animator with "fadeout", AfterPreloaderScript.</summary>
        static GameObject AfterPreloaderPrefab()
        {
            if (afterPreloaderPrefab == null)
            {
                afterPreloaderPrefab = Engine.CreatePrefab(() =>
                {
                    Canvas canvas = Build.Canvas("AfterPreloaderCanvas");
                    canvas.renderMode = RenderMode.ScreenSpaceCamera;
                    Build.Animator(canvas.gameObject, ("fadeout", 0.5f), ("idle_on", 0.5f), ("idle_off", 0.5f));
                    canvas.gameObject.AddComponent<AfterPreloaderScript>();
                    return canvas.gameObject;
                });
            }
            return afterPreloaderPrefab;
        }

        /// <summary>The managers that live through every scene.</summary>
        static void Managers()
        {
            GameObject managers = Build.Go("GameManagers");
            managers.AddComponent<GameManagersScript>();
            managers.AddComponent<SceneManagerScript>();

            Build.Go("ServerInteraction").AddComponent<ServerInteractionScript>();
            Build.Go("FileManager").AddComponent<FileManager>();

            var modals = Build.Go("ModalWindowsManager").AddComponent<ModalWindowsManager>();
            // Indexed by ButtonColorType: Blue, Yellow.
            modals.buttonSprites = new[] { Build.Sprite("ButtonBlue"), Build.Sprite("ButtonYellow") };

            GameObject sound = Build.Go("SoundManager", null, "SoundManager");
            sound.AddComponent<AudioSource>();
            sound.AddComponent<SoundManagerScript>().SoundEffectObject = SoundEffectPrefab();
            SceneExtras.Loading(managers, GameObject.Find("SplashScreenCanvas").transform);
        }

        /// <summary>One sound effect: an AudioSource and the SoundEffectScript that plays it (its field set, as Init runs before Start).</summary>
        static GameObject SoundEffectPrefab()
        {
            if (soundEffectPrefab == null)
            {
                soundEffectPrefab = Engine.CreatePrefab(() =>
                {
                    GameObject go = Build.Go("SoundEffectObject");
                    go.AddComponent<SoundEffectScript>().audioSource = go.AddComponent<AudioSource>();
                    return go;
                });
            }
            return soundEffectPrefab;
        }
    }
}
