using UnityEngine;
using UnityEngine.UI;
using static Player.WorldMapScene;

namespace Player
{
    /// <summary>
    /// The world map's prefabs: the scene's own (city marker and its backgrounds, player icons, new-city
    /// row, car timer) and the modal windows that open from the map (Resources "Prefabs/UI/Modals/...").
    /// </summary>
    public static class WorldMapPrefabs
    {
        const string Modals = "Prefabs/UI/Modals/";

        public static void Register()
        {
            Resources.RegisterPrefab(Modals + "CityInfoModalWindow", CityInfoModal);
            Resources.RegisterPrefab(Modals + "TravelModalWindow", TravelModal);
            Resources.RegisterPrefab(Modals + "TransportModalWindow", TransportModal);
            Resources.RegisterPrefab(Modals + "VehicleStoreModalWindow", VehicleStoreModal);
            Resources.RegisterPrefab(Modals + "DailyModalWindow", DailyModal);
        }

        // ---- Scene prefabs ----

        /// <summary>
        /// A city marker: tag "City" and a BoxCollider2D (a tap reaches it), CityScript, an Animator with
        /// "City_Blinking"/"City Idle". Child 0 "CityCanvas" holds the world canvas (child 0 of it) with the
        /// star counter; the background prefab instantiated by InitCity becomes child 1. The z of 50 puts
        /// the markers at the depth CameraController.ScaleCities measures from (the camera is at z 0).
        /// </summary>
        public static GameObject City()
        {
            return Engine.CreatePrefab(() =>
            {
                GameObject go = Build.Go("City", null, "City");
                go.transform.position = new Vector3(0f, 0f, 50f);
                go.AddComponent<BoxCollider2D>();
                Build.Animator(go, ("City_Blinking", 1f), ("City Idle", 1f));
                var city = go.AddComponent<CityScript>();

                GameObject holder = Build.Go("CityCanvas", go.transform);
                Canvas canvas = WorldCanvas("Canvas", holder.transform);
                city.starTextContainer = Build.Ui("StarTextContainer", canvas.transform);
                NoHits(Build.Image("Star", city.starTextContainer.transform));
                city.starText = NoHits(Build.Text("StarText", city.starTextContainer.transform));

                // CityBackType order: Gray, Red, Blue, BlueChecked.
                city.citiesBack = new[]
                {
                    CityBack("CItyBackGray", false, false),
                    CityBack("CItyBackRed", false, false),
                    CityBack("CItyBackBlue", true, false),
                    CityBack("CItyBackBlueChecked", false, true)
                };
                return go;
            });
        }

        /// <summary>
        /// A city background: CitiesBackScript with its sprites as children 0-2 (child 1 is the pointer the
        /// travel manager resets), the blue one's "IndicatorLabel/Indicator" fill image and the checked one's
        /// ok sign.
        /// </summary>
        static GameObject CityBack(string name, bool indicator, bool okSign)
        {
            return Engine.CreatePrefab(() =>
            {
                GameObject go = Build.Go(name);
                var back = go.AddComponent<CitiesBackScript>();
                back.pointer_base = Build.Go("pointer_base", go.transform).AddComponent<SpriteRenderer>();
                back.pointer = Build.Go("pointer", go.transform).AddComponent<SpriteRenderer>();
                back.pointer_circle = Build.Go("pointer_circle", go.transform).AddComponent<SpriteRenderer>();
                if (indicator)
                {
                    back.indicator = WorldCanvas("IndicatorLabel", go.transform);
                    NoHits(Build.Image("Indicator", back.indicator.transform));
                }
                if (okSign)
                {
                    back.ok_sign = Build.Go("ok_sign", go.transform).AddComponent<SpriteRenderer>();
                }
                return go;
            });
        }

        /// <summary>
        /// The marker icons in PlayerIcon order (Stay, Bus, Train, Plane, Car, Autostop). The Stay icon is
        /// tagged "PlayerAnimation" and has the Animator with "player_waving".
        /// </summary>
        public static GameObject[] PlayerIcons()
        {
            var icons = new GameObject[6];
            for (int i = 0; i < icons.Length; i++)
            {
                var icon = (PlayerIcon)i;
                icons[i] = Engine.CreatePrefab(() =>
                {
                    GameObject go = Build.Go("Player" + icon);
                    go.AddComponent<SpriteRenderer>();
                    if (icon == PlayerIcon.Stay)
                    {
                        go.tag = "PlayerAnimation";
                        Build.Animator(go, ("player_waving", 1f), ("player_idle", 1f));
                    }
                    return go;
                });
            }
            return icons;
        }

        /// <summary>One new-city row: a Button (click → ClosePopupContainer), the city name, the window animator.</summary>
        public static GameObject NewCityRow()
        {
            return Engine.CreatePrefab(() =>
            {
                Button button = Build.Button("NewCityContainer", null);
                Place(button, 0f, 0f, 300f, 80f);
                var row = button.gameObject.AddComponent<NewCityContainerScript>();
                row.cityName = NoHits(Build.Text("CityName", button.transform));
                row.animator = Build.ModalAnimator(button.gameObject);
                button.onClick.AddListener(row.ClosePopupContainer);
                return button.gameObject;
            });
        }

