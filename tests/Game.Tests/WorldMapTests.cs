/*
 * Checks the world map's features for a user who has finished the tutorial; each test starts from
 * OnTheMap. OnTheMap reaches that state through the game's own server requests, restarts on the
 * same device and loads the map. Open and Closed wait for a window component to appear or vanish
 * and fail with the type's name. TapCity, Departure and Server give the shared steps of tapping a
 * city marker, opening the travel window from another city and parsing a server response. Tests
 * then read the user's coins, gems, move and the scene name after the game reacts.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;
using SIS = ServerInteractionScript;

/// <summary>The world map's jobs, as a returning user (tutorial done) meets them after the album's planet button.</summary>
public class WorldMapTests
{
    /// <summary>
    /// A new user boots into the album; the game's own requests end the tutorial, claim the day's reward (unless the
    /// test shows it) and run prepare; a second start of the same device lands in the album, which goes to the map,
    /// where the patch notes of the version show once and are closed.
    /// </summary>
    static void OnTheMap(bool claimDaily = true, Action prepare = null)
    {
        Harness.NewDevice("map");
        Harness.Launch();
        Assert.True(Harness.RunUntil(() => Harness.Scene == "Album", 30));
        // The tutorial is finished before the restart, so the second start has no stories.
        Harness.Run(SIS.instance, SIS.FinishTutorial());
        if (claimDaily)
        {
            // Claiming the reward here keeps the daily window off the map; passing false leaves it
            // for the daily test.
            Harness.Run(SIS.instance, SIS.ConfirmDaily());
        }
        // Runs before the restart, so anything it saves is read at the next launch.
        prepare?.Invoke();
        Engine.Reset();
        Harness.Launch();
        Assert.True(Harness.RunUntil(() => Harness.Scene == "Album", 30));
        Assert.False(GameManagersScript.EnableTutorial);
        SceneManagerScript.instance.StartCoroutine(SceneManagerScript.LoadScene(Scenes.WorldMap));
        Assert.True(Harness.RunUntil(() => Harness.Scene == "WorldMap", 30));
        // The patch notes are shown in an ErrorModalScript and closed through its close button.
        Open<ErrorModalScript>().closeButton.onClick.Invoke();
        Closed<ErrorModalScript>();
        // Forty frames let the map settle before the test goes on.
        Harness.Frames(40);
    }

    static T Open<T>(Func<T, bool> ready = null) where T : Component
    {
        T window = null;
        // The assignment inside the lambda keeps the last window found, and ready is only asked
        // once one exists; the wait times out after 20 seconds.
        Assert.True(Harness.RunUntil(() => (window = Object.FindObjectOfType<T>()) != null && (ready == null || ready(window)), 20), typeof(T).Name + " did not open");
        return window;
    }

    static void Closed<T>() where T : Component
    {
        // Gives the window up to 10 seconds to be destroyed.
        Assert.True(Harness.RunUntil(() => Object.FindObjectOfType<T>() == null, 10), typeof(T).Name + " did not close");
    }

    /// <summary>A tap on the city's marker where the camera shows it, past the camera's one-second tap cooldown.</summary>
    static CityInfoModalWindowScript TapCity(string name)
    {
        // The condition is never true, so this only lets 1.1 seconds pass before the tap.
        Harness.RunUntil(() => false, 1.1);
        Vector3 at = Camera.main.WorldToScreenPoint(GameObject.Find(name).transform.position);
        Input.SimulateTap(new Vector2(at.x, at.y));
        // Returns only once the city window has finished its setup.
        return Open<CityInfoModalWindowScript>(w => w.isInitiated);
    }

    /// <summary>The city window's Departure on another city: the travel window.</summary>
    static UITravelModalWindow Departure(string name)
    {
        CityInfoModalWindowScript city = TapCity(name);
        // A Departure-type window means the tapped city is not the one the user is in.
        Assert.Equal(CityInfoModalWindowScript.CityInfoModalType.Departure, city.type);
        city.Visit();
        return Open<UITravelModalWindow>(w => w.isInitiated);
    }

    static void Server(System.Collections.IEnumerator request, ServerResponceType parse)
    {
        Harness.Run(SIS.instance, request);
        // The parse follows the request, so it handles that request's response.
        SIS.DeserializeServerResponse(parse);
    }

    [Fact]
    public void MapShowsTheCitiesPansZoomsAndATapOpensTheCityWindow()
    {
        OnTheMap();

        // Five city markers are on the map.
        Assert.Equal(5, Object.FindObjectsOfType<CityScript>().Length);
        Assert.Equal("12", GameObject.Find("Stonehill").GetComponentInChildren<CityScript>().starText.text);
        Assert.False(GameObject.Find("Northport").GetComponent<CityScript>().starTextContainer.activeInHierarchy);
        Assert.NotEmpty(Object.FindObjectsOfType<ChunkScript>());
        Camera camera = Camera.main;
        Vector3 start = camera.transform.position;
        // The pointer moves 300 pixels left and the camera's x grows, so the camera moves against
        // the drag.
        Input.SimulateDrag(new Vector2(960, 540), new Vector2(660, 540));
        Harness.Frames(40);
        Assert.True(camera.transform.position.x > start.x + 1);
        start = camera.transform.position;
        // Pointer x -300 and y -200 give camera x and y both larger than before.
        Input.SimulateDrag(new Vector2(960, 540), new Vector2(660, 340));
        Harness.Frames(40);
        Assert.True(camera.transform.position.x > start.x + 1 && camera.transform.position.y > start.y + 1);
        // The camera comes to rest at the drag's target (the tutorial's stories wait for that).
        Assert.True(Harness.RunUntil(() => !Object.FindObjectOfType<CameraController>().isCameraMove, 5));
        Input.SimulateScroll(5);
        Harness.Frames(90);
        // A scroll of 5 sets the orthographic size to 15, within 0.2, after 90 frames.
        Assert.Equal(15f, camera.orthographicSize, 0.2f);

        Assert.Equal("Northport", TapCity("Northport").nameText.text);
    }

    [Fact]
    public void CityWindowClosesAndInTheCurrentCityLoadsTheAlbum()
    {
        OnTheMap();
        TapCity("Northport").CloseWindow();
        Closed<CityInfoModalWindowScript>();

        CityInfoModalWindowScript here = TapCity("Tutorial Town");
        // The user's current city opens a Visit-type window, whose Visit loads the album.
        Assert.Equal(CityInfoModalWindowScript.CityInfoModalType.Visit, here.type);
        here.Visit();
        Assert.True(Harness.RunUntil(() => Harness.Scene == "Album", 30));
    }

    [Fact]
    public void PlaneTicketForCoinsStartsTheMoveWhichArrivesOnlyAfterItsEndTime()
    {
        OnTheMap();
        int coins = SIS.CurrentUser.SoftCoin;
        Departure("Northport").BuyTickets();
        var transport = Open<TransportModalWindowScript>(w => w.isInitiated);
        // The third price text is taken as the plane's price and compared with the coins spent
        // below.
        int price = int.Parse(transport.priceTexts[2].text);
        transport.BuyPlaneTicket();

        Assert.True(Harness.RunUntil(() => SIS.CurrentUser.InMove && SIS.CurrentUser.SoftCoin == coins - price));
        // Measures real time, to compare with the trip's length once it arrives.
        var clock = System.Diagnostics.Stopwatch.StartNew();
        TimeSpan trip = SIS.CurrentUserMove.EndTime - SIS.CurrentUserMove.StartTime;
        Harness.Frames(5);
        Assert.Equal(TransportType.Plane, SIS.CurrentUserMove.VehicleType.VehicleType);
        Assert.True(GameObject.Find("TransportAnimation/Plane").activeInHierarchy);
        // Two line renderers exist while the move is under way.
        Assert.Equal(2, Object.FindObjectsOfType<LineRenderer>().Length);
        // The travel time reads "0:0" and one digit, for example "0:05".
        Assert.Matches(@"^0:0\d$", Object.FindObjectOfType<PlayerScript>().travelTime.text);
        Assert.True(Object.FindObjectOfType<SkipButtonScript>().gameObject.activeInHierarchy);
        Server(SIS.CheckUserMove(), ServerResponceType.UserMoveCheck);
        // Checked right after the start, the move has not arrived.
        Assert.False(SIS.CurrentUserMove.Arrived);

        CityInfoModalWindowScript arrival = Open<CityInfoModalWindowScript>();
        Assert.Equal(CityInfoModalWindowScript.CityInfoModalType.Arrival, arrival.type);
        // The arrival window opens no earlier than one second before the trip's full length has
        // passed.
        Assert.True(clock.Elapsed >= trip - TimeSpan.FromSeconds(1));
        Assert.Equal("NPT", SIS.CurrentCity.Abbreviation);
        // The route lines are removed after arrival.
        Assert.True(Harness.RunUntil(() => Object.FindObjectsOfType<LineRenderer>().Length == 0, 5));
        Assert.Null(GameObject.Find("Line(Clone)"));
    }

    [Fact]
    public void TicketWithoutEnoughCoinsIsRefusedAndNoMoveStarts()
    {
        // Five plane tickets bought through the game's own request leave fewer coins than a sixth costs.
        OnTheMap(prepare: () =>
        {
            for (int i = 0; i < 5; i++)
            {
                // Five plane tickets bought through the game's own request drain the coins.
                Harness.Run(SIS.instance, SIS.BuyTicketItem("ticket_plain", "NPT"));
            }
        });
        int coins = SIS.CurrentUser.SoftCoin;
        Departure("Northport").BuyTickets();
        var transport = Open<TransportModalWindowScript>(w => w.isInitiated);
        Assert.True(coins < int.Parse(transport.priceTexts[2].text));
        transport.BuyPlaneTicket();

        Open<ErrorModalScript>();
        Harness.Frames(30);
        Assert.False(SIS.CurrentUser.InMove);
        // The refused purchase changes neither the move state nor the coins.
        Assert.Equal(coins, SIS.CurrentUser.SoftCoin);
    }

    [Fact]
    public void AutostopStartsAfterTheRewardedVideoAndItsWaitIsSkippedByAnother()
    {
        OnTheMap();
        Departure("Northport").Autostop();
        ErrorModalScript info = Open<ErrorModalScript>();
        // The info window's try again button starts the autostop move.
        info.tryAgainButton.onClick.Invoke();
        Closed<ErrorModalScript>();

        Assert.True(Harness.RunUntil(() => SIS.CurrentUser.InMove));
        Assert.Equal(TransportType.Autostop, SIS.CurrentUserMove.VehicleType.VehicleType);
        var skip = Object.FindObjectOfType<SkipButtonScript>();
        Assert.Equal(SkipButtonScript.SkipButtonType.Autostop, skip.type);
        DateTime end = SIS.CurrentUserMove.EndTime;
        skip.button.onClick.Invoke();
        // Skipping with the rewarded video moves the end time earlier, while the move continues.
        Assert.True(Harness.RunUntil(() => SIS.CurrentUserMove.EndTime < end, 15));
        Assert.True(SIS.CurrentUser.InMove);
    }

    [Fact]
    public void SkipWithGemsEndsTheMoveAtOnceAndWithoutThemOffersTheStore()
    {
        OnTheMap();
        Departure("Northport").BuyTickets();
        Open<TransportModalWindowScript>(w => w.isInitiated).BuyBusTicket();
        Assert.True(Harness.RunUntil(() => SIS.CurrentUser.InMove));
        Harness.Frames(5);
        var skip = Object.FindObjectOfType<SkipButtonScript>();
        int gems = SIS.CurrentUser.HardCoin;
        int cost = int.Parse(skip.gemCountText.text);

        // One gem below the cost, so the skip is refused with the not-enough-gems offer.
        SIS.CurrentUser.HardCoin = cost - 1;
        skip.button.onClick.Invoke();
        ErrorModalScript offer = Open<ErrorModalScript>();
        Assert.Equal(GameManagersScript.Localization.info_notEnoughGems, offer.errorTextBox.text);
        Assert.True(skip.gameObject.activeSelf);
        offer.closeButton.onClick.Invoke();
        Closed<ErrorModalScript>();

        // With the gems restored the same button ends the trip and opens the arrival window.
        SIS.CurrentUser.HardCoin = gems;
        skip.button.onClick.Invoke();
        Assert.Equal(CityInfoModalWindowScript.CityInfoModalType.Arrival, Open<CityInfoModalWindowScript>().type);
        Assert.True(Harness.RunUntil(() => SIS.CurrentUser.HardCoin == gems - cost));
        Assert.Equal("NPT", SIS.CurrentCity.Abbreviation);
    }

    [Fact]
    public void DriveWithoutACarOpensTheVehicleStoreWhereTheCarIsBoughtWithGemsAndDriven()
    {
        OnTheMap();
        int gems = SIS.CurrentUser.HardCoin;
        Departure("Northport").Drive();
        var store = Open<VehicleStoreModalScript>(w => w.isInitiated);
        // The store offers the car for the time given by other_2days.
        Assert.Equal(GameManagersScript.Localization.other_2days, store.container.countText.text);
        int price = int.Parse(store.container.priceText.text);

        // Two clicks are made; after them the move is a car trip and the gems have dropped by the
        // price.
        store.container.BuyButtonClick();
        store.container.BuyButtonClick();
        Assert.True(Harness.RunUntil(() => SIS.CurrentUser.InMove && SIS.CurrentUser.HardCoin == gems - price));
        Closed<VehicleStoreModalScript>();
        Assert.Equal(TransportType.Car, SIS.CurrentUserMove.VehicleType.VehicleType);
        Assert.Null(Object.FindObjectOfType<UITravelModalWindow>());
        Assert.Null(Object.FindObjectOfType<ErrorModalScript>());
    }

    [Fact]
    public void VehicleStoreWithTheCarBoughtMeanwhileDrivesAndCloses()
    {
        OnTheMap();
        Departure("Northport").Drive();
        var store = Open<VehicleStoreModalScript>(w => w.isInitiated);
        // The car is bought through the request while the store is open, so a single click drives
        // at once.
        Harness.Run(SIS.instance, SIS.BuyCar());

        store.container.BuyButtonClick();
        Assert.True(Harness.RunUntil(() => SIS.CurrentUser.InMove));
        Closed<VehicleStoreModalScript>();
        Assert.Equal(TransportType.Car, SIS.CurrentUserMove.VehicleType.VehicleType);
        Assert.Null(Object.FindObjectOfType<UITravelModalWindow>());
    }

    [Fact]
    public void NewCitiesFromTheListFileShowAndATapMovesTheCameraAndRemovesTheCity()
    {
        OnTheMap(prepare: () =>
        {
            // Loads the city list so AllCities holds the entries filtered below.
            Server(SIS.LoadCities(), ServerResponceType.City);
            var opened = new NewOpenCityEntity();
            opened.LoadCities(Array.FindAll(SIS.AllCities, c => c.Abbreviation == "RVB" || c.Abbreviation == "STH"));
            // Saves a list of two newly opened cities that the map reads after the restart.
            FileManager.SaveNewOpenCityListFile(opened);
        });
        NewCityContainerScript[] rows = Object.FindObjectsOfType<NewCityContainerScript>();
        // Names are sorted before comparing, since FindObjectsOfType gives no fixed order.
        Assert.Equal(new[] { "Riverbend", "Stonehill" }, rows.Select(r => r.cityName.text).OrderBy(n => n));
        NewCityContainerScript riverbend = rows.First(r => r.cityName.text == "Riverbend");
        Assert.True(Harness.RunUntil(() => riverbend.isInitiated));

        riverbend.GetComponent<Button>().onClick.Invoke();
        // Tapping a row removes it, leaving one.
        Assert.True(Harness.RunUntil(() => Object.FindObjectsOfType<NewCityContainerScript>().Length == 1, 5));
        Harness.Frames(90);
        Vector3 camera = Camera.main.transform.position;
        Vector3 city = GameObject.Find("Riverbend").transform.position;
        // After 90 frames the camera is within one unit of the tapped city on both axes.
        Assert.True(Mathf.Abs(camera.x - city.x) < 1 && Mathf.Abs(camera.y - city.y) < 1);
        // The file is reloaded into textFileBuffer to check that the tapped city was removed from
        // it.
        Harness.Run(SIS.instance, FileManager.LoadNewOpenCityList());
        Assert.Contains("Stonehill", FileManager.textFileBuffer);
        Assert.DoesNotContain("Riverbend", FileManager.textFileBuffer);
    }

    [Fact]
    public void DailyRewardShowsOnEnteringTheMapIsClaimedOnceAndNotShownAgainThatDay()
    {
        OnTheMap(claimDaily: false);
        int coins = SIS.CurrentUser.SoftCoin;
        // Waits until the seventh day's container reads "7", which is when the window has filled
        // its items.
        DailyModalWindow daily = Open<DailyModalWindow>(w => w.itemContainers[6].GetComponent<DailyItemContainerScript>().textBox.text == "7");
        daily.ClaimButtonClick();
        Closed<DailyModalWindow>();
        Assert.True(Harness.RunUntil(() => SIS.CurrentUser.SoftCoin > coins));
        Assert.True(SIS.CurrentUser.DailyBonus);

        // Reloading the map passes through the Loading scene.
        SceneManagerScript.instance.StartCoroutine(SceneManagerScript.LoadScene(Scenes.WorldMap));
        Assert.True(Harness.RunUntil(() => Harness.Scene == "Loading", 5));
        Assert.True(Harness.RunUntil(() => Harness.Scene == "WorldMap", 30));
        Harness.Frames(60);
        Assert.Null(Object.FindObjectOfType<DailyModalWindow>());
        Harness.Run(SIS.instance, SIS.ConfirmDaily());
        // A second claim on the same day makes the parse throw ServerInteractionException.
        Assert.Throws<ServerInteractionException>(() => SIS.DeserializeServerResponse(ServerResponceType.DailyItem));
    }

    [Fact]
    public void BackKeyOnTheMapAsksToLeaveStayClosesAndLeaveQuits()
    {
        OnTheMap();
        Input.SimulateKey(KeyCode.Escape);
        ExitModalWindow exit = Open<ExitModalWindow>();
        exit.StayClick();
        Closed<ExitModalWindow>();

        bool quit = false;
        // Records whether the application raised its quitting event.
        Action onQuit = () => quit = true;
        Application.quitting += onQuit;
        try
        {
            Input.SimulateKey(KeyCode.Escape);
            Open<ExitModalWindow>().LeaveClick();
            Assert.True(quit);
        }
        finally
        {
            // Unsubscribed in finally, so the handler does not stay attached after this test, even
            // when an assert fails.
            Application.quitting -= onQuit;
        }
    }
}
