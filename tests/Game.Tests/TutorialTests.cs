/*
 * Drives the game on fresh devices with simulated taps, clicks and drags, and checks which
 * tutorial helper text is on screen at each step, read through Story(). Story() returns null
 * whenever no story is shown, so tests wait on either a specific Tutor string or on null.
 * SkippedToTheMap, FlyToNorthport and StartTutorialLevel build the starting state of later tests
 * by chaining these steps. Engine.Reset followed by Harness.Launch restarts the game on the same
 * device, so the saved tutorial step decides where the next start lands. Paced waits let
 * animations run in real time before the next input.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The tutorial's stories as a new user meets them, through the scenes that player/ builds.</summary>
public class TutorialTests
{
    static TextLocalization Texts => GameManagersScript.Localization;

    /// <summary>
    /// Looked up on every read, so it yields null once a scene change has removed the controller.
    /// </summary>
    static TrainingController Training => Object.FindObjectOfType<TrainingController>();

    /// <summary>The helper's text while a story is shown (the training panel is active), else null.</summary>
    static string Story()
    {
        TrainingController tc = Training;
        // Both a missing controller and a hidden first child count as no story, which is what lets
        // tests wait for Story() == null.
        if (tc == null || !tc.transform.GetChild(0).gameObject.activeSelf)
        {
            return null;
        }
        // If this path no longer exists, Find returns null and the GetComponent call throws rather
        // than returning null.
        return tc.transform.Find("HelperBaba/HelperImage/HelperDialog/HelperText").GetComponent<Text>().text;
    }

    static void Click(string path)
    {
        GameObject go = GameObject.Find(path);
        // Fails with an assertion naming the problem before GetComponent could throw on a missing
        // object.
        Assert.NotNull(go);
        // Calls the button's listeners directly, without going through the event system's hit
        // testing.
        go.GetComponent<Button>().onClick.Invoke();
    }

    static void TapCenter()
    {
        // Used both to close stories that end on any tap and to prove that a story waiting for a
        // specific action stays open.
        Input.SimulateTap(new Vector2(Screen.width / 2f, Screen.height / 2f));
    }

    /// <summary>A new user who skips the first steps (SkipTutor) and starts again: on the world map.</summary>
    static void SkippedToTheMap(string device)
    {
        Harness.NewDevice(device);
        Harness.Launch();
        // A new device's first story is TutorString_4 in the album, and the skip button lives on
        // its training panel.
        Assert.True(Harness.RunUntil(() => Story() == Texts.TutorString_4, 30));
        Click("TrainingCanvas/TrainingPanel/SkipTutorButton");
        // Skipping saves tutorial step 5 on the user; the restart below only lands on the map once
        // that is stored.
        Assert.True(Harness.RunUntil(() => ServerInteractionScript.CurrentUser.TutorialStep == 5, 10));

        // Restarting on the same device makes the saved step, not the fresh-device flow, choose
        // the start scene.
        Engine.Reset();
        Harness.Launch();
        Assert.True(Harness.RunUntil(() => Harness.Scene == "WorldMap" && Story() == Texts.TutorString_27, 30));
    }

    /// <summary>From the map's first story to the arrival story: the tickets, the plane and the free skip.</summary>
    static void FlyToNorthport()
    {
        // The map's first story closes on a tap.
        TapCenter();
        Assert.True(Harness.RunUntil(() => Story() == null, 5));
        // The tap position below comes from the camera's current view, so a camera still moving
        // would put the city somewhere else.
        Assert.True(Harness.RunUntil(() => !Object.FindObjectOfType<CameraController>().isCameraMove, 10));
        // Throws if no city with abbreviation NPT is on the map.
        CityScript northport = Object.FindObjectsOfType<CityScript>().First(c => c.CityEntity.Abbreviation == "NPT");
        // The 2D collider's centre is turned into a screen point so the tap lands on the city
        // marker.
        Vector3 at = Camera.main.WorldToScreenPoint(northport.GetComponent<Collider2D>().bounds.center);
        Input.SimulateTap(new Vector2(at.x, at.y));
        Assert.True(Harness.RunUntil(() => Object.FindObjectOfType<CityInfoModalWindowScript>()?.isInitiated == true, 10));
        Click("UICanvas/CityInfoModalWindow(Clone)/ModalBase/BasePanel/VisitButton");

        Assert.True(Harness.RunUntil(() => Story() == Texts.TutorString_35, 10));
        // While this story is shown, buying transport is blocked.
        Assert.True(GameManagersScript.BlockBuyTransport);
        TapCenter();
        Harness.Frames(30);
        // After 30 frames the same story is still open: a tap does not close it, only the ticket
        // button moves on.
        Assert.Equal(Texts.TutorString_35, Story());
        Click("UI/TravelModalWindow(Clone)/ModalBase/BuyTicketButton");

        Assert.True(Harness.RunUntil(() => Story() == Texts.TutorString_36, 10));
        Click("UI/TransportModalWindow(Clone)/ModalBase/PlaneButton");
        Assert.True(Harness.RunUntil(() => Story() == Texts.TutorString_37, 10));
        Assert.Equal(TransportType.Plane, ServerInteractionScript.CurrentUserMove.VehicleType.VehicleType);
        // The skip button shows a gem cost of "0" during this trip.
        Assert.Equal("0", GameObject.Find("UICanvas/SkipTravelButton/GemCount").GetComponent<Text>().text);
        // Kept so the arrival check can prove the skip spent no gems.
        int gems = ServerInteractionScript.CurrentUser.HardCoin;
        Click("UICanvas/SkipTravelButton");

        Assert.True(Harness.RunUntil(() => Story() == Texts.TutorString_38, 10));
        Assert.Equal("NPT", ServerInteractionScript.CurrentCity.Abbreviation);
        Assert.Equal(gems, ServerInteractionScript.CurrentUser.HardCoin);
    }

    [Fact]
    public void AlbumStoryClosesOnATapAndTheLevelStartStoryFollows()
    {
        Harness.NewDevice("tutor-album");
        Harness.Launch();

        Assert.True(Harness.RunUntil(() => Story() == Texts.TutorString_4, 30));
        Assert.True(GameManagersScript.BlockAlbumControl);
        Assert.True(GameManagersScript.BlockButtonMap);
        TapCenter();
        Assert.True(Harness.RunUntil(() => Story() == Texts.TutorString_8, 10));
        // This story waits for the start button: a tap does not close it.
        TapCenter();
        Harness.Frames(30);
        Assert.Equal(Texts.TutorString_8, Story());
        // The start level button is found by its tag and must carry the blinking animation that
        // points at it.
        Assert.True(GameObject.FindGameObjectWithTag("startlevel").GetComponent<BlickAnimation>() != null);
    }

    [Fact]
    public void FirstLevelStoriesNameTheKindEndWhenTheShownPieceIsUprightAndTheWinPointsAtTheSecretInfo()
    {
        Harness.NewDevice("tutor-level");
        Harness.Launch();
        Assert.True(Harness.RunUntil(() => Story() == Texts.TutorString_4, 30));
        TapCenter();
        Assert.True(Harness.RunUntil(() => Story() == Texts.TutorString_8, 10));
        Click("UI/LowerPanel/StartLevelButton");

        // Only the TutorString_this prefix is compared, since the story's full text is longer than
        // that string.
        Assert.True(Harness.RunUntil(() => Harness.Scene == "GameLevel" && Story()?.StartsWith(Texts.TutorString_this) == true, 30));
        TapCenter();
        Assert.True(Harness.RunUntil(() => Story() == Texts.TutorString_10, 10));
        TapCenter();
        Assert.True(Harness.RunUntil(() => Story() == Texts.TutorString_11, 10));
        CellGeneration board = Object.FindObjectOfType<CellGeneration>();
        // Index arithmetic on cellPack: with sizeX 5 and sizeY 5 this is 5 * 3 + 3 = 18.
        CellOptions piece = board.cellPack[board.sizeX * (board.sizeY - 2) + 3].GetComponent<CellOptions>();
        CellOptions other = board.cellPack[0].GetComponent<CellOptions>();
        int otherTurn = other.rotation;
        TapCell(other);
        // A cell other than the shown piece must not turn while the story is open.
        Assert.Equal(otherTurn, other.rotation);
        TurnUpright(piece);
        Assert.True(Harness.RunUntil(() => Story() == Texts.TutorString_12, 10));
        // The cell just before the first piece in cellPack (index one lower) is turned upright
        // too.
        TurnUpright(board.cellPack[board.sizeX * (board.sizeY - 2) + 2].GetComponent<CellOptions>());

        // The board solved: the win window, a tutorial step saved, and the story of its secret info.
        Assert.True(Harness.RunUntil(() => board.cellPack.All(c => !c.GetComponent<CellOptions>().blockRotation), 5));
        // ToList takes a snapshot of the options, and cells without CellOptions come out as null
        // and are skipped.
        foreach (CellOptions options in board.cellPack.Select(c => c.GetComponent<CellOptions>()).ToList())
        {
            // At most four taps per cell, so the loop ends even if a cell never reaches rotation
            // 0.
            for (int i = 0; i < 4 && options != null && options.rotation != 0; i++)
            {
                TapCell(options);
            }
        }
        Assert.True(Harness.RunUntil(() => Story() == Texts.TutorString_17, 30));
        // Winning the first level saves tutorial step 1.
        Assert.Equal(1, ServerInteractionScript.CurrentUser.TutorialStep);
        Assert.NotNull(GameObject.Find("UICanvas/WinModalWindow(Clone)/ModalBase/InfoButton/Did_You Know_button_Prefab/Did_you_know_button_top").GetComponent<BlickAnimation>());
    }

    [Fact]
    public void SecondLevelShowsTwoNeighboursToSwapAndTheSwapEndsTheStory()
    {
        Harness.NewDevice("tutor-switch");
        Harness.Launch();
        Assert.True(Harness.RunUntil(() => Harness.Scene == "Album", 30));
        // Running the game's own TutorialStep request once stores the first level as won before
        // the restart.
        Harness.Run(ServerInteractionScript.instance, ServerInteractionScript.TutorialStep());
        Engine.Reset();
        Harness.Launch();
        // After the restart the profile window's story comes first, and its close button leads to
        // the album story.
        Assert.True(Harness.RunUntil(() => Story() == Texts.TutorString_45, 30));
        Click("UI/ProfileModalWindow(Clone)/ModalWindow/CloseButton");
        Assert.True(Harness.RunUntil(() => Story() == Texts.TutorString_41, 10));
        Click("UI/LowerPanel/StartLevelButton");

        Assert.True(Harness.RunUntil(() => Harness.Scene == "GameLevel" && Story()?.StartsWith(Texts.TutorString_this) == true, 30));
        // The level started from this album story must be of the SWITCH kind.
        Assert.Equal(LevelType.SWITCH, ServerInteractionScript.CurrentLevel.Type);
        TapCenter();
        Assert.True(Harness.RunUntil(() => Story() == Texts.TutorString_26, 10));
        TapCenter();
        Assert.True(Harness.RunUntil(() => Story() == Texts.TutorString_40, 10));
        Transform upper = GameObject.Find("CellSprite(Clone) 14").transform;
        Transform lower = GameObject.Find("CellSprite(Clone) 24").transform;
        Vector3 from = Camera.main.WorldToScreenPoint(upper.position);
        Vector3 to = Camera.main.WorldToScreenPoint(lower.position);
        // The two cells share a screen x within one pixel, so the drag below is straight up or
        // down between them.
        Assert.Equal(from.x, to.x, 1f);
        Input.SimulateDrag(new Vector2(from.x, from.y), new Vector2(to.x, to.y));
        Assert.True(Harness.RunUntil(() => Story() == null, 10));
        // After the swap the upper cell reports GetStatus() as true.
        Assert.True(upper.GetComponent<CellOptions>().GetStatus());
    }

    /// <summary>A new user whose first tutorial levels are won (saved steps), in the album's next level.</summary>
    static void StartTutorialLevel(string device, int wonLevels, string albumStory, LevelType kind)
    {
        Harness.NewDevice(device);
        Harness.Launch();
        Assert.True(Harness.RunUntil(() => Harness.Scene == "Album", 30));
        // Each run of the TutorialStep request counts as one won tutorial level; for example,
        // wonLevels 2 leads to the third level.
        for (int i = 0; i < wonLevels; i++)
        {
            Harness.Run(ServerInteractionScript.instance, ServerInteractionScript.TutorialStep());
        }
        Engine.Reset();
        Harness.Launch();
        Assert.True(Harness.RunUntil(() => Story() == albumStory, 30));
        Click("UI/LowerPanel/StartLevelButton");
        // Any story counts here; the caller checks which one.
        Assert.True(Harness.RunUntil(() => Harness.Scene == "GameLevel" && Story() != null, 30));
        Assert.Equal(kind, ServerInteractionScript.CurrentLevel.Type);
    }

    static void TapAt(Vector3 world)
    {
        Vector3 at = Camera.main.WorldToScreenPoint(world);
        Input.SimulateTap(new Vector2(at.x, at.y));
        // Fifteen frames let the tapped piece start moving before the next input.
        Harness.Frames(15);
    }

    [Fact]
    public void LaterLevelsStoriesCloseOnTheFullImageButtonTheSlideAndTheLoseWindowsContinue()
    {
        // The third level (CLASSIC_WITHOUT_ROTATE): the steps story, then the full image button's story.
        StartTutorialLevel("tutor-later-3", 2, Texts.TutorString_42, LevelType.CLASSIC_WITHOUT_ROTATE);
        // StartTutorialLevel already waited until a story was shown, so the first one can be
        // checked at once.
        Assert.Equal(Texts.TutorString_9, Story());
        TapCenter();
        Assert.True(Harness.RunUntil(() => Story() == Texts.TutorString_15, 10));
        Click("UICanvas/ViewImageButton");
        Assert.True(Harness.RunUntil(() => Story() == Texts.TutorString_29, 10));
        // The shown panel piece dropped on its place: the next story shows another.
        LayShownPiece();
        Assert.True(Harness.RunUntil(() => Story() == Texts.TutorString_30, 10));
        // Five seconds on, a tap also closes a piece story.
        Harness.RunUntil(() => false, 5.5, paced: true);
        TapCenter();
        Assert.True(Harness.RunUntil(() => Story() == null, 10));

        // The fourth level (SLIDE): the shown piece lies beside the empty cell; sliding it frees the board.
        Engine.Reset();
        StartTutorialLevel("tutor-later-4", 3, Texts.TutorString_43, LevelType.SLIDE);
        TapCenter();
        Assert.True(Harness.RunUntil(() => Story() == Texts.TutorString_21, 10));
        CellGeneration board = Object.FindObjectOfType<CellGeneration>();
        Transform piece = GameObject.Find("CellSprite(Clone) 21").transform;
        Vector3 empty = board.blackObject.transform.position;
        // The piece lies one cell height away from the empty cell, within one unit.
        Assert.Equal(board.globalCellSizeY, Vector3.Distance(piece.position, empty), 1f);
        TapAt(piece.position);
        Assert.True(Harness.RunUntil(() => Story() == null, 10));
        // After the slide the piece sits in the empty cell's column.
        Assert.Equal(empty.x, piece.position.x, 1f);

        // Its steps run out: the lose story points at Continue, which ends it and adds the level's steps.
        for (int i = 0; i < 60 && Object.FindObjectOfType<LoseModalScript>() == null; i++)
        {
            TapAt(piece.position);
        }
        Assert.True(Harness.RunUntil(() => Story() == Texts.TutorString_19, 15));
        Assert.NotNull(GameObject.Find("UICanvas/LoseModalWindow(Clone)/BackgroundPanel/ContinuePanel/ContinueButton/Image").GetComponent<BlickAnimation>());
        Click("UICanvas/LoseModalWindow(Clone)/BackgroundPanel/ContinuePanel/ContinueButton");
        Assert.True(Harness.RunUntil(() => Story() == null && Object.FindObjectOfType<LoseModalScript>() == null, 10));
        // Continue marks the game session as continued.
        Assert.True(ServerInteractionScript.CurrentGameSession.IsContinued);
    }

    /// <summary>Drags the story's panel piece, which must be on the screen, onto its place.</summary>
    static CellOptions LayShownPiece()
    {
        Transform shown = Object.FindObjectOfType<CellGeneration>().TutorialPuzzleTarget.transform;
        Vector3 from = Camera.main.WorldToScreenPoint(shown.position);
        Vector3 to = Camera.main.WorldToScreenPoint(shown.GetComponent<CellOptions>().StatusOriginPosition);
        // Only the horizontal position is checked to be inside the screen.
        Assert.InRange(from.x, 0f, Screen.width);
        // Waits until puzzle input is no longer blocked, so the drag below is not started while
        // the board ignores it.
        Assert.True(Harness.RunUntil(() => !Object.FindObjectOfType<MouseInputController>().blockPuzzle, 5));
        // The drag first goes 170 pixels to the left, then on to the piece's place.
        Input.SimulateDrag(new Vector2(from.x, from.y), new Vector2(from.x - 170, from.y), new Vector2(to.x, to.y));
        return shown.GetComponent<CellOptions>();
    }

    [Fact]
    public void FifthLevelStoriesLayTheShownPieceThenTurnItUpright()
    {
        StartTutorialLevel("tutor-later-5", 4, Texts.TutorString_44, LevelType.CLASSIC);
        TapCenter();
        Assert.True(Harness.RunUntil(() => Story() == Texts.TutorString_32, 10));
        CellOptions shown = LayShownPiece();
        Assert.True(Harness.RunUntil(() => Story() == Texts.TutorString_33, 10));
        TurnUpright(shown);
        Assert.True(Harness.RunUntil(() => Story() == null, 10));
        Assert.True(shown.GetStatus());
    }

    /// <summary>Taps the piece a story shows until it is upright (at least once: an upright piece goes round).</summary>
    static void TurnUpright(CellOptions piece)
    {
        // Counts extra taps; with the do-while there are at most four taps in all.
        int taps = 0;
        do
        {
            TapCell(piece);
        }
        while (piece.rotation != 0 && ++taps < 4);
        Assert.Equal(0, piece.rotation);
    }

    static void TapCell(CellOptions cell)
    {
        // Board cells use a 3D collider, unlike the 2D colliders of the map's cities.
        Vector3 at = Camera.main.WorldToScreenPoint(cell.GetComponent<Collider>().bounds.center);
        Input.SimulateTap(new Vector2(at.x, at.y));
        // Paced, so that the cell's turn plays out in real time before the next tap.
        Harness.RunUntil(() => false, 0.35, paced: true);
    }

    [Fact]
    public void SkipTutorSavesTheFirstStepsAndTheNextStartIsOnTheMap()
    {
        SkippedToTheMap("tutor-skip");

        // Skipping marks every entry of TutorialComplete as done, while the tutorial itself stays
        // enabled.
        Assert.True(GameManagersScript.TutorialComplete.All(done => done));
        Assert.True(GameManagersScript.EnableTutorial);
        Assert.True(GameManagersScript.BlockBuyTickets);
    }

    [Fact]
    public void TutorialTravelFliesByPlaneAndSkipsForFree()
    {
        SkippedToTheMap("tutor-travel");
        FlyToNorthport();
    }

    [Fact]
    public void EnteringTheFirstCityCompletesTheTutorialAndLaterStartsHaveNoStories()
    {
        SkippedToTheMap("tutor-end");
        FlyToNorthport();

        // The arrival window's Visit button enters the city.
        Click("UICanvas/CityInfoModalWindow(Clone)/ModalBase/BasePanel/VisitButton");
        Assert.True(Harness.RunUntil(() => Harness.Scene == "Album" && ServerInteractionScript.CurrentUser.IsTutorialCompleted, 30));
        Assert.False(GameManagersScript.EnableTutorial);
        // Entering the city clears the tutorial's blocks on control, the album and the map button.
        Assert.False(GameManagersScript.BlockControl || GameManagersScript.BlockAlbumControl || GameManagersScript.BlockButtonMap);

        Engine.Reset();
        Harness.Launch();
        Assert.True(Harness.RunUntil(() => Harness.Scene == "Album", 30));
        // Sixty frames give any story time to appear before the check that none did.
        Harness.Frames(60);
        Assert.False(GameManagersScript.EnableTutorial);
        Assert.Null(Story());
        // The saved current city is still the one reached by the tutorial trip.
        Assert.Equal("NPT", ServerInteractionScript.CurrentCity.Abbreviation);
    }
}
