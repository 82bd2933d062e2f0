/*
 * Plays the GameLevel scene end to end through simulated input on the cells' screen positions.
 * Each test first calls Open, which moves a fresh user to Northport and loads the named album
 * level, or, after a relaunch, calls Started directly, which waits until the board accepts input.
 * Tap and Drag turn world points into screen points and add enough frames for a move to finish, so
 * tests can act on cells by world position. Most tests subscribe to the win event, play the board,
 * then check that the steps text equals stepstart minus the moves counted. SlideSolution works out
 * the tap order for the slide level.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The GameLevel scene as the player starts it: a user in Northport (out of the tutorial) opens a
/// level of the album, and the board is played through MouseInputController's own input (taps and
/// drags on the cells' screen positions).
/// </summary>
public class PuzzleTests
{
    /// <summary>A new user who has travelled to Northport, then the level of that name opened from its album.</summary>
    static MouseInputController Open(string level)
    {
        Harness.NewDevice("puzzle");
        Harness.Launch();
        // RunUntil polls the condition with a limit of 30; the album must be showing before the
        // server calls below run on the live ServerInteractionScript instance.
        Assert.True(Harness.RunUntil(() => Harness.Scene == "Album", 30));
        ServerInteractionScript sis = ServerInteractionScript.instance;
        // These run in order: buy the bus ticket to NPT, start the move with it, skip the travel
        // time, then have the server confirm the user's move.
        Harness.Run(sis, ServerInteractionScript.BuyTicketItem("ticket_bus", "NPT"));
        Harness.Run(sis, ServerInteractionScript.StartMove("NPT", "ticket_bus"));
        Harness.Run(sis, ServerInteractionScript.SkipTravel());
        Harness.Run(sis, ServerInteractionScript.CheckUserMove());
        // Resetting and relaunching makes the album load again for the user who is now in
        // Northport.
        Engine.Reset();
        Harness.Launch();
        // The wait also requires exactly five ImageContainerScript objects, so the level entities
        // exist before one is searched by name.
        Assert.True(Harness.RunUntil(() => Harness.Scene == "Album" && Object.FindObjectsOfType<ImageContainerScript>().Length == 5, 30));
        // Array.Find returns null when no container's level has this name, so an unknown level
        // name throws NullReferenceException here.
        Level chosen = System.Array.Find(Object.FindObjectsOfType<ImageContainerScript>(), c => c.LevelEntity.Name == level).LevelEntity;
        AlbumManagerScript album = Object.FindObjectOfType<AlbumManagerScript>();
        // Loading runs as a coroutine on the album, so it only progresses as frames run inside
        // Started.
        album.StartCoroutine(album.LoadPuzzLandLevel(0, chosen));
        return Started();
    }

    /// <summary>The GameLevel scene once its board takes input.</summary>
    static MouseInputController Started()
    {
        // The null-conditional covers the frames before a CellGeneration exists, when StartGame
        // cannot yet be read.
        Assert.True(Harness.RunUntil(() => Harness.Scene == "GameLevel" && Object.FindObjectOfType<CellGeneration>()?.StartGame == true, 30));
        Harness.Frames(75);
        return Object.FindObjectOfType<MouseInputController>();
    }

    /// <summary>
    /// Looked up on every use, so after a relaunch it refers to the new scene's board rather than a
    /// destroyed one.
    /// </summary>
    static CellGeneration Board => Object.FindObjectOfType<CellGeneration>();

    static Vector2 Screen(Vector3 world)
    {
        // Only x and y are kept, because the simulated input takes 2D screen pixels.
        Vector3 s = Camera.main.WorldToScreenPoint(world);
        return new Vector2(s.x, s.y);
    }

    /// <summary>A drag through the given world points, then the frames until the board has settled.</summary>
    static void Drag(Vector3 from, params Vector3[] path)
    {
        Input.SimulateDrag(Screen(from), System.Array.ConvertAll(path, p => Screen(p)));
        // The frame count grows with the path: two path points give 7*2+15 = 29 frames before the
        // settle check.
        Harness.Frames(7 * path.Length + 15);
        // The board has settled when nothing is falling and moves are not paused; the wait is
        // paced and limited to 10.
        Assert.True(Harness.RunUntil(() => Board.fallCount == 0 && !Board.pauseMove, 10, paced: true));
    }

    /// <summary>A tap on a world point, then the frames a cell's move takes.</summary>
    static void Tap(Vector3 at)
    {
        Input.SimulateTap(Screen(at));
        // A fixed 20 frames with no settle check, so callers read a cell's rotation right after
        // this.
        Harness.Frames(20);
    }

    /// <summary>A panel piece that a press on its centre takes: on the screen and not under another piece.</summary>
    static GameObject Reachable() => Board.CellPanelList.Find(IsReachable);

    /// <summary>
    /// A piece counts only if its centre's screen y lies strictly between 0 and 1080 and the ray
    /// through that point hits the piece itself first; a covered piece fails the second test.
    /// </summary>
    static bool IsReachable(GameObject p) =>
        Screen(p.transform.position).y is > 0 and < 1080 &&
        Physics.Raycast(Camera.main.ScreenPointToRay(Screen(p.transform.position)), out RaycastHit hit) && hit.transform.gameObject == p;

    /// <summary>
    /// Compares x and y only; the first cell within 0.1 of the point is taken, and none found
    /// throws.
    /// </summary>
    static CellOptions At(Vector3 place) =>
        Board.cellPack.Find(c => Vector2.Distance(c.transform.position, place) < 0.1f).GetComponent<CellOptions>();

    static string Steps => GameObject.Find("UICanvas/Steps/StepsText").GetComponent<Text>().text;

    [Fact]
    public void ClassicWithoutRotateIsSolvedByDraggingPiecesFromThePanel()
    {
        MouseInputController mic = Open("NPT_4");
        bool won = false;
        EventManager.onWinGameSession.Subscribe(() => won = true);
        CellGeneration board = Board;
        // Level NPT_4 starts with nine pieces in the panel.
        Assert.Equal(9, board.CellPanelList.Count);

        int moves = 0;
        while (board.CellPanelList.Count > 0)
        {
            GameObject piece = Reachable();
            Vector3 place = piece.GetComponent<CellOptions>().StatusOriginPosition;
            // Out of the panel to the left first (a vertical start scrolls the panel), then near the place.
            Drag(piece.transform.position, piece.transform.position - new Vector3(2f, 0f, 0f), place + new Vector3(0.4f, -0.3f, 0f));
            moves++;
            // Once the win has fired, the piece's own status is no longer checked.
            Assert.True(won || piece.GetComponent<CellOptions>().GetStatus(), "piece " + piece.name + " at " + piece.transform.position + " not in place " + place);
        }

        Assert.True(won);
        // Each drag costs exactly one step, placed or not.
        Assert.Equal((mic.stepstart - moves).ToString(), Steps);
    }

    [Fact]
    public void RotateIsSolvedByTappingEachCellUpright()
    {
        MouseInputController mic = Open("NPT_1");
        bool won = false;
        EventManager.onWinGameSession.Subscribe(() => won = true);
        int taps = 0;
        foreach (GameObject cell in Board.cellPack.ToArray().TakeWhile(_ => !won))
        {
            // Rotation advances by 90 modulo 360 per tap, so a cell at 90 needs three taps (90,
            // 180, 270, 0) and a cell at 270 needs one.
            for (int turn = cell.GetComponent<CellOptions>().rotation; turn != 0 && !won; turn = (turn + 90) % 360)
            {
                Tap(cell.transform.position);
                taps++;
                Assert.True(won || cell.GetComponent<CellOptions>().rotation == (turn + 90) % 360);
            }
        }

        Assert.True(taps > 0);
        Assert.True(won);
        Assert.Equal((mic.stepstart - taps).ToString(), Steps);
    }

    [Fact]
    public void SwitchIsSolvedBySwipingCellsWithTheirNeighbours()
    {
        MouseInputController mic = Open("NPT_2");
        bool won = false;
        EventManager.onWinGameSession.Subscribe(() => won = true);
        CellGeneration board = Board;
        float size = board.CellSizeX;
        int swipes = 0;
        // Row by row from the bottom: each cell is swiped along its row to its column, then down to its row.
        foreach (GameObject cell in board.cellPack.ToArray().TakeWhile(_ => !won))
        {
            CellOptions options = cell.GetComponent<CellOptions>();
            while (!won && !options.GetStatus())
            {
                Vector3 off = options.StatusOriginPosition - cell.transform.position;
                // X is fixed first while it is off by more than 0.1, then y, one cell size at a
                // time. An offset of (-2 cells, +1 cell) gives two left swipes, then one up swipe.
                Vector3 step = Mathf.Abs(off.x) > 0.1f ? new Vector3(Mathf.Sign(off.x) * size, 0f, 0f) : new Vector3(0f, Mathf.Sign(off.y) * size, 0f);
                // The swipe covers only 0.6 of a cell, enough to trigger a swap with the
                // neighbour.
                Drag(cell.transform.position, cell.transform.position + step * 0.6f);
                swipes++;
            }
        }

        Assert.True(won);
        Assert.Equal((mic.stepstart - swipes).ToString(), Steps);
    }

    [Fact]
    public void SlideIsSolvedByTappingCellsIntoTheEmptyOne()
    {
        MouseInputController mic = Open("NPT_3");
        bool won = false;
        EventManager.onWinGameSession.Subscribe(() => won = true);
        CellGeneration board = Board;
        // The empty cell is the board's blackObject, and its sprite is hidden.
        Assert.False(board.blackObject.GetComponent<SpriteRenderer>().enabled);
        // The board as slots (row-major from the bottom, the order of cellPack): which cell lies in each.
        Vector3[] slots = board.cellPack.ConvertAll(c => c.GetComponent<CellOptions>().StatusOriginPosition).ToArray();
        // at[s] is the cellPack index of the cell lying in slot s; because slots are listed in
        // cellPack order, that index is also the cell's home slot.
        int[] at = System.Array.ConvertAll(slots, slot => board.cellPack.IndexOf(At(slot).gameObject));

        // The empty cell's own index is passed so the search ignores it when measuring distances.
        List<int> taps = SlideSolution(at, board.sizeX, board.cellPack.IndexOf(board.blackObject));
        foreach (int slot in taps)
        {
            // Tapping a slot moves its cell into the neighbouring hole, so the hole ends up where
            // the tap was.
            Tap(slots[slot]);
        }

        Assert.True(won);
        Assert.Equal((mic.stepstart - taps.Count).ToString(), Steps);
    }

    /// <summary>The slots to tap, in turn, to bring every cell home (iterative deepening on the cells' distances home).</summary>
    static List<int> SlideSolution(int[] at, int width, int empty)
    {
        var path = new List<int>();
        // Sums each non-empty cell's row and column distance from its home slot. With width 3, the
        // cell whose home is slot 5, lying in slot 1, adds |1-2| + |0-1| = 2.
        int Distance()
        {
            int d = 0;
            for (int p = 0; p < at.Length; p++)
            {
                d += at[p] == empty ? 0 : Mathf.Abs(p % width - at[p] % width) + Mathf.Abs(p / width - at[p] / width);
            }
            return d;
        }
        bool Search(int hole, int done, int bound, int back)
        {
            int left = Distance();
            // Succeeds when every cell is home, and prunes when the moves made plus the remaining
            // distance exceed the current bound.
            if (left == 0 || done + left > bound)
            {
                return left == 0;
            }
            // The candidates are the hole's neighbours above and below and, within its row, left
            // and right; -1 marks a side beyond the row's edge.
            foreach (int n in new[] { hole - width, hole + width, hole % width > 0 ? hole - 1 : -1, hole % width < width - 1 ? hole + 1 : -1 })
            {
                // Also skips the slot the hole just came from, so the last move is never undone at
                // once.
                if (n < 0 || n >= at.Length || n == back)
                {
                    continue;
                }
                (at[hole], at[n]) = (at[n], at[hole]);
                path.Add(n);
                if (Search(n, done + 1, bound, hole))
                {
                    return true;
                }
                path.RemoveAt(path.Count - 1);
                (at[hole], at[n]) = (at[n], at[hole]);
            }
            return false;
        }
        int start = System.Array.IndexOf(at, empty);
        // The bound starts at the distance sum and rises by one after each failed search; for an
        // arrangement with no solution this loop does not end.
        for (int bound = Distance(); !Search(start, 0, bound, -1); bound++)
        {
        }
        return path;
    }

    [Fact]
    public void ClassicIsSolvedByDraggingPiecesHomeAndTappingThemUpright()
    {
        MouseInputController mic = Open("NPT_5");
        bool won = false;
        EventManager.onWinGameSession.Subscribe(() => won = true);
        CellGeneration board = Board;
        // At most 40 rounds of scrolling, placing or rotating are allowed before the test fails.
        for (int tries = 0; !won; tries++)
        {
            Assert.True(tries < 40, "the board is not solved");
            GameObject piece = Reachable();
            if (piece == null)
            {
                // The panel scrolled by a vertical drag on it, to bring its first piece to the middle; the finger
                // rests before it lifts, so the panel does not coast on.
                Vector3 panel = board.CellPanel.transform.position;
                // The drag from the panel's centre line at y 0 to minus the first piece's y moves
                // the panel by that amount, bringing that piece towards y 0.
                Vector3 to = new Vector3(panel.x, -board.CellPanelList[0].transform.position.y, 0f);
                Drag(new Vector3(panel.x, 0f, 0f), to, to);
                continue;
            }
            CellOptions options = piece.GetComponent<CellOptions>();
            Vector3 place = options.StatusOriginPosition;
            Drag(piece.transform.position, piece.transform.position - new Vector3(2f, 0f, 0f), place + new Vector3(0.4f, -0.3f, 0f));
            // A piece dropped near its place ends exactly on it.
            Assert.True(Vector2.Distance(place, piece.transform.position) < 0.01f);
            while (!won && options.rotation != 0)
            {
                int turn = options.rotation;
                Tap(piece.transform.position + new Vector3(0.3f, 0.3f, 0f));
                Assert.True(won || options.rotation == (turn + 90) % 360);
            }
        }

        Assert.Equal(0, board.CellPanelList.Count);
        // mic.step is used because drags and taps are both counted here.
        Assert.Equal((mic.stepstart - mic.step).ToString(), Steps);
    }

    [Fact]
    public void TheMoveThatReachesTheStepLimitLosesAndInputStops()
    {
        MouseInputController mic = Open("NPT_1");
        CellOptions cell = Board.cellPack.Find(c => c.GetComponent<CellOptions>().rotation != 90).GetComponent<CellOptions>();
        // One step remains before the limit.
        mic.step = mic.stepstart - 1;

        Tap(cell.transform.position);
        // The counter shows 0 at once, but defeat is set only after further frames.
        Assert.Equal("0", Steps);
        Assert.False(mic.isDefeat);
        Harness.Frames(30);
        Assert.True(mic.isDefeat);
        int turn = cell.rotation;
        Tap(cell.transform.position);
        // After defeat a tap no longer changes the rotation.
        Assert.Equal(turn, cell.rotation);
    }

    [Fact]
    public void APieceSnapsOnlyNearAPlaceAndIsFixedOnlyOnItsOwn()
    {
        MouseInputController mic = Open("NPT_4");
        CellGeneration board = Board;
        GameObject piece = Reachable();
        CellOptions options = piece.GetComponent<CellOptions>();
        Vector3 place = options.StatusOriginPosition;
        // A point on the board chosen to lie more than 1.2 from every place's centre.
        Vector3 between = board.transform.position + new Vector3(1.3f, 0.2f, 0f);

        // Dropped more than 1.2 from every place's centre: it stays where it fell, not in place.
        Drag(piece.transform.position, piece.transform.position - new Vector3(2f, 0f, 0f), between);
        // A drop that misses every place still costs a step.
        Assert.Equal(1, mic.step);
        Assert.True(Vector2.Distance(between, piece.transform.position) < 0.2f);
        Assert.False(options.GetStatus());
        // An unplaced piece still takes input, so it can be dragged again from the board.
        Assert.False(options.blockInput);

        // Then dragged on the board to near its place: it snaps onto it and is fixed there.
        Drag(piece.transform.position, place + new Vector3(-0.5f, 0.6f, 0f));
        Assert.Equal(2, mic.step);
        Assert.True(Vector2.Distance(place, piece.transform.position) < 0.01f);
        Assert.True(options.GetStatus());
        // Once in place, the piece no longer takes input and leaves the panel list.
        Assert.True(options.blockInput);
        Assert.DoesNotContain(piece, board.CellPanelList);
    }

    [Fact]
    public void AUserInAGameResumesItWithItsSavedSteps()
    {
        MouseInputController mic = Open("NPT_1");
        // Kept to check that resuming restores the same session, not a new one.
        System.DateTime start = ServerInteractionScript.CurrentGameSession.StartTime;
        Tap(Board.cellPack[0].transform.position);
        Tap(Board.cellPack[1].transform.position);
        GameSessionInitiator session = Object.FindObjectOfType<GameSessionInitiator>();
        session.SaveGameSession();
        // Extra frames let the save finish before the engine is reset.
        Harness.Frames(30);

        Engine.Reset();
        Harness.Launch();

        // Started is called without Open, because a user saved in a game launches straight into
        // GameLevel.
        mic = Started();
        Assert.True(ServerInteractionScript.CurrentUser.InGame);
        Assert.Equal("NPT_1", ServerInteractionScript.CurrentLevel.Name);
        Assert.Equal(start, ServerInteractionScript.CurrentGameSession.StartTime);
        // The two taps made before the save are restored as the step count.
        Assert.Equal(2, mic.step);
        Assert.Equal((mic.stepstart - 2).ToString(), Steps);
        Assert.Equal(12, Board.cellPack.Count);
    }

    [Fact]
    public void PiecesLaidRightlySideBySideJoinAndMoveTogether()
    {
        MouseInputController mic = Open("NPT_4");
        CellGeneration board = Board;
        CellOptions left = board.cellPack[0].GetComponent<CellOptions>();
        CellOptions right = board.cellPack[1].GetComponent<CellOptions>();
        // One cell height up, so both pieces land off their places but in the same relative
        // position.
        Vector3 shift = new Vector3(0f, board.CellSizeY, 0f);

        // Both one row above their places (left piece's place 0,0, right piece's 1,0): off place, but rightly side by side.
        foreach (CellOptions piece in new[] { left, right })
        {
            // The panel is scrolled until the piece can be pressed, with at most ten tries.
            for (int tries = 0; !IsReachable(piece.gameObject); tries++)
            {
                Assert.True(tries < 10, "the panel does not bring the piece on the screen");
                Vector3 panel = board.CellPanel.transform.position;
                Vector3 to = new Vector3(panel.x, -piece.transform.position.y, 0f);
                Drag(new Vector3(panel.x, 0f, 0f), to, to);
            }
            Drag(piece.transform.position, piece.transform.position - new Vector3(2f, 0f, 0f), piece.StatusOriginPosition + shift);
            Assert.False(piece.GetStatus());
        }
        // Laid side by side in the right order, the two pieces become linked through friendCells.
        Assert.Contains(right.gameObject, left.friendCells);

        // Only the left piece is dragged; the right one moves with it, and both end in place.
        Drag(left.transform.position, left.StatusOriginPosition + new Vector3(0.3f, 0.2f, 0f));

        Assert.True(left.GetStatus());
        Assert.True(right.GetStatus());
    }
}
