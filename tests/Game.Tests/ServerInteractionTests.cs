/*
 * Calls ServerInteractionScript's requests against the in-process game server. Each step runs a
 * request coroutine through Harness.Run and then calls DeserializeServerResponse with the matching
 * response type, which parses the reply into static state such as CurrentUser, TimeOffcet or
 * CurrentCity. SignedIn gives each test a new registered device, and the tests then check time,
 * state, travel and a refused purchase.
 */
using UnityEngine;
using Xunit;

/// <summary>The game's server calls (ServerInteractionScript) against the server stand-in.</summary>
public class ServerInteractionTests
{
    /// <summary>
    /// Registers a new device in four steps. The first authorization reports isNew, RegisterUser
    /// creates "Tester", and a second authorization must no longer be new.
    /// </summary>
    static ServerInteractionScript SignedIn(string device)
    {
        Harness.NewDevice(device);
        var sis = new GameObject("ServerInteraction").AddComponent<ServerInteractionScript>();
        Harness.Run(sis, ServerInteractionScript.Authorization());
        ServerInteractionScript.DeserializeServerResponse(ServerResponceType.Auth);
        Assert.True(ServerInteractionScript.AuthResponce.isNew);
        Harness.Run(sis, ServerInteractionScript.RegisterUser("Tester", "EDITOR"));
        ServerInteractionScript.DeserializeServerResponse(ServerResponceType.User);
        Harness.Run(sis, ServerInteractionScript.Authorization());
        ServerInteractionScript.DeserializeServerResponse(ServerResponceType.Auth);
        Assert.False(ServerInteractionScript.AuthResponce.isNew);
        return sis;
    }

    [Fact]
    public void NewDeviceRegistersAndLoadsItsState()
    {
        ServerInteractionScript sis = SignedIn("new");

        Harness.Run(sis, ServerInteractionScript.GetTime());
        ServerInteractionScript.DeserializeServerResponse(ServerResponceType.Time);
        Harness.Run(sis, ServerInteractionScript.GetUserState());
        ServerInteractionScript.DeserializeServerResponse(ServerResponceType.UserState);

        // The server runs in the same process on the same clock, so the offset between it and the
        // device stays within five seconds.
        Assert.InRange(ServerInteractionScript.TimeOffcet.TotalSeconds, -5, 5);
        Assert.Equal("Tester", ServerInteractionScript.CurrentUser.Name);
        // A freshly registered user is sent to choose a first city on the world map, with the
        // tutorial on.
        Assert.True(ServerInteractionScript.SetFirstSity);
        Assert.Equal(Scenes.WorldMap, GameManagersScript.CurrentScene);
        Assert.True(GameManagersScript.EnableTutorial);
    }

    [Fact]
    public void MoveArrivesOnlyAfterItsEndTime()
    {
        ServerInteractionScript sis = SignedIn("move");
        // The player needs a first city and a bought ticket before StartMove to NPT is accepted.
        Harness.Run(sis, ServerInteractionScript.FirstCity(GameManagersScript.PuzzlandTutorCityAbbr));
        ServerInteractionScript.DeserializeServerResponse(ServerResponceType.FirstCity);
        Harness.Run(sis, ServerInteractionScript.BuyTicketItem("ticket_plain", "NPT"));
        ServerInteractionScript.DeserializeServerResponse(ServerResponceType.Purchase);
        bool arrived = false;
        EventManager.onUserArrive.Subscribe(() => arrived = true);

        Harness.Run(sis, ServerInteractionScript.StartMove("NPT", "ticket_plain"));
        ServerInteractionScript.DeserializeServerResponse(ServerResponceType.UserMove);
        Harness.Run(sis, ServerInteractionScript.CheckUserMove());

        // Right after starting, the move has not arrived and the player is still in the tutorial
        // city.
        Assert.False(ServerInteractionScript.CurrentUserMove.Arrived);
        Assert.Equal("TUT", ServerInteractionScript.CurrentCity.Abbreviation);
        // Arrival depends on the move's end time on the wall clock, so paced frames of about 33 ms
        // run for up to 30 real seconds until onUserArrive fires.
        Assert.True(Harness.RunUntil(() => arrived, 30, paced: true));
        // Server time is UtcNow minus TimeOffcet, and it must have reached the move's EndTime when
        // the arrival event fires.
        Assert.True(DateTime.UtcNow - ServerInteractionScript.TimeOffcet >= ServerInteractionScript.CurrentUserMove.EndTime);
        Assert.Equal("NPT", ServerInteractionScript.CurrentCity.Abbreviation);
    }

    [Fact]
    public void PurchaseWithoutEnoughGemsIsRefusedAndReported()
    {
        ServerInteractionScript sis = SignedIn("shop");
        // The first two coins_big purchases succeed.
        for (int i = 0; i < 2; i++)
        {
            Harness.Run(sis, ServerInteractionScript.BuyStoreItem("coins_big"));
            ServerInteractionScript.DeserializeServerResponse(ServerResponceType.Purchase);
        }
        int code = 0;
        string message = null;
        // The handler records the status and message that the failed request reports.
        EventManager.onHttpError.Subscribe((c, m, close, retry) => { code = c; message = m; });

        Harness.Run(sis, ServerInteractionScript.BuyStoreItem("coins_big"));

        // DeserializeServerResponse throws on the refused reply. The error event carries status
        // 402, the HTTP Payment Required code, and a message that mentions gems.
        Assert.Throws<ServerInteractionException>(() => ServerInteractionScript.DeserializeServerResponse(ServerResponceType.Purchase));
        Assert.Equal(402, code);
        Assert.Contains("gems", message);
    }
}
