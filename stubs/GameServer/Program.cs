// Stands in for the game's server: run it with the port as first argument, e.g. `dotnet run --project stubs/GameServer -- 5080`,
// and optionally a data file in place of data.json as the second.
using System;
using System.Linq;
using GameServer;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Hosting;

int port = args.Length > 0 ? int.Parse(args[0]) : 5080;
WebApplication app = GameServerHost.Start(port, args.Length > 1 ? args[1] : null);
Console.WriteLine($"Game server stand-in listening on {app.Urls.First()}");
app.WaitForShutdown();
