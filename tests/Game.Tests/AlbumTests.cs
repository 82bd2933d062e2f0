/*
 * Drives the Album scene end to end through the static Harness. Each test starts a fresh device,
 * launches the game, and then waits on scene names and found objects. The private helpers chain:
 * NewUserInAlbum boots into the tutorial album, FlyToAndOpenAlbum buys a ticket and travels
 * through server calls, and OpenAlbum reloads the scene through Loading so the album starts again.
 * Each server coroutine is run with Harness.Run and its response is then deserialized explicitly,
 * so CurrentCity or CurrentUser are read only after that call. Carousel, Order and
 * CurrentLevelName look up the ImageManagerScript on every access, so they read the carousel of
 * the scene loaded last.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The Album scene as the player runs it: the carousel, starting a level, leaving, the tutorial's end and the share window.</summary>
public class AlbumTests
{
    /// <summary>
    /// Read on each use, so it follows whichever ServerInteractionScript instance exists after a
    /// relaunch.
    /// </summary>
    static ServerInteractionScript Sis => ServerInteractionScript.instance;

    /// <summary>A new user booted into the tutorial city's album.</summary>
    static void NewUserInAlbum(string device)
    {
        Harness.NewDevice(device);
        Harness.Launch();
        // The boolean from RunUntil is asserted, so a boot that never reaches the Album fails here
        // rather than in a later lookup.
        Assert.True(Harness.RunUntil(() => Harness.Scene == "Album", 30));
        // Extra frames let the album finish starting before tests read the carousel.
        Harness.Frames(30);
    }

    /// <summary>The tutorial user flies to abbr and, once arrived, opens that city's album.</summary>
    static void FlyToAndOpenAlbum(string abbr)
    {
        // Each server coroutine is followed by DeserializeServerResponse with the matching
        // response type. The purchase must go through before StartMove, which is passed the same
        // ticket id.
        Harness.Run(Sis, ServerInteractionScript.BuyTicketItem("ticket_plain", abbr));
        ServerInteractionScript.DeserializeServerResponse(ServerResponceType.Purchase);
        Harness.Run(Sis, ServerInteractionScript.StartMove(abbr, "ticket_plain"));
        ServerInteractionScript.DeserializeServerResponse(ServerResponceType.UserMove);
        // Arrival is taken as the client's current city turning into abbr; only then is that
        // city's album opened.
        Assert.True(Harness.RunUntil(() => ServerInteractionScript.CurrentCity.Abbreviation == abbr, 30, paced: true));
        OpenAlbum();
    }

    static void OpenAlbum()
    {
        Sis.StartCoroutine(SceneManagerScript.LoadScene(Scenes.Album));
        // The change is asserted to pass through Loading first, since waiting for "Album" alone
        // would match the album that is still open.
        Assert.True(Harness.RunUntil(() => Harness.Scene == "Loading", 5));
        // Waiting for an ImageManagerScript as well keeps Carousel and Order from reading a scene
        // whose carousel does not exist yet.
        Assert.True(Harness.RunUntil(() => Harness.Scene == "Album" && Object.FindObjectOfType<ImageManagerScript>() != null, 30));
        Harness.Frames(30);
    }

    static ImageManagerScript Carousel => Object.FindObjectOfType<ImageManagerScript>();

    /// <summary>
    /// Level names in carousel order, index 0 first.
    /// </summary>
    static string[] Order => Carousel.imageContainers.Select(c => c.LevelEntity.Name).ToArray();

    /// <summary>
    /// currentImageContainer is used as an index into imageContainers, which is the same order that
    /// Order lists.
    /// </summary>
    static string CurrentLevelName => Carousel.imageContainers[Carousel.currentImageContainer].LevelEntity.Name;

    /// <summary>
    /// The object's transform position as seen by the main camera, used as the target of simulated
    /// taps.
    /// </summary>
    static Vector2 OnScreen(GameObject go) => Camera.main.WorldToScreenPoint(go.transform.position);

    static int Energy()
    {
        // Fetches and deserializes the user first, so the returned energy is the server's value
        // after any spend rather than an older copy.
        Harness.Run(Sis, ServerInteractionScript.GetUser());
        ServerInteractionScript.DeserializeServerResponse(ServerResponceType.User);
        return ServerInteractionScript.CurrentUser.Energy;
    }

    [Fact]
    public void EnteringAnotherCitysAlbumInTheTutorialCompletesItOnTheServer()
    {
        // Each test passes its own device name, so each one begins as a separate new user.
        NewUserInAlbum("album-end");
        Assert.True(GameManagersScript.EnableTutorial);

        FlyToAndOpenAlbum("NPT");

        // After the album of Northport opens, both tutorial flags are off and the city name text
        // shows the new city. The user state is then fetched again to confirm that the server
        // stored the completion.
        Assert.False(GameManagersScript.EnableTutorial);
        Assert.False(GameManagersScript.BlockAlbumControl);
        Assert.Equal("Northport", GameObject.Find("UI/LowerPanel/CityNameText").GetComponent<Text>().text);
        Harness.Run(Sis, ServerInteractionScript.GetUserState());
        ServerInteractionScript.DeserializeServerResponse(ServerResponceType.UserState);
        Assert.True(ServerInteractionScript.CurrentUser.IsTutorialCompleted);
    }

    [Fact]
    public void CarouselSortsByComplexityThenKindAndMovesByDotAndSwipe()
    {
        NewUserInAlbum("album-carousel");
        // In the tutorial the kind without rotation leads each complexity.
        Assert.Equal(new[] { "TUT_1", "TUT_2", "TUT_4", "TUT_3", "TUT_5" }, Order);
        FlyToAndOpenAlbum("NPT");
        // The carousel sorts in Awake, before the album's Start ends the tutorial: this first time in
        // the tutorial's order still.
        Assert.Equal(new[] { "NPT_4", "NPT_2", "NPT_1", "NPT_5", "NPT_3" }, Order);
        OpenAlbum();

        // EASY: SWITCH, CLASSIC_WITHOUT_ROTATE; MIDDLE: ROTATE, CLASSIC; HARD: SLIDE.
        Assert.Equal(new[] { "NPT_2", "NPT_4", "NPT_1", "NPT_5", "NPT_3" }, Order);
        // There is one indicator point per level: five levels give five points. The album opens on
        // index 0, NPT_2.
        Assert.Equal(5, Object.FindObjectsOfType<IndicatorPointScript>().Length);
        Assert.Equal("NPT_2", CurrentLevelName);

        // IndicatorPoint3 selects index 3 of the order above, NPT_5. The picture line checks which
        // container is shown in front.
        Input.SimulateTap(OnScreen(GameObject.Find("IndicatorPoints/IndicatorPoint3")));
        Harness.Frames(30);
        Assert.Equal("NPT_5", CurrentLevelName);
        Assert.Contains("[picture] UI/ImageContainers/ImageContainer4: \"Salt Warehouse\" CLASSIC MIDDLE (front)", Screen());

        // A drag to the left by a fifth of the screen moves one level on, to the right by as much one back.
        Input.SimulateDrag(new Vector2(1200, 540), new Vector2(800, 540));
        Harness.Frames(30);
        // From NPT_5 at index 3, the left drag goes to index 4 (NPT_3) and the right drag returns
        // to index 3. The final assert checks that the index equals the id of the container at
        // that place.
        Assert.Equal("NPT_3", CurrentLevelName);
        Input.SimulateDrag(new Vector2(800, 540), new Vector2(1200, 540));
        Harness.Frames(30);
        Assert.Equal("NPT_5", CurrentLevelName);
        Assert.Equal(Carousel.imageContainers[3].id, Carousel.currentImageContainer);
    }

    [Fact]
    public void AlbumOpensOnTheLastPlayedLevelButNotInTheTutorial()
    {
        NewUserInAlbum("album-last");
        Harness.Run(Sis, ServerInteractionScript.StartGameSession("TUT_3"));
        Harness.Run(Sis, ServerInteractionScript.LoseGameSession());
        OpenAlbum();
        // Although TUT_3 was played last, the tutorial album opens on TUT_1, the first level in
        // its order.
        Assert.Equal("TUT_1", CurrentLevelName);

        FlyToAndOpenAlbum("NPT");
        Harness.Run(Sis, ServerInteractionScript.StartGameSession("NPT_1"));
        Harness.Run(Sis, ServerInteractionScript.LoseGameSession());
        OpenAlbum();

        Assert.Equal("NPT_1", CurrentLevelName);
        // Outside the tutorial the album opens on the last level played. In the order NPT_2,
        // NPT_4, NPT_1, NPT_5, NPT_3 that is NPT_1, at index 2.
        Assert.Equal(2, Carousel.currentImageContainer);
    }

    [Fact]
    public void StartLevelLoadsTheChosenLevelForOneEnergy()
    {
        NewUserInAlbum("album-start");

        // The start button is found by its tag, and its onClick is invoked directly instead of
        // being tapped.
        GameObject.FindGameObjectWithTag("startlevel").GetComponent<Button>().onClick.Invoke();

        Assert.True(Harness.RunUntil(() => Harness.Scene == "Loading", 5));
        Assert.True(Harness.RunUntil(() => Harness.Scene == "GameLevel", 30));
        Assert.Equal("TUT_1", ServerInteractionScript.CurrentLevel.Name);
        // CurrentGameSession can still be null while the wait runs, hence the null-conditional.
        Assert.True(Harness.RunUntil(() => ServerInteractionScript.CurrentGameSession?.RelatedLevel.Name == "TUT_1", 10));
        Assert.NotNull(GameManagersScript.image);
        // The new user starts with 10 energy, which the boot test reads on the counter; one level
        // start leaves 9.
        Assert.Equal(9, Energy());
    }

    [Fact]
    public void WithoutEnergyStartLevelShowsTheTiredWindowWhoseButtonsOpenTheStoreOrClose()
    {
        NewUserInAlbum("album-tired");
        // Each start followed by a loss spends one energy, so ten rounds bring the starting 10
        // down to the 0 checked next.
        for (int i = 0; i < 10; i++)
        {
            Harness.Run(Sis, ServerInteractionScript.StartGameSession("TUT_1"));
            Harness.Run(Sis, ServerInteractionScript.LoseGameSession());
        }
        Assert.Equal(0, Energy());
        Button start = GameObject.FindGameObjectWithTag("startlevel").GetComponent<Button>();

        start.onClick.Invoke();
        Harness.Frames(10);

        // Without energy the press keeps the Album scene and opens the tired window under
        // ModalCanvas instead.
        Assert.Equal("Album", Harness.Scene);
        GameObject tired = GameObject.Find("ModalCanvas/TiredModalWindow(Clone)");
        Assert.NotNull(tired);
        string[] texts = tired.GetComponentsInChildren<Text>().Select(t => t.text).ToArray();
        TextLocalization l = GameManagersScript.Localization;
        // The window's Text children, in hierarchy order, must be exactly these four localized
        // strings.
        Assert.Equal(new[] { l.tiredModal_header, l.tiredModal_mainText, l.tiredModal_buyFood, l.tiredModal_goAsleep }, texts);
        tired.transform.Find("ModalBase/CloseButton").GetComponent<Button>().onClick.Invoke();
        // activeSelf is read on the same object, so closing is expected to deactivate the window
        // rather than destroy it.
        Assert.False(tired.activeSelf);

        start.onClick.Invoke();
        Harness.Frames(10);
        // The window is looked up again after the second press before its store button is used.
        tired = GameObject.Find("ModalCanvas/TiredModalWindow(Clone)");
        tired.transform.Find("ModalBase/StoreButton").GetComponent<Button>().onClick.Invoke();
        StoreModalWindow store = Object.FindObjectOfType<StoreModalWindow>();
        // isInitiated marks the point where the store's page is filled and itemsContainer can be
        // counted.
        Assert.True(Harness.RunUntil(() => store.isInitiated, 10));
        Assert.False(tired.activeSelf);
        // The energy page: the shop's two energy items.
        Assert.Equal(2, store.itemsContainer.childCount);
    }

    [Fact]
    public void PlanetButtonAsksBeforeLeaving()
    {
        NewUserInAlbum("album-leave");
        FlyToAndOpenAlbum("NPT");
        Button planet = GameObject.Find("UI/LowerPanel/PlanetButton").GetComponent<Button>();

        // Leaving is first asked in an ErrorModalScript whose text is the leave-album question.
        // Three answers are tried in turn: the close button and the Escape key both keep the
        // Album, and only tryAgainButton goes on to the WorldMap.
        planet.onClick.Invoke();
        Harness.Frames(30);
        ErrorModalScript ask = Object.FindObjectOfType<ErrorModalScript>();
        Assert.Equal(GameManagersScript.Localization.exitModal_leaveAlbum, ask.errorTextBox.text);
        ask.closeButton.onClick.Invoke();
        // The window must be gone before the next press, so that the next FindObjectOfType finds
        // the newly opened one.
        Assert.True(Harness.RunUntil(() => Object.FindObjectOfType<ErrorModalScript>() == null, 5));
        Harness.Frames(30);
        Assert.Equal("Album", Harness.Scene);

        planet.onClick.Invoke();
        Harness.Frames(30);
        Input.SimulateKey(KeyCode.Escape);
        Assert.True(Harness.RunUntil(() => Object.FindObjectOfType<ErrorModalScript>() == null, 5));
        Assert.Equal("Album", Harness.Scene);

        planet.onClick.Invoke();
        Harness.Frames(30);
        Object.FindObjectOfType<ErrorModalScript>().tryAgainButton.onClick.Invoke();
        Assert.True(Harness.RunUntil(() => Harness.Scene == "WorldMap", 30));
    }

    [Fact]
    public void AfterATopResultTheAlbumShowsTheShareWindowAndTheShareGivesThePrize()
    {
        NewUserInAlbum("album-share");
        FlyToAndOpenAlbum("NPT");
        Harness.Run(Sis, ServerInteractionScript.StartGameSession("NPT_2"));
        Harness.Run(Sis, ServerInteractionScript.WinGameSession());
        ServerInteractionScript.DeserializeServerResponse(ServerResponceType.GameSession);
        // The deserialized result must report first place in the level before the share flags are
        // set.
        Assert.True(ServerInteractionScript.CurrentGameSession.Result.levelTop1);
        // What the win window sets for a first place in the level.
        GameManagersScript.shareModalType = ShareModal.ShareModalType.TopInLevel;
        GameManagersScript.isShareModalToShow = true;
        int gems = ServerInteractionScript.CurrentUser.HardCoin;

        OpenAlbum();

        ShareModal share = Object.FindObjectOfType<ShareModal>();
        // Opening the album consumes isShareModalToShow: the window initiates and the flag is
        // cleared.
        Assert.True(Harness.RunUntil(() => share.isInitiated, 5));
        Assert.False(GameManagersScript.isShareModalToShow);
        Assert.Equal(GameManagersScript.Localization.shareModal_InLevel_header, share.header.text);
        // The window offers five gems. After the share it closes, and HardCoin must equal the
        // value read before opening plus five.
        Assert.Equal("+ 5", share.gemText.text);
        share.FacebookShareClick();
        Assert.True(Harness.RunUntil(() => Object.FindObjectOfType<ShareModal>() == null, 10));
        Harness.Frames(30);
        Assert.Equal(gems + 5, ServerInteractionScript.CurrentUser.HardCoin);
    }

    /// <summary>
    /// Prints the current screen's description into a string, which tests search with Contains.
    /// </summary>
    static string Screen()
    {
        var output = new System.IO.StringWriter();
        Player.ScreenPrinter.Print(output);
        return output.ToString();
    }
}
