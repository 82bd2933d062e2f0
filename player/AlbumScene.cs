using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// The "Album" scene: the level carousel of the current city (ImageManagerScript on
    /// "ImageContainerManager", its item and dot prefabs), the album manager, the lower panel with the
    /// planet and start-level buttons, the promo button, the upper panel and the tutorial.
    /// </summary>
    public static class AlbumScene
    {
        public static void Register()
        {
            SceneManager.RegisterScene("Album", BuildScene);
            AlbumPrefabs.Register();
        }

        static void BuildScene()
        {
            Common.Camera();
            (Canvas ui, _) = Common.Canvases("UI");

            var albumManager = Build.Go("AlbumManager", null, "AlbumManager").AddComponent<AlbumManagerScript>();
            ImageManagerScript images = Carousel(ui.transform);
            Common.UpperPanel(ui.transform);
            LowerPanel(ui.transform, albumManager, images);
            PromoButton(ui.transform);
            SceneExtras.Album(ui.transform);
            TrainingController training = Common.Training();
            // The inspector target of story 30 (the tutorial's end in the Album): the planet button.
            training.storyStack[30] = ui.transform.Find("LowerPanel/PlanetButton").gameObject;
        }

        /// <summary>
        /// "ImageContainerManager": the items are made under "UI/ImageContainers" (UI objects placed in
        /// canvas units), the dots under the world object "IndicatorPoints" below the carousel.
        /// </summary>
        static ImageManagerScript Carousel(Transform ui)
        {
            var images = Build.Go("ImageContainerManager").AddComponent<ImageManagerScript>();
            images.indicatorPointTextureCircle = Build.Sprite("Album/IndicatorCircle");
            images.indicatorPointTextureSelected = Build.Sprite("Album/IndicatorSelected");
            images.imageContainersContainer = Build.Ui("ImageContainers", ui).transform;
            images.imageContainerPrefab = Engine.CreatePrefab(AlbumPrefabs.ImageContainer).transform;

            GameObject points = Build.Go("IndicatorPoints");
            points.transform.position = new Vector3(0f, -4f, 0f);
            images.pointsContainer = points.transform;
            images.indicatorPointPrefab = Engine.CreatePrefab(AlbumPrefabs.IndicatorPoint).transform;
            return images;
        }

        /// <summary>
        /// "UI/LowerPanel": the city name, the planet button (asks before leaving for the world map;
        /// the tutorial lights its "Image" and "Image (1)") and the start-level button tagged
        /// "startlevel" that the tutorial points at.
        /// </summary>
        static void LowerPanel(Transform ui, AlbumManagerScript albumManager, ImageManagerScript images)
        {
            GameObject panel = Build.Ui("LowerPanel", ui);
            var lower = panel.AddComponent<LowelAlbumPanelScript>();
            lower.cityNameText = Build.Text("CityNameText", panel.transform);

            Button planet = Build.Button("PlanetButton", panel.transform, albumManager.AskLeavingAlbum);
            Build.Image("Image", planet.transform);
            Build.Image("Image (1)", planet.transform);

            Button play = Build.Button("StartLevelButton", panel.transform, images.StartLevel);
            play.gameObject.tag = "startlevel";
        }

        /// <summary>"UI/PromoButton": its rope states and header; a click tries an interstitial.</summary>
        static void PromoButton(Transform ui)
        {
            GameObject go = Build.Ui("PromoButton", ui);
            go.AddComponent<Image>();
            var promo = go.AddComponent<PromoButtonScript>();
            promo.animator = Build.Animator(go, ("promo_idle", 1f), ("promo_rope", 0.5f), ("promo_rope_idle_down", 1f), ("Promo_rope_back", 0.5f));
            promo.header = Build.Text("Header", go.transform);
            go.AddComponent<Button>().onClick.AddListener(promo.OnClick);
        }
    }
}
