using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// The world map scene ("WorldMap"): the map chunks, the city markers, the player marker and its
    /// route line, the travel manager, the camera, the HUD and the tutorial. Objects are made (and so
    /// woken and started) in the order their scripts need each other: the map before the camera
    /// (CameraController.Awake loads the chunks around the player); the cities before the travel
    /// manager (its Start looks up the player's city among them); the travel manager before the camera
    /// (its Start places the marker and sets its icon, which the camera's Start centres on and waves).
    /// </summary>
    public static class WorldMapScene
    {
        public static void Register()
        {
            SceneManager.RegisterScene(GameManagersScript.scenes[Scenes.WorldMap], BuildScene);
            WorldMapPrefabs.Register();
        }

        static void BuildScene()
        {
            MapGenerator map = Map();
            Canvas main = Common.Canvases("UI").main;
            // Travel manager's uiCanvas: the city windows and the skip button (the tutorial's "UICanvas/..." paths).
            Canvas uiCanvas = Common.ScreenCanvas("UICanvas", null, 1);
            // The HUD at the top of the screen, out of the way of the taps on the map.
            Place(Common.UpperPanel(main.transform), 0f, 860f);
            NewCityPopupObject(main.transform);
            CityPlacementObject();
            PlayerScript player = PlayerMarker();
            PathLine();
            SkipButtonScript skip = SkipButton(uiCanvas.transform);
            TravelManagerScript travel = TravelManagerObject(player, skip, uiCanvas, main.transform);
            map.gameCamera = CameraControllerOn(Common.Camera(), player.transform, travel);
            HelperPassesTaps(Common.Training());
            SceneExtras.WorldMap(main.transform);
        }

        /// <summary>
        /// The tutorial helper's images sit in the middle of the screen, where the player marker is; out of a
        /// story its animator keeps them out of view, which the stand-in does not draw, so they must not
        /// catch the taps meant for the map.
        /// </summary>
        static void HelperPassesTaps(TrainingController training)
        {
            foreach (Graphic graphic in training.transform.Find("HelperBaba").GetComponentsInChildren<Graphic>(true))
            {
                graphic.raycastTarget = false;
            }
        }

        /// <summary>"Map": MapGenerator with its "MapContainer" and the chunk prefab (SpriteRenderer, ChunkScript).</summary>
        static MapGenerator Map()
        {
            GameObject go = Build.Go("Map");
            var map = go.AddComponent<MapGenerator>();
            map.mapContainer = Build.Go("MapContainer", go.transform).transform;
            map.chunkPrefab = Engine.CreatePrefab(() =>
            {
                GameObject chunk = Build.Go("Chunk");
                chunk.AddComponent<SpriteRenderer>();
                chunk.AddComponent<ChunkScript>();
                return chunk;
            });
            return map;
        }

        /// <summary>
        /// CameraController on the main camera, with the player marker, the travel manager (a tap on a city
        /// selects it there) and the "CameraEffects" child it scales with the zoom (its scale matches the
        /// starting orthographic size).
        /// </summary>
        static CameraController CameraControllerOn(Camera camera, Transform player, TravelManagerScript travel)
        {
            var controller = camera.gameObject.AddComponent<CameraController>();
            controller.gameCamera = camera;
            controller.player = player;
            controller.travelManager = travel;
            Transform effects = Build.Go("CameraEffects", camera.transform).transform;
            effects.localScale = new Vector3(camera.orthographicSize, camera.orthographicSize, 1f);
            controller.cameraEffectsObject = effects;
            return controller;
        }

        /// <summary>"NewCityPopup" on the main canvas: the stack of new-city rows.</summary>
        static void NewCityPopupObject(Transform canvas)
        {
            var popup = Build.Ui<NewCityPopup>("NewCityPopup", canvas);
            Place(popup, 380f, 400f);
            popup.newCityPrefab = WorldMapPrefabs.NewCityRow();
        }

        /// <summary>"CityPlacement" with the city marker prefab.</summary>
        static void CityPlacementObject()
        {
            GameObject go = Build.Go("CityPlacement");
            go.AddComponent<CityPlacement>().cityPrefab = WorldMapPrefabs.City();
        }

        /// <summary>
        /// "Player": PlayerScript, the icon holder, "TimeContainerCanvas" (world-space canvas: "back" with
        /// the travel time text, and "Image"), and "TransportAnimation" with a child per transport.
        /// </summary>
        static PlayerScript PlayerMarker()
        {
            GameObject go = Build.Go("Player");
            go.transform.position = new Vector3(0f, 0f, 40f);
            var player = go.AddComponent<PlayerScript>();
            player.playerObject = Build.Go("PlayerIcon", go.transform).transform;
            player.playerIcons = WorldMapPrefabs.PlayerIcons();

            Canvas time = WorldCanvas("TimeContainerCanvas", go.transform);
            time.transform.localPosition = new Vector3(0f, 0.8f, 0f);
            Image back = NoHits(Build.Image("back", time.transform));
            player.travelTime = NoHits(Build.Text("TimeText", back.transform));
            NoHits(Build.Image("Image", time.transform));
            player.travelTimeContainer = time.gameObject;

            GameObject transport = Build.Go("TransportAnimation", go.transform);
            foreach (TransportType type in new[] { TransportType.Bus, TransportType.Train, TransportType.Plane, TransportType.Car, TransportType.Autostop })
            {
                Build.Go(type.ToString(), transport.transform).AddComponent<SpriteRenderer>();
            }
            player.transportAnimationController = transport.AddComponent<TransportAnimationController>();
            return player;
        }

        /// <summary>"PathLineDraw" with its line prefab (a LineRenderer).</summary>
        static void PathLine()
        {
            var path = Build.Go("PathLineDraw").AddComponent<PathLineDraw>();
            path.LinePrefab = Engine.CreatePrefab(() =>
            {
                GameObject line = Build.Go("Line");
                line.AddComponent<LineRenderer>();
                return line;
            });
        }

        /// <summary>
        /// "UICanvas/SkipTravelButton": SkipButtonScript and its Button (click → ButtonClickHandler), the
        /// header and gem texts, the gem and autostop icons, and the "top"/"pillow" images the tutorial marks.
        /// It stays active while the scene builds, since PlayerScript.Awake finds it by type.
        /// </summary>
        static SkipButtonScript SkipButton(Transform uiCanvas)
        {
            GameObject go = Build.Ui("SkipTravelButton", uiCanvas);
            Place(go.transform, 0f, -700f, 300f, 120f);
            go.AddComponent<Image>();
            Button button = go.AddComponent<Button>();
            var skip = go.AddComponent<SkipButtonScript>();
            button.onClick.AddListener(skip.ButtonClickHandler);
            NoHits(Build.Image("pillow", go.transform));
            NoHits(Build.Image("top", go.transform));
            skip.header = NoHits(Build.Text("Header", go.transform));
            skip.gemCountText = NoHits(Build.Text("GemCount", go.transform));
            skip.gemIcon = NoHits(Build.Image("GemIcon", go.transform));
            skip.autostopIcon = NoHits(Build.Image("AutostopIcon", go.transform));
            return skip;
        }

        /// <summary>
        /// "TravelManager" with its references: the player marker, the skip button's texts, the enter-city
        /// button ("UI/LowerPanel/EnterCityButton": Image with the enabled/disabled skins, EventTrigger →
        /// EnterCityButtonClick), the travel canvas and the car timer prefab.
        /// </summary>
        static TravelManagerScript TravelManagerObject(PlayerScript player, SkipButtonScript skip, Canvas uiCanvas, Transform mainCanvas)
        {
            var travel = Build.Go("TravelManager").AddComponent<TravelManagerScript>();
            travel.playerObj = player.transform;
            travel.skipButtonHeader = skip.header;
            travel.skipButtonGemText = skip.gemCountText;
            travel.uiCanvas = uiCanvas.gameObject;
            travel.carTimePrefab = WorldMapPrefabs.CarTimer();

            GameObject lower = Build.Ui("LowerPanel", mainCanvas);
            Place(lower.transform, 0f, -860f, 1080f, 200f);
            Image enter = Build.Image("EnterCityButton", lower.transform);
            travel.enterButtonImage = enter;
            travel.enterButtonSkins = Build.Sprites("EnterCityButton", 2);
            var trigger = enter.gameObject.AddComponent<EventTrigger>();
            var click = new EventTrigger.Entry { eventID = EventTriggerType.PointerClick };
            click.callback.AddListener(_ => travel.EnterCityButtonClick());
            trigger.triggers.Add(click);
            travel.enterButtonEventTrigger = trigger;
            return travel;
        }

        /// <summary>A world-space canvas under a world object, one hundredth of a unit per UI pixel.</summary>
        internal static Canvas WorldCanvas(string name, Transform parent)
        {
            Canvas canvas = Build.Canvas(name, parent);
            canvas.renderMode = RenderMode.WorldSpace;
            canvas.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
            return canvas;
        }

        /// <summary>A graphic that does not take pointer hits (labels and decorations), so taps pass through.</summary>
        internal static T NoHits<T>(T graphic) where T : Graphic
        {
            graphic.raycastTarget = false;
            return graphic;
        }

        /// <summary>Sets a UI object's anchored position and size in canvas pixels.</summary>
        internal static void Place(Component ui, float x, float y, float width = 100f, float height = 100f)
        {
            var rect = (RectTransform)ui.transform;
            rect.anchoredPosition = new Vector2(x, y);
            rect.sizeDelta = new Vector2(width, height);
        }

        /// <summary>Stretches a UI object over its parent.</summary>
        internal static void Stretch(Component ui)
        {
            var rect = (RectTransform)ui.transform;
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.one;
            rect.sizeDelta = Vector2.zero;
        }
    }
}
