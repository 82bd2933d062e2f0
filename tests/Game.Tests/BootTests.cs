/*
 * Boots the game on fresh devices and checks where each kind of user lands: a new user in the
 * tutorial album, a user in mid-move on the world map, and a user whose server is unreachable in
 * the error window. Every test calls Harness.NewDevice before Harness.Launch. A test that needs a
 * second boot calls Engine.Reset before launching again.
 */
using System.Net;
using System.Net.Sockets;
using GameServer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The boot from the loading screen, as the player starts it, on the stand-ins.</summary>
public class BootTests
{
    [Fact]
    public void NewUserBootsIntoTheTutorialCityAlbum()
    {
        Harness.NewDevice("boot");
        Harness.Launch();

        Assert.True(Harness.RunUntil(() => Harness.Scene == "Album", 30));
        Harness.Frames(30);
        // The new user's current city is the tutorial city, its album holds five level containers,
        // and the life counter shows the starting 10.
        Assert.Equal(GameManagersScript.PuzzlandTutorCityAbbr, ServerInteractionScript.CurrentCity.Abbreviation);
        Assert.True(GameManagersScript.EnableTutorial);
        Assert.Equal(5, Object.FindObjectsOfType<ImageContainerScript>().Length);
        Assert.Equal("10", GameObject.Find("UI/UpperPanel/UIPanelTextBox (Life)/TextPanel/Text").GetComponent<Text>().text);
    }

    [Fact]
    public void SceneChangeGoesThroughTheLoadingSceneWhichPreloadsTheMap()
    {
        Harness.NewDevice("change");
        Harness.Launch();
        Assert.True(Harness.RunUntil(() => Harness.Scene == "Album", 30));
        // Clearing AllCities shows that the city list is fetched again during the change. It is
        // still null once Loading is reached, and it holds five cities by the time the WorldMap
        // is.
        ServerInteractionScript.AllCities = null;

        SceneManagerScript.instance.StartCoroutine(SceneManagerScript.LoadScene(Scenes.WorldMap));

        Assert.True(Harness.RunUntil(() => Harness.Scene == "Loading", 5));
        Assert.Null(ServerInteractionScript.AllCities);
        Assert.True(Harness.RunUntil(() => Harness.Scene == "WorldMap", 30));
        Assert.Equal(5, ServerInteractionScript.AllCities.Length);
        Assert.NotNull(GameManagersScript.mapTexturePreloadBuffer);
    }

    [Fact]
    public void ReturningTravellerLandsOnTheWorldMapAndTheBackKeyClosesAWindow()
    {
        Harness.NewDevice("return");
        Harness.Launch();
        Assert.True(Harness.RunUntil(() => Harness.Scene == "Album", 30));
        ServerInteractionScript sis = ServerInteractionScript.instance;
        Harness.Run(sis, ServerInteractionScript.BuyTicketItem("ticket_bus", "NPT"));
        ServerInteractionScript.DeserializeServerResponse(ServerResponceType.Purchase);
        Harness.Run(sis, ServerInteractionScript.StartMove("NPT", "ticket_bus"));
        // The user is left in mid-move to NPT. After the reset and relaunch, the boot lands on the
        // WorldMap instead of the Album.
        ServerInteractionScript.DeserializeServerResponse(ServerResponceType.UserMove);

        Engine.Reset();
        Harness.Launch();

        Assert.True(Harness.RunUntil(() => Harness.Scene == "WorldMap", 30));
        Harness.Frames(30);
        Assert.True(ServerInteractionScript.CurrentUser.InMove);
        Assert.Equal(5, Object.FindObjectsOfType<CityScript>().Length);
        ModalWindowsManager.CreateModalWindow(ModalWindowsType.SettingsModal, GameObject.FindGameObjectWithTag("MainUICanvas").transform);
        Harness.Frames(30);
        Assert.NotNull(Object.FindObjectOfType<UISettingsModalWindow>());
        // Escape must close the settings window opened on the main UI canvas.
        Input.SimulateKey(KeyCode.Escape);
        Assert.True(Harness.RunUntil(() => Object.FindObjectOfType<UISettingsModalWindow>() == null, 5));
    }

    [Fact]
    public void ServerDownShowsTheErrorWindowAndRetryGoesOn()
    {
        // Listening on port 0 lets the system pick a free port. Stopping the listener leaves
        // nothing on that port, so the first boot's requests to it fail.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        Harness.NewDevice("down", "http://127.0.0.1:" + port);
        Harness.Launch();

        Assert.True(Harness.RunUntil(() => Object.FindObjectOfType<ErrorModalScript>() != null, 30));
        Button retry = Object.FindObjectOfType<ErrorModalScript>().tryAgainButton;
        Assert.True(retry.gameObject.activeInHierarchy);
        using IDisposable server = GameServerHost.Start(port);
        // A server has just been started on that same port, and it is disposed when the method
        // ends. The retry must reach it and carry the boot on to the Album, with the error window
        // gone.
        retry.onClick.Invoke();

        Assert.True(Harness.RunUntil(() => Harness.Scene == "Album", 30));
        Assert.Null(Object.FindObjectOfType<ErrorModalScript>());
    }
}
