// Stands in for the game's server: the web host on 127.0.0.1 and every route the game calls (under /v1, plus the review host's /ticket).
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace GameServer
{
    /// <summary>
    /// Starts the server stand-in. Start(0) takes a free port; app.Urls.First() is then its address
    /// (http://127.0.0.1:{port}). Disposing the returned app stops it.
    /// </summary>
    public static class GameServerHost
    {
        public static WebApplication Start(int port, string dataPath = null)
        {
            WebApplicationBuilder builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.WebHost.ConfigureKestrel(k => k.Listen(IPAddress.Loopback, port));
            WebApplication app = builder.Build();
            var store = new GameStore(GameData.Load(dataPath ?? Path.Combine(AppContext.BaseDirectory, "data.json")));
            MapRoutes(app, store);
            app.Start();
            store.BaseUrl = app.Urls.First().TrimEnd('/');
            return app;
        }

        /// <summary>What a handler sees of a request: route values, query, form, and the player of its token.</summary>
        sealed class Call
        {
            public HttpContext Http;
            public IFormCollection Form;
            public GameStore Store;

            public string Route(string key) => Http.Request.RouteValues[key]?.ToString();
            public string Query(string key) => Http.Request.Query.TryGetValue(key, out var v) ? v.ToString() : null;
            public string Field(string key) => Form != null && Form.TryGetValue(key, out var v) ? v.ToString() : null;
            /// <summary>The token travels in the query, except for game start and avatar upload (form field).</summary>
            public Player Player => Store.Player(Query("token") ?? Field("token"));
            /// <summary>Checks the token of a request whose answer does not depend on the player.</summary>
            public object Checked(Func<object> answer)
            {
                _ = Player;
                return answer();
            }
        }

        static void Map(WebApplication app, GameStore store, string method, string pattern, Func<Call, object> handler)
        {
            app.MapMethods(pattern, new[] { method }, async (HttpContext http) =>
            {
                IFormCollection form = http.Request.HasFormContentType ? await http.Request.ReadFormAsync() : null;
                object reply;
                int code = 200;
                lock (store)
                {
                    try
                    {
                        reply = handler(new Call { Http = http, Form = form, Store = store });
                    }
                    catch (Refusal r)
                    {
                        code = r.Code;
                        reply = Wire.Error(r.Code, r.Message);
                    }
                }
                return Results.Json(reply, Wire.Options, statusCode: code);
            });
        }

        static void MapRoutes(WebApplication app, GameStore s)
        {
            void Get(string p, Func<Call, object> h) => Map(app, s, "GET", p, h);
            void Post(string p, Func<Call, object> h) => Map(app, s, "POST", p, h);
            void Put(string p, Func<Call, object> h) => Map(app, s, "PUT", p, h);

            Post("/v1/auth", c => s.Auth(c.Field("uid")));
            Map(app, s, "DELETE", "/v1/auth", c => new { status_code = 200 });
            Get("/v1/time", c => Wire.Data(new { time = Wire.Time(DateTime.UtcNow) }));
            Get("/v1/version", c => s.Version());

            Post("/v1/user", c => s.Register(c.Field("uid"), c.Field("name")));
            Get("/v1/user", c => s.UserState(c.Player));
            Put("/v1/user", c => s.EditUser(c.Player, c.Query("name")));
            Post("/v1/user/avatar", c => s.UploadAvatar(c.Player, Avatar(c.Form)));
            Put("/v1/user/tutorial", c => s.FinishTutorial(c.Player));
            Put("/v1/user/tutorial/step", c => s.TutorialStep(c.Player));
            Get("/v1/user/new-cities", c => s.NewCities(c.Player));
            Put("/v1/user/{abbr}", c => s.FirstCity(c.Player, c.Route("abbr")));

            Get("/v1/city", c => s.Cities(c.Player));
            Get("/v1/city/{abbr}", c => s.CityInfo(c.Player, c.Route("abbr")));
            Get("/v1/country/city", c => s.CountriesAndCities(c.Player));
            Get("/v1/level/{abbr}", c => c.Checked(() => s.Levels(c.Route("abbr"))));
            Get("/v1/level/{name}/top3", c => s.Top3(c.Player, c.Route("name")));

            Post("/v1/game/{level}/start", c => s.StartGame(c.Player, c.Route("level")));
            Put("/v1/game/save", c => s.SaveGame(c.Player, c.Query("steps"), c.Query("data")));
            Post("/v1/game/stop/win", c => s.StopGame(c.Player, true, false));
            Post("/v1/game/stop/lose", c => s.StopGame(c.Player, false, false));
            Post("/v1/game/stop/pay/win", c => s.StopGame(c.Player, true, true));
            Post("/v1/game/stop/pay/lose", c => s.StopGame(c.Player, false, true));
            Put("/v1/game/continue", c => s.ContinueGame(c.Player));

            Post("/v1/move/start/{abbr}/{vehicle}", c => s.StartMove(c.Player, c.Route("abbr"), c.Route("vehicle")));
            Put("/v1/move/check", c => s.CheckMove(c.Player));
            Post("/v1/move/skip", c => s.SkipMove(c.Player));
            Put("/v1/move/autostop", c => s.BuyAutostop(c.Player));
            Put("/v1/move/autostop/skip", c => s.SkipAutostop(c.Player));
            Get("/v1/vehicle/all", c => s.Vehicles(c.Player));
            Get("/v1/vehicle/to/{abbr}", c => s.VehiclesTo(c.Player, c.Route("abbr")));

            Get("/v1/shop/item", c => c.Checked(s.ShopItems));
            Get("/v1/shop/all", c => s.ShopAll(c.Player));
            Get("/v1/shop/vehicle", c => s.ShopVehicles(c.Player));
            Post("/v1/shop/{item}", c => s.BuyItem(c.Player, c.Route("item")));
            Post("/v1/shop/car", c => s.BuyCar(c.Player));
            Post("/v1/shop/ticket/{ticket}/{abbr}", c => s.BuyTicket(c.Player, c.Route("ticket"), c.Route("abbr")));
            Post("/v1/shop/vehicle/{item}/{abbr}", c => s.BuyTicket(c.Player, c.Route("item"), c.Route("abbr")));
            Post("/v1/shop/vehicle/bus_autostop", c => s.BuyAutostop(c.Player));
            Post("/v1/purchase/validate", c => s.ValidatePurchase(c.Player, c.Field("product"), c.Field("purchaseToken")));

            Get("/v1/bonus/daily", c => s.Daily(c.Player));
            Post("/v1/bonus/daily", c => s.ClaimDaily(c.Player));
            Get("/v1/bonus/quest", c => s.Quest(c.Player));
            Post("/v1/bonus/quest", c => s.ClaimQuest(c.Player));
            Get("/v1/bonus/video", c => s.Video(c.Player));
            Post("/v1/bonus/video", c => s.ClaimVideo(c.Player));
            Get("/v1/bonus/share", c => s.Share(c.Player));
            Post("/v1/bonus/share", c => s.ClaimShare(c.Player));

            Post("/ticket", c => s.Review(c.Field("name"), c.Field("text")));

            app.MapGet("/img/{kind}/{file}", (string kind, string file) =>
            {
                byte[] bytes;
                lock (s)
                {
                    bytes = s.Image(kind, Path.GetFileNameWithoutExtension(file));
                }
                if (bytes == null)
                {
                    return Results.Json(Wire.Error(404, "Unknown image"), Wire.Options, statusCode: 404);
                }
                return Results.Bytes(bytes, bytes.Length > 1 && bytes[0] == 0xFF && bytes[1] == 0xD8 ? "image/jpeg" : "image/png");
            });
        }

        static byte[] Avatar(IFormCollection form)
        {
            IFormFile file = form?.Files.GetFile("avatar");
            if (file == null)
            {
                return null;
            }
            var bytes = new MemoryStream();
            file.CopyTo(bytes);
            return bytes.ToArray();
        }
    }
}
