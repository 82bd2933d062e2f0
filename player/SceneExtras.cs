using GameAnalytics;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

namespace Player
{
    /// <summary>
    /// The components that no line of the game's code creates or finds, but that its scenes hold: each is
    /// placed in the scene its names and lookups point to, and runs as that scene runs.
    /// </summary>
    public static class SceneExtras
    {
        /// <summary>
        /// The loading scene: the tap tracker and the fade screen (both kept across loads: the tracker
        /// destroys a later copy, the fade screen lives on the managers' object, whose later copies go), the
        /// sound bridge (it finds the "SoundManager" tag) and the full-screen video overlay under the splash.
        /// </summary>
        public static void Loading(GameObject managers, Transform splash)
        {
            Build.Go("UserTracker").AddComponent<UserTrackerScript>();

            var fade = managers.AddComponent<FadeScript>();
            fade.blackScreen = managers.AddComponent<SpriteRenderer>();
            fade.blackScreen.color = new Color(0f, 0f, 0f, 0f);
            fade.fadeSpeed = 0.05f;

            Build.Go("SoundSet", splash).AddComponent<SoundSet>();

            // "VideoPlayer" (its clip, a blank placeholder of 3 s) and "VideoPlayer/ButtonExit".
            Canvas video = Build.Canvas("VideoCanvas", splash);
            var controller = video.gameObject.AddComponent<VideoPlayerController>();
            GameObject player = Build.Ui("VideoPlayer", video.transform);
            player.AddComponent<VideoPlayer>().clip = new VideoClip { name = "Video/Intro", length = 3.0 };
            Build.Button("ButtonExit", player.transform, controller.ButtonExitPress);
        }

        /// <summary>
        /// The album: the planet's frame animation on the planet button's Image, the header with the
        /// city's top user, the idle reset on the start-level button's animator, and the shine sweeping
        /// over the promo button (its Image with the emission material); the gem burst.
        /// </summary>
        public static void Album(Transform ui)
        {
            ui.Find("LowerPanel/PlanetButton").gameObject.AddComponent<PlanetAnimationController>();

            GameObject header = Build.Ui("AlbumTopUser", ui);
            var top = header.AddComponent<AlbumTopUserAvatar>();
            top.avatarImage = Build.Image("Avatar", header.transform);
            top.header = Build.Text("Header", header.transform);
            top.userNameText = Build.Text("UserName", header.transform);

            GameObject play = ui.Find("LowerPanel/StartLevelButton").gameObject;
            Build.Animator(play, ("idle", 1f));
            play.AddComponent<ButtonAnimationReset>();

            Image promo = ui.Find("PromoButton").GetComponent<Image>();
            promo.material = Resources.Load<Material>("Material/Emission");
            promo.gameObject.AddComponent<BlickAnimation>().Active(true);
            GemBurst(ui);
        }

        /// <summary>The world map: the patch notes on the main UI canvas (tagged MainUICanvas), shown once a version; the gem burst.</summary>
        public static void WorldMap(Transform main)
        {
            main.gameObject.AddComponent<PatchNoteScript>();
            GemBurst(main);
        }

        /// <summary>
        /// The level: the help button's countdown (an Animator with "active", its child 0 Text), the side
        /// menu (its handlers are the inspector's), and the gem burst.
        /// </summary>
        public static void GameLevel(Transform ui)
        {
            GameObject help = Build.Ui("HelpButton", ui);
            Build.Animator(help, ("active", 1f));
            Build.Text("Text", help.transform);
            help.AddComponent<HelpButtonController>();

            Build.Ui("SideMenu", ui).AddComponent<UISideMenuController>().settingsModalWindowPrefab = Resources.Load("Prefabs/UI/Modals/SettingsModalWindow") as GameObject;
            GemBurst(ui);
        }

        /// <summary>
        /// The gem burst on the upper panel's gem button, whose "gem_anim" animation calls Emit (an animation
        /// event), with its particle system "Particles".
        /// </summary>
        static void GemBurst(Transform ui)
        {
            GameObject gem = ui.Find("UpperPanel/UIPanelTextBox (Gem)/ButtonPlus").gameObject;
            GameObject particles = Build.Go("Particles", gem.transform);
            particles.AddComponent<ParticleSystem>();
            gem.AddComponent<Gem_Emission>().pSystem = particles;
        }
    }
}