        /// <summary>The car timer shown on the travel canvas while the player owns a car.</summary>
        public static GameObject CarTimer()
        {
            return Engine.CreatePrefab(() =>
            {
                Image timer = NoHits(Build.Image("CarTimer", null));
                Place(timer, -420f, 700f, 200f, 80f);
                NoHits(Build.Text("Text", timer.transform));
                return timer.gameObject;
            });
        }

        // ---- Modal windows ----

        /// <summary>
        /// A window root stretched over its canvas: the window animator, a ModalWindowBlocker when the script
        /// hides its content while loading, and the script. Children are added by the caller.
        /// </summary>
        static T Window<T>(string name, bool blocker) where T : Component
        {
            GameObject go = Build.Ui(name);
            Stretch(go.transform);
            Build.ModalAnimator(go);
            if (blocker)
            {
                go.AddComponent<ModalWindowBlocker>();
            }
            return go.AddComponent<T>();
        }

        /// <summary>The full-screen dark backdrop; a click on it goes to the script's handler when there is one.</summary>
        static void Shadow(Transform window, UnityEngine.Events.UnityAction click)
        {
            Button shadow = Build.Button("Shadow", window, click);
            Stretch(shadow);
        }

        /// <summary>
        /// "CityInfoModalWindow": Shadow (→ ShadowClick) and "ModalBase" with the header, "TopPanel" (texts,
        /// flag, top user, "BodyPanel/PlanetButton/Image") and "BasePanel/VisitButton" (→ Visit) with its
        /// "body" image and label, plus a close button. The tutorial finds these paths.
        /// </summary>
        static GameObject CityInfoModal()
        {
            var w = Window<CityInfoModalWindowScript>("CityInfoModalWindow", true);
            w.animator = w.GetComponent<Animator>();
            Shadow(w.transform, w.ShadowClick);
            Transform modalBase = Build.Ui("ModalBase", w.transform).transform;
            w.header = Build.Text("HeaderText", modalBase);

            Transform top = Build.Image("TopPanel", modalBase).transform;
            w.nameText = Build.Text("NameText", top);
            w.countryNameText = Build.Text("CountryNameText", top);
            w.descriptionText = Build.Text("DescriptionText", top);
            w.levelCountText = Build.Text("LevelCountText", top);
            w.starCountText = Build.Text("StarCountText", top);
            w.flag = Build.Image("Flag", top);
            Transform topUser = Build.Ui("TopUser", top).transform;
            w.avatarImage = Build.Image("Avatar", topUser);
            w.topUserName = Build.Text("TopUserName", topUser);
            Transform body = Build.Ui("BodyPanel", top).transform;
            Build.Image("Image", Build.Ui("PlanetButton", body).transform);

            Transform basePanel = Build.Ui("BasePanel", modalBase).transform;
            Button visit = Build.Button("VisitButton", basePanel, w.Visit);
            Build.Image("body", visit.transform);
            w.visitText = Build.Text("VisitText", visit.transform);
            Build.Button("CloseButton", modalBase, w.CloseWindow);
            return w.gameObject;
        }

        /// <summary>
        /// "TravelModalWindow": the next city's header and flag, the main text, and the buttons "buy ticket"
        /// (tagged "TicketsButton" for the tutorial), "autostop", "drive" and close, each with its label.
        /// </summary>
        static GameObject TravelModal()
        {
            var w = Window<UITravelModalWindow>("TravelModalWindow", true);
            w.animator = w.GetComponent<Animator>();
            Shadow(w.transform, w.ShadowClick);
            Transform modalBase = Build.Ui("ModalBase", w.transform).transform;
            w.cityHeader = Build.Text("CityHeader", modalBase);
            w.flag = Build.Image("Flag", modalBase);
            w.mainText = Build.Text("MainText", modalBase);

            Button tickets = Build.Button("BuyTicketButton", modalBase, w.BuyTickets);
            tickets.gameObject.tag = "TicketsButton";
            w.buyTicket = Build.Text("Text", tickets.transform);
            w.autostop = Build.Text("Text", Build.Button("AutostopButton", modalBase, w.Autostop).transform);
            w.drive = Build.Text("Text", Build.Button("DriveButton", modalBase, w.Drive).transform);
            w.buttonClose = Build.Button("CloseButton", modalBase, w.CloseWindow);
            return w.gameObject;
        }

