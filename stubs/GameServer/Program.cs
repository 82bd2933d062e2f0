// Stands in for the game's server: run it with the port as first argument, e.g. `dotnet run --project stubs/GameServer -- 5080`.
using System;
using System.Linq;
using GameServer;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Hosting;

int port = args.Length > 0 ? int.Parse(args[0]) : 5080;
WebApplication app = GameServerHost.Start(port);
Console.WriteLine($"Game server stand-in listening on {app.Urls.First()}");
app.WaitForShutdown();
