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
        Assert.True(Harness.RunUntil(() => Harness.Scene == "Album", 30));
        ServerInteractionScript sis = ServerInteractionScript.instance;
        Harness.Run(sis, ServerInteractionScript.BuyTicketItem("ticket_bus", "NPT"));
        Harness.Run(sis, ServerInteractionScript.StartMove("NPT", "ticket_bus"));
        Harness.Run(sis, ServerInteractionScript.SkipTravel());
        Harness.Run(sis, ServerInteractionScript.CheckUserMove());
        Engine.Reset();
        Harness.Launch();
        Assert.True(Harness.RunUntil(() => Harness.Scene == "Album" && Object.FindObjectsOfType<ImageContainerScript>().Length == 5, 30));
        Level chosen = System.Array.Find(Object.FindObjectsOfType<ImageContainerScript>(), c => c.LevelEntity.Name == level).LevelEntity;
        AlbumManagerScript album = Object.FindObjectOfType<AlbumManagerScript>();
        album.StartCoroutine(album.LoadPuzzLandLevel(0, chosen));
        return Started();
    }

    /// <summary>The GameLevel scene once its board takes input.</summary>
    static MouseInputController Started()
    {
        Assert.True(Harness.RunUntil(() => Harness.Scene == "GameLevel" && Object.FindObjectOfType<CellGeneration>()?.StartGame == true, 30));
        Harness.Frames(75);
        return Object.FindObjectOfType<MouseInputController>();
    }

    static CellGeneration Board => Object.FindObjectOfType<CellGeneration>();

    static Vector2 Screen(Vector3 world)
    {
        Vector3 s = Camera.main.WorldToScreenPoint(world);
        return new Vector2(s.x, s.y);
    }

    /// <summary>A drag through the given world points, then the frames until the board has settled.</summary>
    static void Drag(Vector3 from, params Vector3[] path)
    {
        Input.SimulateDrag(Screen(from), System.Array.ConvertAll(path, p => Screen(p)));
        Harness.Frames(7 * path.Length + 2);
        Assert.True(Harness.RunUntil(() => Board.fallCount == 0 && !Board.pauseMove, 10, paced: true));
    }

    static string Steps => GameObject.Find("UICanvas/Steps/StepsText").GetComponent<Text>().text;

    [Fact]
    public void ClassicWithoutRotateIsSolvedByDraggingPiecesFromThePanel()
    {
        MouseInputController mic = Open("NPT_4");
        bool won = false;
        EventManager.onWinGameSession.Subscribe(() => won = true);
        CellGeneration board = Board;
        Assert.Equal(9, board.CellPanelList.Count);

        int moves = 0;
        while (board.CellPanelList.Count > 0)
        {
            GameObject piece = board.CellPanelList.Find(p => Screen(p.transform.position).y is > 0 and < 1080);
            Vector3 place = piece.GetComponent<CellOptions>().StatusOriginPosition;
            // Out of the panel to the left first (a vertical start scrolls the panel), then near the place.
            Drag(piece.transform.position, piece.transform.position - new Vector3(2f, 0f, 0f), place + new Vector3(0.4f, -0.3f, 0f));
            moves++;
            Assert.True(won || piece.GetComponent<CellOptions>().GetStatus(), "piece " + piece.name + " at " + piece.transform.position + " not in place " + place);
        }

        Assert.True(won);
        Assert.Equal((30 - moves).ToString(), Steps);
    }
}