        /// <summary>
        /// "TransportModalWindow": the main text, one button per ticket (Bus, Train, Plane: → BuyBusTicket,
        /// BuyTrainTicket, BuyPlaneTicket) with its price and time texts; the plane button is tagged
        /// "PlaneButtonMask" for the tutorial. A close button → CloseWindow.
        /// </summary>
        static GameObject TransportModal()
        {
            var w = Window<TransportModalWindowScript>("TransportModalWindow", false);
            w.animator = w.GetComponent<Animator>();
            Shadow(w.transform, null);
            Transform modalBase = Build.Ui("ModalBase", w.transform).transform;
            w.mainText = Build.Text("MainText", modalBase);
            Button[] buttons =
            {
                Build.Button("BusButton", modalBase, w.BuyBusTicket),
                Build.Button("TrainButton", modalBase, w.BuyTrainTicket),
                Build.Button("PlaneButton", modalBase, w.BuyPlaneTicket)
            };
            buttons[2].gameObject.tag = "PlaneButtonMask";
            w.priceTexts = new Text[3];
            w.timeTexts = new Text[3];
            for (int i = 0; i < buttons.Length; i++)
            {
                w.priceTexts[i] = Build.Text("PriceText", buttons[i].transform);
                w.timeTexts[i] = Build.Text("TimeText", buttons[i].transform);
            }
            Build.Button("CloseButton", modalBase, w.CloseWindow);
            return w.gameObject;
        }

        /// <summary>
        /// "VehicleStoreModalWindow": the window animator also has "Modal_Store_Open"; the store cell
        /// ("StoreItemContainer") and a close button.
        /// </summary>
        static GameObject VehicleStoreModal()
        {
            var w = Window<VehicleStoreModalScript>("VehicleStoreModalWindow", true);
            w.animator = Build.Animator(w.gameObject, ("Modal Popup", 0.3f), ("Modal Close", 0.3f), ("Modal_Store_Open", 0.3f));
            Shadow(w.transform, null);
            Transform modalBase = Build.Ui("ModalBase", w.transform).transform;
            w.container = StoreCell(modalBase);
            Build.Button("CloseButton", modalBase, w.CloseWindow);
            return w.gameObject;
        }

        /// <summary>
        /// A store cell: StoreItemContainer with its Animator ("Item_Container_Popup", "Item_Container_Click"),
        /// texts, icon, the icon containers, the resource (Life, SoftCoin, HardCoin, Time) and currency
        /// (SoftCoin, HardCoin, Real) icon prefabs, and the buy button (→ BuyButtonClick).
        /// </summary>
        internal static StoreItemContainer StoreCell(Transform parent)
        {
            var cell = Build.Ui<StoreItemContainer>("StoreItemContainer", parent);
            Build.Animator(cell.gameObject, ("Item_Container_Popup", 0.3f), ("Item_Container_Click", 0.2f));
            cell.countText = Build.Text("CountText", cell.transform);
            cell.itemIcon = Build.Image("ItemIcon", cell.transform);
            cell.resourceIconContainer = Build.Ui("ResourceIcon", cell.transform).transform;
            cell.currencyIconContainer = Build.Ui("CurrencyIcon", cell.transform).transform;
            cell.ResourceTypeObjects = Icons("Life", "SoftCoin", "HardCoin", "Time");
            cell.CurrencyTypeObjects = Icons("SoftCoin", "HardCoin", "Real");
            Button buy = Build.Button("BuyButton", cell.transform, cell.BuyButtonClick);
            cell.buyText = Build.Text("BuyText", buy.transform);
            cell.priceText = Build.Text("PriceText", buy.transform);
            return cell;
        }

        /// <summary>Icon prefabs: an Image each, named "{name}Icon".</summary>
        static GameObject[] Icons(params string[] names)
        {
            var icons = new GameObject[names.Length];
            for (int i = 0; i < names.Length; i++)
            {
                string name = names[i] + "Icon";
                icons[i] = Engine.CreatePrefab(() => Build.Image(name, null).gameObject);
            }
            return icons;
        }

        /// <summary>
        /// "DailyModalWindow": header, main, mega-pack and claim texts, the claim button (→ ClaimButtonClick),
        /// seven day cells ("Items/Day{n}": DailyItemContainerScript with its day text and image) and the cell
        /// backgrounds (blue, gray, yellow, big gray, big yellow).
        /// </summary>
        static GameObject DailyModal()
        {
            var w = Window<DailyModalWindow>("DailyModalWindow", true);
            w.animator = w.GetComponent<Animator>();
            Shadow(w.transform, null);
            Transform modalBase = Build.Ui("ModalBase", w.transform).transform;
            w.header = Build.Text("HeaderText", modalBase);
            w.mainText = Build.Text("MainText", modalBase);
            w.megaPackText = Build.Text("MegaPackText", modalBase);
            w.claimText = Build.Text("Text", Build.Button("ClaimButton", modalBase, w.ClaimButtonClick).transform);

            Transform items = Build.Ui("Items", modalBase).transform;
            w.itemContainers = new GameObject[7];
            for (int i = 0; i < w.itemContainers.Length; i++)
            {
                var cell = Build.Ui<DailyItemContainerScript>("Day" + (i + 1), items);
                cell.itemImage = Build.Image("ItemImage", cell.transform);
                cell.textBox = Build.Text("DayText", cell.transform);
                w.itemContainers[i] = cell.gameObject;
            }
            w.backGround = new[] { DailyBack("BackBlue"), DailyBack("BackGray"), DailyBack("BackYellow"), DailyBack("BackBigGray"), DailyBack("BackBigYellow") };
            return w.gameObject;
        }

        static GameObject DailyBack(string name)
        {
            return Engine.CreatePrefab(() => Build.Image(name, null).gameObject);
        }
    }
}
